/*
 * Lays a panel of OverlayItem controls over a VideoGrid, one per VideoGridItem, and forwards the
 * actions raised on those items to the grid. UpdateSize reads the layout's columns and rows and
 * splits the content grid to match. It then calls SetupComponents, which reuses or creates a panel
 * for each grid item, and places each panel by its Index. A semi-transparent busy layer and a
 * toast overlay are kept above the panels. After every layout pass the button-size styled
 * properties are recomputed from the current column width. SetGrid has to be called before
 * UpdateSize or any forwarding method, since all of them dereference _grid.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.VisualTree;
using ZenbeTra.Controls.Helper;
using ZenbeTra.Controls.Interfaces;
using ZenbeTra.Converters;
using ZenbeTra.Core;
using ZenbeTra.Core.Extension;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Logging;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device;
using ZenbeTra.Services.Message;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZenbeTra.Controls;

public class GridOverlay : Panel, IGridHandler, IMessageReceiver
{
    /// <summary>
    /// Keyed by grid item so a panel is reused across layout changes; this class only adds entries
    /// and hides unused panels, never removing them.
    /// </summary>
    private readonly Dictionary<VideoGridItem, OverlayItem> _items = [];
    /// <summary>
    /// Panels for the grid items found by the last SetupComponents call, in the grid's child order;
    /// cleared and refilled on each call.
    /// </summary>
    private readonly List<OverlayItem> _panels = [];
    private readonly ToastOverlay _toastOverlay;
    private VideoGrid _grid;
    private readonly Grid _content;
    private readonly Grid _overlay;
    /// <summary>
    /// Column count of the current layout, paired with _rows, both taken from
    /// VideoLayout.Dimensions in UpdateSize.
    /// </summary>
    private int _size;
    private int _rows;
    private Window _window;
    /// <summary>
    /// Popup ancestor found on attach, or null; its placement rectangle and horizontal offset are
    /// adjusted to follow the grid.
    /// </summary>
    private Popup _parent;
    /// <summary>
    /// Panel currently marked selected, or null when nothing is selected.
    /// </summary>
    private OverlayItem _selected;

    #region GridButtonSize

    /// <summary>
    /// This and the other size, font and spacing properties below are overwritten by
    /// UpdateButtonSize on every layout pass, so their registered defaults only hold until the
    /// first one.
    /// </summary>
    public static readonly StyledProperty<int> GridButtonSizeProperty =
        AvaloniaProperty.Register<GridOverlay, int>(nameof(GridButtonSize), 32);

    public int GridButtonSize
    {
        get { return GetValue(GridButtonSizeProperty); }
        set { SetValue(GridButtonSizeProperty, value); }
    }
    #endregion #GridButtonSize

    #region GridButtonSizeControl

    public static readonly StyledProperty<int> GridButtonSizeControlProperty =
        AvaloniaProperty.Register<GridOverlay, int>(nameof(GridButtonSizeControl), 32);

    public int GridButtonSizeControl
    {
        get { return GetValue(GridButtonSizeControlProperty); }
        set { SetValue(GridButtonSizeControlProperty, value); }
    }
    #endregion #GridButtonSizeControl

    #region GridBigButtonSize

    public static readonly StyledProperty<int> GridBigButtonSizeProperty =
        AvaloniaProperty.Register<GridOverlay, int>(nameof(GridBigButtonSize), 48);

    public int GridBigButtonSize
    {
        get { return GetValue(GridBigButtonSizeProperty); }
        set { SetValue(GridBigButtonSizeProperty, value); }
    }
    #endregion #GridBigButtonSize

    #region GridItemsCount

    /// <summary>
    /// Set by SetupComponents to the number of VideoGridItem children found in the grid.
    /// </summary>
    public static readonly StyledProperty<int> GridItemsCountProperty =
        AvaloniaProperty.Register<GridOverlay, int>(nameof(GridItemsCount), 0);

    public int GridItemsCount
    {
        get { return GetValue(GridItemsCountProperty); }
        set { SetValue(GridItemsCountProperty, value); }
    }
    #endregion #GridItemsCount

    #region GridButtonFontSize

    public static readonly StyledProperty<int> GridButtonFontSizeProperty =
        AvaloniaProperty.Register<GridOverlay, int>(nameof(GridButtonFontSize), 32);

    public int GridButtonFontSize
    {
        get { return GetValue(GridButtonFontSizeProperty); }
        set { SetValue(GridButtonFontSizeProperty, value); }
    }
    #endregion #GridButtonFontSize

    #region GridButtonFontSizeControl

    public static readonly StyledProperty<int> GridButtonFontSizeControlProperty =
        AvaloniaProperty.Register<GridOverlay, int>(nameof(GridButtonFontSizeControl), 32);

    public int GridButtonFontSizeControl
    {
        get { return GetValue(GridButtonFontSizeControlProperty); }
        set { SetValue(GridButtonFontSizeControlProperty, value); }
    }
    #endregion #GridButtonFontSizeControl

    #region GridBigButtonFontSize

    public static readonly StyledProperty<int> GridBigButtonFontSizeProperty =
        AvaloniaProperty.Register<GridOverlay, int>(nameof(GridBigButtonFontSize), 48);

    public int GridBigButtonFontSize
    {
        get { return GetValue(GridBigButtonFontSizeProperty); }
        set { SetValue(GridBigButtonFontSizeProperty, value); }
    }
    #endregion #GridBigButtonFontSize

    #region GridButtonPadding

    public static readonly StyledProperty<Thickness> GridButtonPaddingProperty =
        AvaloniaProperty.Register<GridOverlay, Thickness>(nameof(GridButtonPadding), new Thickness(4));

    public Thickness GridButtonPadding
    {
        get { return GetValue(GridButtonPaddingProperty); }
        set { SetValue(GridButtonPaddingProperty, value); }
    }
    #endregion #GridButtonPadding

    #region GridButtonMargin

    public static readonly StyledProperty<Thickness> GridButtonMarginProperty =
        AvaloniaProperty.Register<GridOverlay, Thickness>(nameof(GridButtonMargin), new Thickness(4));

    public Thickness GridButtonMargin
    {
        get { return GetValue(GridButtonMarginProperty); }
        set { SetValue(GridButtonMarginProperty, value); }
    }
    #endregion #GridButtonMargin

    /// <summary>
    /// Candidates are ordered largest first and UpdateButtonSize takes the first one below a limit,
    /// so reordering changes which size is picked.
    /// </summary>
    private readonly int[] BUTTON_SIZESCONTROL = [20, 10, 8, 4, 3];
    private readonly int[] BUTTON_SIZES = [20, 16, 12, 10, 8];
    private readonly int[] BUTTON_PADDING = [4, 2, 0];
    private readonly int[] BUTTON_MARGIN = [4, 2];

    internal VideoGrid VideoGrid => _grid;
    /// <summary>
    /// Points at the most recently constructed overlay, since the constructor overwrites it.
    /// </summary>
    internal static GridOverlay Instance { get; private set; }

    public GridOverlay()
    {
        Instance = this;
        ClipToBounds = false;
        _toastOverlay = new ToastOverlay();
        IsHitTestVisible = true;
        // No margin on macOS, 5 on every other platform.
        Margin = RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? new Thickness(0) : new Thickness(5);
        var converter = new WindowStateConverter();
        HorizontalAlignment = HorizontalAlignment.Stretch;
        VerticalAlignment = VerticalAlignment.Stretch;
        // Alpha 153 of 255 gives roughly 60 percent black; the layer starts hidden and disabled
        // until SetBusy or an IsBusyOverlay message turns it on.
        _overlay = new Grid
        {
            Background = new SolidColorBrush(Color.FromArgb(153, 0, 0, 0)),
            IsVisible = false,
            IsEnabled = false
        };

        // OverlayItems are later inserted at index 0 of this grid, so they sit before the toast
        // and busy layers in child order and render beneath them.
        _content = new Grid
        {
            Background = Brushes.Transparent,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            Children =
            {
                _toastOverlay,
                _overlay
            }
        };

        Children.Add(_content);

        _content.IsHitTestVisible = true;

        // Both messages are handled in OnMessageReceived.
        DependencyManager.GetService<IMessageService>().Register(this, "SelectedIndexChanged");
        DependencyManager.GetService<IMessageService>().Register(this, "IsBusyOverlay");

        // Button sizes depend on the rendered width of _content, which is only known after layout,
        // so they are recomputed on every layout update.
        LayoutUpdated += (sender, args) =>
        {
            UpdateButtonSize();
            SetPlatformSpecificOffset();
        };
    }

    /// <summary>
    /// Re-adds the busy layer if it has been removed from the content grid, then shows it and
    /// disables this control while busy, or hides it and re-enables the control otherwise.
    /// </summary>
    public void SetBusy(bool isBusy)
    {
        if (_content.Children.Contains(_overlay) is false)
            _content.Children.Add(_overlay);

        _overlay.IsEnabled = isBusy;
        _overlay.IsVisible = isBusy;
        Focusable = !isBusy;
        IsEnabled = !isBusy;
        _overlay.ToTop();
    }
    /// <summary>
    /// Requires a classic desktop application lifetime: the cast is done with as, so any other
    /// lifetime makes the MainWindow access throw.
    /// </summary>
    protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
    {
        _window = (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow;
        _parent = this.FindLogicalAncestorOfType<Popup>();
        // On Windows only, the popup's anchor and gravity are set to None and clipping is turned
        // off.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && _parent != null)
        {
            _parent.PlacementAnchor = PopupAnchor.None;
            _parent.PlacementGravity = PopupGravity.None;
            _parent.ClipToBounds = false;
        }
        base.OnAttachedToVisualTree(e);
    }
    internal void SetGrid(VideoGrid grid)
    {
        _grid = grid;
    }
    /// <summary>
    /// Pins the overlay to the given width and height by setting both minimum and maximum, and
    /// moves the popup's placement rectangle to the grid's current bounds.
    /// </summary>
    internal void SetBounds(double posX, double posY, double width, double height)
    {
        MinWidth = width;
        MaxWidth = width;
        MinHeight = height;
        MaxHeight = height;
        if (_parent != null && _grid != null)
        {
            _parent.PlacementRect = _grid.Bounds;
        }
        UpdateButtonSize();
        InvalidateMeasure();
    }
    /// <summary>
    /// Throws KeyNotFoundException for a grid item that SetupComponents has not yet given a panel.
    /// </summary>
    internal void SetSelectedComponent(VideoGridItem component)
    {
        SetSelectedComponent(_items[component]);
    }
    /// <summary>
    /// The previous selection is cancelled first, so the grid gets a deselect for the old index
    /// before the select for the new one. Selecting the already selected panel again raises both
    /// calls for the same index.
    /// </summary>
    internal void SetSelectedComponent(OverlayItem component)
    {
        var index = component.Index;
        CancelSelection();
        _selected = component;
        _selected.IsSelected = true;
        OnItemSelected(index);
    }
    /// <summary>
    /// Does nothing when no panel is selected.
    /// </summary>
    internal void CancelSelection()
    {
        if (_selected is not null)
        {
            _selected.IsSelected = false;
            OnItemDeselected(_selected.Index);
            _selected = null;
        }
    }
    /// <summary>
    /// Supported layouts are listed explicitly; any other value throws NotSupportedException before
    /// the grid or panels are changed.
    /// </summary>
    internal void UpdateSize(VideoLayout layout)
    {
        switch (layout)
        {
            case VideoLayout.Grid1X1:
            case VideoLayout.Grid2X2:
            case VideoLayout.Grid3X3:
            case VideoLayout.Grid4X4:
            case VideoLayout.Grid6X6:
            case VideoLayout.Grid8X8:
            case VideoLayout.Grid8X2:
                (_size, _rows) = layout.Dimensions();
                break;
            default:
                throw new NotSupportedException("This layout is not supported yet.");
        }

        _content.Split(_size, _rows);
        // The busy layer spans every cell, so when visible it covers all panels.
        Grid.SetColumnSpan(_overlay, _size);
        Grid.SetRowSpan(_overlay, _rows);

        SetupComponents(_size * _rows);

        // Panels are laid out row-major by Index: index = row * _size + column, so in a 3 by 3
        // layout index 5 lands at row 1, column 2. This needs at least _size * _rows panels, so
        // the grid must already hold that many VideoGridItem children or the array access throws.
        var panelsArr = _panels.OrderBy(p => p.Index).ToArray();
        // Left 1, top 0, right 2, bottom 2, applied to every panel.
        var margin = new Thickness(1, 0, 2, 2);

        for (int i = 0; i < _rows; i++)
        {
            var rowStart = i * _size;

            for (int j = 0; j < _size; j++)
            {
                var index = rowStart + j;

                var panel = panelsArr[index];

                // Each property is written only when it differs, so panels already in place are
                // left untouched.
                if (panel.Margin != margin)
                {
                    panel.Margin = margin;
                }

                if (Grid.GetColumn(panel) != j)
                {
                    Grid.SetColumn(panel, j);
                }

                if (Grid.GetRow(panel) != i)
                {
                    Grid.SetRow(panel, i);
                }

                // Called after the panel's row and column are set.
                panel.UpdateTag();
            }
        }

        UpdateButtonSize();

        // _window stays null until the control is attached to the visual tree, so activation is
        // skipped before then.
        _window?.Activate();
    }

    /// <summary>
    /// This and the On methods below pass their arguments to the VideoGrid unchanged, except where
    /// an overload unpacks or repacks a tuple.
    /// </summary>
    internal void OnVideoSynchronization(object obj)
    {
        _grid.OnVideoSynchronization(obj);
    }

    public void OnMoveFisheye(int SdkPort, EptzCommandParameter eptz)
    {
        _grid.OnMoveFisheye(SdkPort, eptz);
    }

    public void OnItemSelected(int index)
    {
        _grid.OnItemSelected(index);
    }

    public void OnItemDeselected(int index)
    {
        _grid.OnItemDeselected(index);
    }

    public void OnCloseChannel(int index)
    {
        _grid.OnCloseChannel(index);
    }

    public void OnCloseAllChannels()
    {
        _grid.OnCloseAllChannels();
    }

    public void OnStartAudio(int index, int sdkport)
    {
        _grid.OnStartAudio(index, sdkport);
    }

    public void OnStopAudio(int index, int sdkport)
    {
        _grid.OnStopAudio(index, sdkport);
    }

    public void OnBidirectionalAudio(int index, int sdkport)
    {
        _grid.OnStartBidirectionalAudio(index, sdkport);
    }

    public void OnBidirectionalStop(int index, int sdkport)
    {
        _grid.OnStopBidirectionalAudio(index, sdkport);
    }

    public void OnStartRecording(int index, int sdkport)
    {
        _grid.OnStartRecording(index, sdkport);
    }

    public void OnStopRecording(int index, int sdkport)
    {
        _grid.OnStopRecording(index, sdkport);
    }

    public void OnSnapshot(int index, int sdkport)
    {
        _grid.OnSnapshot(index, sdkport);
    }

    public void OnStartPlaying(int index, int sdkport)
    {
        _grid.OnStartPlaying(index, sdkport);
    }

    public void OnAspectRatioChange(int index, AspectRatio aspectRatio, int sdkport)
    {
        _grid.OnAspectRatioChange(index, aspectRatio, sdkport);
    }

    /// <summary>
    /// Tuple overload; Item1 is the panel index and Item2 the ratio.
    /// </summary>
    public void OnAspectRatioChange((int, AspectRatio) parameters, int sdkport)
    {
        _grid.OnAspectRatioChange(parameters.Item1, parameters.Item2, sdkport);
    }

    /// <summary>
    /// Packs its arguments into a tuple and goes through the tuple overload.
    /// </summary>
    public void OnStreamTypeChange(int index, StreamType streamType, int sdkport)
    {
        OnStreamTypeChange((index, streamType), sdkport);
    }

    public void OnStreamTypeChange((int, StreamType) parameters, int sdkport)
    {
        _grid.OnStreamTypeChange(parameters.Item1, parameters.Item2, sdkport);
    }

    public void OnPTZ(int index, PTZCommand command, int p1, int p2, int sdkport)
    {
        _grid.OnPTZ(index, command, p1, p2, sdkport);
    }

    public void OnPTZSelected(int index, bool activated, int sdkport)
    {
        _grid.OnPTZSelected(index, activated, sdkport);
    }

    public void OnFisheyeSelected(int index, bool activated, int sdkport)
    {
        _grid.OnFisheyeSelected(index, activated, sdkport);
    }

    public void OnItemDropped(int index, object data)
    {
        _grid.OnItemDropped(index, data);
    }

    public void OnPlaybackTimeChanged(int index, DateTime time, IVideoGridItem component)
    {
        _grid.OnPlaybackTimeChanged(index, time, component);
    }

    internal void OnLastEvent(int index, VideoGridItem component)
    {
        _grid.OnLastEvent(index, component);
    }
    internal void OnNextEvent(int index, IVideoGridItem component)
    {
        _grid.OnNextEvent(index, component);
    }

    public void OnDownload(int index, int sdkport)
    {
        _grid.OnDownload(index, sdkport);
    }

    public void OnStopDownload(int index, int sdkport)
    {
        _grid.OnStopDownload(index, sdkport);
    }

    public void OnExportPartRecording(int index, int sdkport)
    {
        _grid.OnExportPartRecording(index, sdkport);
    }

    public void ExpandGridFileView()
    {
        _grid.OnToggleExpandFileView();
    }

    public void OnPlay(int index, int sdkport)
    {
        _grid.OnPlay(index, sdkport);
    }

    public void OnStopPlaybackFile()
    {
        _grid.OnStopPlaybackFile();
    }

    public void OnPause(int index, int sdkport)
    {
        _grid.OnPause(index, sdkport);
    }

    public void OnDigitalZoom(int index, DigitalZoomEventType type, double x, double y, int sdkport)
    {
        _grid.OnDigitalZoom(index, type, x, y, sdkport);
    }

    public void OnDigitalZoom(int index, DigitalZoomEventParameters type, int sdkComponent)
    {
        _grid.OnDigitalZoom(index, type, sdkComponent);
    }

    internal void OnIVSChanged(int index, int sdkComponent)
    {
        _grid.OnIVSChanged(index, sdkComponent);
    }

    public void OnToggleExpand(int index, ViewType type)
    {
        _grid.OnToggleExpand(index, type);
    }
    internal void OnNoiseReduction(int index, int sdkComponent)
    {
        _grid.OnNoiseReduction(index, sdkComponent);
    }

    internal void OnColorAdjustments(int index, int sdkport)
    {
        _grid.OnColorAdjustments(index, sdkport);
    }

    internal void OnPlayBackDirection(int index, int sdkComponent)
    {
        _grid.OnPlayBackDirection(index, sdkComponent);
    }

    internal void OnIncreaseSpeed(int index, int sdkComponent)
    {
        _grid.OnIncreaseSpeed(index, sdkComponent);
    }

    internal void OnDecreaseSpeed(int index, int sdkComponent)
    {
        _grid.OnDecreaseSpeed(index, sdkComponent);
    }

    internal void OnPlayLoop(int index, int sdkComponent)
    {
        _grid.OnPlayLoop(index, sdkComponent);
    }

    /// <summary>
    /// Handles the two messages registered in the constructor; the work is posted through
    /// ParallelHelper.Post and does not run inline.
    /// </summary>
    public void OnMessageReceived(string message, params object[] parameters)
    {
        if (message == "SelectedIndexChanged")
        {
            ParallelHelper.Post(() =>
            {
                // A first parameter that is not an int falls back to index 0.
                var index = (parameters[0] as int?) ?? default;
                // Only an enabled panel with a matching Index is selected; when none matches, the
                // current selection is kept.
                var panel = _panels.FirstOrDefault(w => w.Index == index && w.IsEnabled is true);

                if (panel is not null)
                    SetSelectedComponent(panel);
            });
        }
        // Unlike SetBusy, this only shows or hides the busy layer; the control's own IsEnabled and
        // Focusable are not changed, and a removed layer is not re-added.
        if (message == "IsBusyOverlay")
        {
            if (parameters[0] is bool isBusy)
            {
                ParallelHelper.Post(() =>
                {
                    _overlay.IsVisible = _overlay.IsEnabled = isBusy;
                });
            }
        }
    }

    /// <summary>
    /// Rebuilds _panels from the grid's current VideoGridItem children.
    /// </summary>
    public void SetupComponents(int count)
    {
        var components = _grid.Items.Children.OfType<VideoGridItem>().ToList();
        GridItemsCount = components.Count;
        _panels.Clear();

        foreach (var component in components)
        {
            // Only grid items seen for the first time get a new panel, inserted at the front of
            // the content grid.
            if (!_items.TryGetValue(component, out var panel))
            {
                panel = new OverlayItem(component.Index, this, component, component.ViewType);
                _items[component] = panel;
                _content.Children.Insert(0, panel);
            }

            _panels.Add(panel);
            panel.IsVisible = true;
        }

        // Panels of grid items that are no longer children of the grid stay in _items but are
        // hidden.
        foreach (var kvp in _items)
        {
            if (!_panels.Contains(kvp.Value))
            {
                kvp.Value.IsVisible = false;
            }
        }

        // Puts the busy layer and toast overlay back if they are missing, so they follow any newly
        // inserted panels.
        if (!_content.Children.Contains(_overlay))
            _content.Children.Add(_overlay);

        if (!_content.Children.Contains(_toastOverlay))
            _content.Children.Add(_toastOverlay);

        // Spans use the _rows and _size of the last UpdateSize; before any call both are 0.
        Grid.SetRowSpan(_toastOverlay, _rows);
        Grid.SetColumnSpan(_toastOverlay, _size);
    }

    /// <summary>
    /// Returns null when the index is out of range, which is logged, or when the child at that
    /// index is not a VideoGridItem, which is not logged.
    /// </summary>
    public VideoGridItem GetItemForIndex(int index)
    {
        try
        {
            return _grid.Items.Children[index] as VideoGridItem;
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Error when obtaining component: {0}", exception.Message);
            return null;
        }
    }

    private void SetPlatformSpecificOffset()
    {
        if (_parent != null)
        {
            // Shifts the popup 2 units left on Windows and leaves it at 0 elsewhere; run after
            // every layout pass.
            _parent.HorizontalOffset = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? -2 : 0;
        }
    }

    /// <summary>
    /// Sizes come from the width of one column. For example, 1200 wide with 3 columns gives 400 per
    /// column and a limit of 50, so BUTTON_SIZES gives 20. The control limit is 400 / 13, about
    /// 30.8, so it also gives 20, and the big button is 30. When no candidate is below the limit,
    /// FirstOrDefault yields 0 and Math.Max raises it to 8; a 64-wide column gives limit 8 and size
    /// 8. With no column definitions the division gives infinity, which picks the largest entry, or
    /// NaN when the width is also 0, which falls back to 8.
    /// </summary>
    private void UpdateButtonSize()
    {
        var width = _content.Bounds.Width;
        var itemMaxWidth = width / _content.ColumnDefinitions.Count;
        var buttonMaxWidth = (itemMaxWidth / 8);
        // Padding and margin use the GridButtonSize from before this call, so they lag one pass
        // behind. With a previous value of 20, 20 / 8 is 2 in integer division, which gives
        // padding 0, and 20 / 4 is 5, which gives margin 4. The default of 32 gives padding 2
        // instead.
        var padding = Math.Max(BUTTON_PADDING.FirstOrDefault(p => p < GridButtonSize / 8), 0);
        var buttonMarginSize = Math.Max(BUTTON_MARGIN.FirstOrDefault(p => p < GridButtonSize / 4), 2);

        GridButtonSize = Math.Max(BUTTON_SIZES.FirstOrDefault(w => w < buttonMaxWidth), 8);
        GridButtonSizeControl = Math.Max(BUTTON_SIZESCONTROL.FirstOrDefault(w => w < (itemMaxWidth / 13)), 8);
        GridBigButtonSize = Convert.ToInt32(GridButtonSize * 1.5f);

        GridButtonPadding = new Thickness(padding);
        // The bottom margin is fixed at 6 whatever size is chosen.
        GridButtonMargin = new Thickness(buttonMarginSize, buttonMarginSize, buttonMarginSize, 6);
        // Each font size is its button size minus padding on both sides, so 20 with padding 2
        // gives 16.
        GridButtonFontSize = GridButtonSize - (padding * 2);
        GridButtonFontSizeControl = GridButtonSizeControl - (padding * 2);
        GridBigButtonFontSize = GridBigButtonSize - (padding * 2);
    }
}

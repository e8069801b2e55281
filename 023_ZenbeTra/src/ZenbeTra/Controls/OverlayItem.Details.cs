using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using ZenbeTra.Controls.ToggleButtons;
using ZenbeTra.Core.Misc;

namespace ZenbeTra.Controls
{
    /// <summary>
    /// The live and playback tiles' bottom toolbars (the file view's is CreateFileDetailsContent),
    /// written from the handlers they call and laid out like the file view's; and the PTZ switch
    /// of the toolbar and the menu.
    /// </summary>
    public partial class OverlayItem
    {
        private static readonly FuncMultiValueConverter<DateTime, double> RecordSecondsConverter =
            new(times => times.ToArray() is [var start, var end] ? Math.Max(0, (end - start).TotalSeconds) : 0);

        private Control CreateLiveDetailsContent() => Toolbar(
            ToolbarButton("n", "Tooltip.ZoomIn", ButtonZoomTapped, nameof(_component.CurrentVisualization.IsDigitalZoom), BindingMode.TwoWay),
            ToolbarButton("h", "Tooltip.Fisheye", ButtonFisheyeTapped, nameof(_component.CurrentVisualization.IsFisheyeActive),
                visiblePath: nameof(_component.CurrentVisualization.IsFisheye)),
            ToolbarButton("p", "Tooltip.PTZ", ButtonPtzTapped, nameof(_component.CurrentVisualization.IsPTZActive),
                visiblePath: nameof(_component.CurrentVisualization.IsPTZ)),
            ToolbarButton("r", "Tooltip.Record", ButtonRecordTapped, nameof(_component.CurrentVisualization.IsRecording)),
            ToolbarButton("y", "Tooltip.Screenshot", ButtonSnapshotTapped),
            ToolbarButton("3", "Tooltip.CloseChannel", OnCloseChannelFile));

        private Control CreateRecordDetailsContent()
        {
            var slider = new Slider
            {
                Minimum = 0,
                Margin = new Thickness(4, 0),
                [!RangeBase.MaximumProperty] = new MultiBinding
                {
                    Bindings =
                    {
                        new Binding($"{nameof(_component.CurrentRecord)}.{nameof(_component.CurrentRecord.StartTime)}") { Source = _component },
                        new Binding($"{nameof(_component.CurrentRecord)}.{nameof(_component.CurrentRecord.EndTime)}") { Source = _component }
                    },
                    Converter = RecordSecondsConverter
                },
                [!RangeBase.ValueProperty] = new Binding($"{nameof(_component.CurrentRecord)}.{nameof(_component.CurrentRecord.CurrentPosition)}")
                {
                    Source = _component,
                    Mode = BindingMode.OneWay
                }
            };
            // A seek is sent when the thumb or the track is let go.
            slider.AddHandler(PointerReleasedEvent, (_, _) => PlaybackTimeChanged(slider), handledEventsToo: true);

            var toolbar = Toolbar(
                ToolbarButton("e", "Tooltip.BackEvent", LastEventButtonTapped),
                ToolbarButton("b", "Tooltip.Back", BackSecondsButtonTapped),
                ToolbarButton("l", "Tooltip.Play", PlayButtonTapped, visiblePath: $"!{nameof(_component.CurrentRecord)}.{nameof(_component.CurrentRecord.IsPlaying)}"),
                ToolbarButton("k", "Tooltip.Pause", PauseButtonTapped, visiblePath: $"{nameof(_component.CurrentRecord)}.{nameof(_component.CurrentRecord.IsPlaying)}"),
                ToolbarButton("f", "Tooltip.Advance", ForwardSecondsButtonTapped),
                ToolbarButton("g", "Tooltip.AdvanceEvent", NextEventButtonTapped),
                ToolbarButton("d", "Tooltip.Download", DownloadButtonTapped),
                ToolbarButton("c", "Tooltip.Cut", OnExportButtonTapped),
                ToolbarButton("3", "Tooltip.CloseChannel", OnCloseChannelFile));

            var details = new Grid { RowDefinitions = new RowDefinitions("Auto,Auto") };
            details.Bind(IsVisibleProperty, new Binding($"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.Active)}") { Source = _component });
            Grid.SetRow(toolbar, 1);
            details.Children.Add(slider);
            details.Children.Add(toolbar);
            return details;
        }

        /// <summary>
        /// The PTZ button of the toolbar (fromMenu false) and the menu's PTZ item (true): turns PTZ
        /// control of the tile on or off and tells the grid. The menu can be opened on a tile that
        /// is not selected, so that tile is selected first.
        /// </summary>
        private void OnPTZ(bool fromMenu)
        {
            if (fromMenu && !IsSelected)
                _parent.SetSelectedComponent(this);

            var visualization = _component.CurrentVisualization;
            visualization.IsPTZActive = !visualization.IsPTZActive;
            _parent.OnPTZSelected(Index, visualization.IsPTZActive, SdkComponent);
        }

        /// <summary>One row of buttons, right-aligned, on the toolbar's dark band (as the file view's).</summary>
        private static Grid Toolbar(params Control[] buttons)
        {
            var toolbar = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*," + string.Join(",", buttons.Select(_ => "Auto")) + ",2"),
                RowDefinitions = new RowDefinitions("2,Auto,2"),
                MinHeight = 24,
                Background = Brush.Parse("#2a2e26")
            };
            for (var i = 0; i < buttons.Length; i++)
            {
                Grid.SetRow(buttons[i], 1);
                Grid.SetColumn(buttons[i], i + 1);
                toolbar.Children.Add(buttons[i]);
            }
            return toolbar;
        }

        /// <summary>
        /// A font-glyph button of the toolbar, shown while visiblePath (under CurrentVisualization
        /// unless it names CurrentRecord; a leading '!' inverts it) is true; a toggle showing
        /// checkedPath when given.
        /// </summary>
        private Control ToolbarButton(string glyph, string tip, EventHandler<TappedEventArgs> tapped, string checkedPath = null,
            BindingMode checkedMode = BindingMode.OneWay, string visiblePath = nameof(Models.Visualization.Active))
        {
            Button button = checkedPath == null ? new Button() : new CustomToggleButton();
            button.Content = new TextBlock { Text = glyph }.AddClasses("FontButton")
                .Bind(TextBlock.FontSizeProperty, GridOverlay.GridButtonFontSizeProperty, BindingMode.OneWay, null, _parent);
            button.AddClasses("FontButton");
            button.BorderThickness = new Thickness(0);
            button.BorderBrush = Brushes.Transparent;
            button.Foreground = Brushes.White;
            button.VerticalAlignment = VerticalAlignment.Center;
            button.HorizontalContentAlignment = HorizontalAlignment.Center;
            button.VerticalContentAlignment = VerticalAlignment.Center;

            var inverse = visiblePath.StartsWith('!');
            visiblePath = visiblePath.TrimStart('!');
            button.Bind(IsVisibleProperty, new Binding(visiblePath.StartsWith(nameof(_component.CurrentRecord))
                ? visiblePath : $"{nameof(_component.CurrentVisualization)}.{visiblePath}")
            {
                Source = _component,
                Converter = inverse ? InverseBoolConverter : null,
                FallbackValue = false
            });
            if (checkedPath != null)
                button.Bind(ToggleButton.IsCheckedProperty, new Binding($"{nameof(_component.CurrentVisualization)}.{checkedPath}")
                {
                    Source = _component,
                    Mode = checkedMode
                });

            button.Tapped += tapped;
            ToolTip.SetTip(button, Localization.Localizer.Instance[tip]);
            ToolTip.SetPlacement(button, PlacementMode.Top);
            ToolTip.SetVerticalOffset(button, ToolTipSetVerticalOffset);
            return button;
        }
    }
}

/*
 * Builds the cache options page in code: a bottom bar with reset and apply buttons, and a
 * scrolling stack of rounded, shadowed expander cards for general, data cache, metadata cache and
 * advanced settings. Every input, command and visibility or enabled flag is wired by path bindings
 * against the view's DataContext, so this code only lays things out and never reads values back.
 * PopulateLayout assembles the tree and calls the small static factories below it for cards,
 * expanders, label-and-input rows, toggles, numeric fields, folder buttons and read-only location
 * boxes. A name scope is filled while the tree is built and is attached to the view only at the
 * end, so the environment variable grid can be looked up by name afterwards.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Avalonia.Svg.Skia;
using Projektanker.Icons.Avalonia;

namespace obveLin.Views;

public partial class EditCacheOptionsView : UserControl
{
    /// <summary>
    /// Used wherever a border or background must be present but not show, so the Expander styles
    /// and folder buttons draw no visible frame or fill.
    /// </summary>
    private static readonly IBrush TransparentWhite = new ImmutableSolidColorBrush(0x00FFFFFFu);
    /// <summary>
    /// One brush shared by the TextBox, NumericUpDown, ComboBox and ToggleSwitch styles, so all
    /// inputs on the page get the same border colour.
    /// </summary>
    private static readonly IBrush InputBorderBrush = new ImmutableSolidColorBrush(0xFFD1D5DBu);
    /// <summary>
    /// The avares scheme addresses resources embedded in an assembly; the folder icon path
    /// "/Assets/folder-open.svg" is resolved against this base.
    /// </summary>
    private static readonly Uri AssetBaseUri = new Uri("avares://miraVio-gui/");

    /// <summary>
    /// The service provider is used only by the environment variable cell templates, which pass it
    /// on each time a cell is built; the rest of the tree needs nothing from it.
    /// </summary>
    private static void PopulateLayout(IServiceProvider serviceProvider, EditCacheOptionsView view)
    {
        // Names registered here can be found only after the scope is attached to the view and
        // completed at the end of this method, so registrations must happen before that point.
        var nameScope = new NameScope();

        // The Expander and three parts inside its template (toggle button, border, content
        // presenter) each get zero thickness, so no frame appears around or inside a card; the
        // card borders made by CreateCard draw the edge instead.
        view.Styles.Add(new Style(x => x.OfType<Expander>())
        {
            Setters =
            {
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                new Setter(TemplatedControl.BorderBrushProperty, TransparentWhite)
            }
        });
        // Template() moves the selector into the Expander's control template, so this matches the
        // header ToggleButton and not buttons placed inside the expander content.
        view.Styles.Add(new Style(x => x.OfType<Expander>().Template().OfType<ToggleButton>())
        {
            Setters =
            {
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                new Setter(TemplatedControl.BorderBrushProperty, TransparentWhite)
            }
        });
        view.Styles.Add(new Style(x => x.OfType<Expander>().Template().OfType<Border>())
        {
            Setters =
            {
                new Setter(Border.BorderThicknessProperty, new Thickness(0)),
                new Setter(Border.BorderBrushProperty, TransparentWhite)
            }
        });
        view.Styles.Add(new Style(x => x.OfType<Expander>().Template().OfType<ContentPresenter>())
        {
            Setters = { new Setter(ContentPresenter.BorderThicknessProperty, new Thickness(0)) }
        });
        // The four input styles apply to every control of that type anywhere in this view,
        // including ones inside data grid cells.
        view.Styles.Add(new Style(x => x.OfType<TextBox>())
        {
            Setters = { new Setter(TemplatedControl.BorderBrushProperty, InputBorderBrush) }
        });
        view.Styles.Add(new Style(x => x.OfType<NumericUpDown>())
        {
            Setters = { new Setter(TemplatedControl.BorderBrushProperty, InputBorderBrush) }
        });
        view.Styles.Add(new Style(x => x.OfType<ComboBox>())
        {
            Setters = { new Setter(TemplatedControl.BorderBrushProperty, InputBorderBrush) }
        });
        view.Styles.Add(new Style(x => x.OfType<ToggleSwitch>())
        {
            Setters = { new Setter(TemplatedControl.BorderBrushProperty, InputBorderBrush) }
        });
        // A 32 by 32 button with 6 padding on each side leaves a 20 by 20 area, in which the 16 by
        // 16 folder icon from CreateFolderButton is centred.
        view.Styles.Add(new Style(x => x.OfType<Button>().Class("folderButton"))
        {
            Setters =
            {
                new Setter(Layoutable.HeightProperty, 32d),
                new Setter(Layoutable.WidthProperty, 32d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(6)),
                new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center)
            }
        });

        // DockPanel fills its last child with the leftover space, so the button bar is added first
        // and docked to the bottom, and the scroll viewer added after it takes everything above.
        var root = new DockPanel();
        view.Content = root;

        var buttonBar = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(8, 5, 8, 8),
            VerticalAlignment = VerticalAlignment.Bottom,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        DockPanel.SetDock(buttonBar, Dock.Bottom);
        root.Children.Add(buttonBar);

        var resetButton = new Button { Margin = new Thickness(0, 0, 8, 0) };
        // Both buttons bind their commands to the DataContext, so whether each one is enabled
        // follows the command's own CanExecute rather than any flag set here.
        resetButton.Bind(Button.CommandProperty, new Binding("ResetCommand"));
        AutomationProperties.SetAutomationId(resetButton, "ResetCacheOptionsButton");
        // Unlike the Apply button, the reset button's caption comes from the DataContext, so it
        // can change at run time.
        resetButton.Bind(ContentControl.ContentProperty, new Binding("ResetButtonText"));
        buttonBar.Children.Add(resetButton);

        var applyButton = new Button();
        applyButton.Bind(Button.CommandProperty, new Binding("ApplyCommand"));
        applyButton.Classes.Add("primary");
        AutomationProperties.SetAutomationId(applyButton, "ApplyCacheOptionsButton");
        applyButton.Content = "Apply";
        buttonBar.Children.Add(applyButton);

        var scrollViewer = new ScrollViewer();
        DockPanel.SetDock(scrollViewer, Dock.Top);
        root.Children.Add(scrollViewer);

        var settingsPanel = new StackPanel { Margin = new Thickness(20, 14, 20, 0), Spacing = 4 };
        // The "!" prefix negates the bound value, so every setting below, the Clear Cache button
        // included, is disabled while HasActiveMounts is true.
        settingsPanel.Bind(InputElement.IsEnabledProperty, new Binding("!HasActiveMounts"));
        scrollViewer.Content = settingsPanel;

        // Page header
        var headerPanel = new DockPanel();
        // Order matters in this DockPanel: the button docked right goes first, then the title
        // docked top, and the subtitle, as the last child, fills what is left.
        settingsPanel.Children.Add(headerPanel);

        var clearCachesButton = new Button { Content = "Clear Cache" };
        AutomationProperties.SetAutomationId(clearCachesButton, "ClearCachesButton");
        ToolTip.SetTip(clearCachesButton, "Clear the metadata and disk caches when no mounts are enabled.");
        // The button sits inside the settings panel that is disabled while mounts are active, so
        // the tooltip is allowed to show on a disabled button and still explains why it cannot be
        // used.
        ToolTip.SetShowOnDisabled(clearCachesButton, true);
        clearCachesButton.Classes.Add("primary");
        DockPanel.SetDock(clearCachesButton, Dock.Right);
        clearCachesButton.VerticalAlignment = VerticalAlignment.Center;
        clearCachesButton.Padding = new Thickness(16, 10, 16, 10);
        clearCachesButton.Bind(Button.CommandProperty, new Binding("ClearCachesCommand"));
        headerPanel.Children.Add(clearCachesButton);

        var titleText = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left,
            FontWeight = FontWeight.SemiBold,
            FontSize = 18
        };
        DockPanel.SetDock(titleText, Dock.Top);
        titleText.Bind(TextBlock.TextProperty, new Binding("Title"));
        headerPanel.Children.Add(titleText);

        var subtitleText = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left,
            FontWeight = FontWeight.Light,
            FontSize = 14,
            Margin = new Thickness(0, 8, 0, 4),
            Inlines = new InlineCollection { "These configuration options apply to all mounts." }
        };
        DockPanel.SetDock(subtitleText, Dock.Top);
        headerPanel.Children.Add(subtitleText);

        // Warning shown while mounts are active
        var warningBorder = new Border
        {
            Background = new ImmutableSolidColorBrush(0xFFFFFBEBu),
            BorderBrush = new ImmutableSolidColorBrush(0xFFFEF3C7u),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(12)
        };
        // Shown on exactly the opposite condition to the settings panel's IsEnabled binding, so
        // the warning appears whenever the settings are locked.
        warningBorder.Bind(Visual.IsVisibleProperty, new Binding("HasActiveMounts"));
        settingsPanel.Children.Add(warningBorder);

        // "Auto,*" sizes the first column to the icon and gives the rest of the width to the
        // wrapping text.
        var warningGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*") };
        warningBorder.Child = warningGrid;

        var warningIcon = new Icon
        {
            Value = "fa-solid fa-circle-info",
            Foreground = new ImmutableSolidColorBrush(0xFFD97706u),
            FontSize = 16,
            Margin = new Thickness(0, 0, 10, 0),
            VerticalAlignment = VerticalAlignment.Top
        };
        Grid.SetColumn(warningIcon, 0);
        warningGrid.Children.Add(warningIcon);

        var warningText = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            Foreground = new ImmutableSolidColorBrush(0xFF92400Eu),
            LineHeight = 20,
            FontSize = 13,
            Inlines = new InlineCollection
            {
                new Run("Important:") { FontWeight = FontWeight.SemiBold },
                " You cannot edit these settings while mounts are active. Please disable all mounts first to make edits."
            }
        };
        Grid.SetColumn(warningText, 1);
        warningGrid.Children.Add(warningText);

        // General
        var generalContent = new StackPanel { Spacing = 5, Margin = new Thickness(10, 0, 10, 0) };
        // Each setting row puts its label on the left and its input on the right; the second
        // argument becomes the label's tooltip.
        generalContent.Children.Add(CreateSettingRow(
            "Confirm before exiting if mount is active:",
            "Show a confirmation dialog before exiting the application.",
            CreateToggle("ConfirmBeforeExit", "ConfirmExitToggle")));
        settingsPanel.Children.Add(CreateCard(
            new Thickness(0, 0, 0, 10),
            CreateExpander(
                new TextBlock { FontWeight = FontWeight.SemiBold, Inlines = new InlineCollection { "General" } },
                generalContent)));

        // Data cache
        var dataCacheHeader = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 5 };
        // This toggle sits in the expander header, so it can switch the data cache on or off even
        // while the card is collapsed.
        var dataCacheToggle = CreateToggle("DataCache.Enabled", "DataCacheToggle");
        // Empty On and Off content stops the switch from adding its own caption next to the "Data
        // cache" title.
        dataCacheToggle.OffContent = "";
        dataCacheToggle.OnContent = "";
        dataCacheHeader.Children.Add(dataCacheToggle);
        dataCacheHeader.Children.Add(new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            Text = "Data cache",
            FontWeight = FontWeight.SemiBold
        });

        var dataCacheContent = new StackPanel { Spacing = 10, Margin = new Thickness(10, 0, 10, 0) };
        dataCacheContent.Children.Add(new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = TextAlignment.Left,
            LineSpacing = 5,
            Inlines = new InlineCollection
            {
                "The data cache is a read-write cache and stores only the parts of files that are being accessed.",
                new LineBreak(),
                "Enabling caching does not change Object Mount write-back behaviour, so writing to the cloud is still immediate.",
                new LineBreak(),
                "This cache should be stored on a high-speed (read and write) local drive with enough spare capacity to store the maximum size set below."
            }
        });

        var dataCacheLocationPanel = new DockPanel();
        dataCacheContent.Children.Add(dataCacheLocationPanel);

        var selectLocationText = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            FontWeight = FontWeight.Bold,
            Text = "Please select a location for the data cache."
        };
        // The string length is turned into a boolean by the negation, so a length of 0 shows this
        // prompt; the next binding uses the length unnegated, where any non-zero length shows the
        // "Location: " label instead, so exactly one of the two is visible.
        selectLocationText.Bind(Visual.IsVisibleProperty, new Binding("!DataCache.Location.Length"));
        DockPanel.SetDock(selectLocationText, Dock.Left);
        dataCacheLocationPanel.Children.Add(selectLocationText);

        var locationText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Text = "Location: " };
        locationText.Bind(Visual.IsVisibleProperty, new Binding("DataCache.Location.Length"));
        DockPanel.SetDock(locationText, Dock.Left);
        dataCacheLocationPanel.Children.Add(locationText);

        // The folder button is added before the text box so that the text box, as the DockPanel's
        // last child, stretches over the width between the label and the button.
        dataCacheLocationPanel.Children.Add(CreateFolderButton("DataCache.BrowseLocationCommand", "CacheLocationFolderButton"));
        dataCacheLocationPanel.Children.Add(CreateLocationTextBox("DataCache.Location", "CacheLocationTextBox"));

        var dataCacheSizeRow = new RelativePanel();
        ToolTip.SetTip(dataCacheSizeRow, "The data cache is soft-limited, so may go a little bit over until evictions occur.");
        var dataCacheSizeLabel = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            Text = "Maximum data cache size (MB):"
        };
        RelativePanel.SetAlignLeftWithPanel(dataCacheSizeLabel, true);
        DockPanel.SetDock(dataCacheSizeLabel, Dock.Left);
        dataCacheSizeRow.Children.Add(dataCacheSizeLabel);
        // Minimum 10 with no maximum: the field never goes below 10 MB but has no upper bound
        // beyond the control's default.
        var dataCacheSize = CreateNumericUpDown("DataCache.MaximumSize", 10m, null, "DataCacheSizeNumericUpDown");
        RelativePanel.SetAlignRightWithPanel(dataCacheSize, true);
        dataCacheSizeRow.Children.Add(dataCacheSize);
        dataCacheContent.Children.Add(dataCacheSizeRow);

        settingsPanel.Children.Add(CreateCard(new Thickness(0, 10, 0, 10), CreateExpander(dataCacheHeader, dataCacheContent)));

        // Metadata cache
        var metadataContent = new StackPanel { Spacing = 5, Margin = new Thickness(10, 0, 10, 0) };

        var metadataLocationPanel = new DockPanel();
        metadataContent.Children.Add(metadataLocationPanel);

        var metadataLocationLabel = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Text = "Location:" };
        DockPanel.SetDock(metadataLocationLabel, Dock.Left);
        ToolTip.SetTip(metadataLocationLabel, "Object Mount keeps a cache of directory listings and file metadata. Set the location for this cache, which should be a high IOPS location like a SSD or ramdisk.");
        metadataLocationPanel.Children.Add(metadataLocationLabel);
        // Same layout as the data cache location row: label, then a folder button docked right,
        // then a read-only text box that fills the rest and changes only through the bound browse
        // command.
        metadataLocationPanel.Children.Add(CreateFolderButton("BrowseMetadataCacheLocationCommand", "MetadataCacheLocationFolderButton"));
        metadataLocationPanel.Children.Add(CreateLocationTextBox("MetadataCacheLocation", "MetadataCacheLocationTextBox"));

        var metadataTimeoutRow = new RelativePanel();
        var metadataTimeoutLabel = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Text = "Cache timeout (s):" };
        RelativePanel.SetAlignLeftWithPanel(metadataTimeoutLabel, true);
        RelativePanel.SetAlignVerticalCenterWithPanel(metadataTimeoutLabel, true);
        ToolTip.SetTip(metadataTimeoutLabel, "Object Mount keeps a cache of directory listings and file metadata. Set the timeout for this cache. Set to a low value to see changes made by others sooner; long timeouts are more efficient for data sources that are unlikely to change or don't need to reflect changes made by other users.");
        metadataTimeoutRow.Children.Add(metadataTimeoutLabel);
        // The timeout can go as low as 1 second and has no upper bound set.
        var metadataTimeout = CreateNumericUpDown("MetadataCacheTimeout", 1m, null, "MetadataCacheTimeoutNumericUpDown");
        RelativePanel.SetAlignRightWithPanel(metadataTimeout, true);
        RelativePanel.SetAlignVerticalCenterWithPanel(metadataTimeout, true);
        metadataTimeoutRow.Children.Add(metadataTimeout);
        metadataContent.Children.Add(metadataTimeoutRow);

        settingsPanel.Children.Add(CreateCard(
            new Thickness(0, 10, 0, 10),
            CreateExpander(
                new TextBlock { FontWeight = FontWeight.SemiBold, Inlines = new InlineCollection { "Metadata cache settings" } },
                metadataContent)));

        // Advanced settings
        var advancedContent = new StackPanel { Spacing = 5, Margin = new Thickness(10, 0, 10, 0) };

        advancedContent.Children.Add(CreateSettingRow(
            "S3 connections limit:",
            "Set a limit on the number of concurrent requests made by the backend to any S3 (or S3-compatible) services.",
            CreateNumericUpDown("S3ConnectionsLimit", 32m, 1024m, "S3ConnectionsLimitNumericUpDown")));

        var logLevelComboBox = new ComboBox();
        AutomationProperties.SetAutomationId(logLevelComboBox, "LogLevelComboBox");
        // SelectedItem is bound before ItemsSource; the selected entry must be one of the items in
        // LogLevels for the box to show it.
        logLevelComboBox.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedLogLevel"));
        logLevelComboBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("LogLevels"));
        // Passing null as the tooltip leaves this label with no tooltip at all.
        advancedContent.Children.Add(CreateSettingRow("Object Mount log level:", null, logLevelComboBox));

        advancedContent.Children.Add(CreateSettingRow(
            "Run filesystem in single threaded mode:",
            "This is only useful for debugging. Please do not enable this otherwise.",
            CreateToggle("SingleThreadedMode", "SingleThreadedModeToggle")));

        var smbRow = CreateSettingRow(
            "Use SMB instead of MacFUSE (beta):",
            "When enabled, uses the SMB backend instead of MacFUSE. This is a beta feature.",
            CreateToggle("UseSmbOnMac", "UseSmbOnMacToggle"));
        // OneTime reads IsMacOS once when the binding first resolves; a later change to that
        // property would not show or hide the row.
        smbRow.Bind(Visual.IsVisibleProperty, new Binding("IsMacOS", BindingMode.OneTime));
        advancedContent.Children.Add(smbRow);

        advancedContent.Children.Add(CreateSettingRow(
            "Filesystem debug logging:",
            "This is only useful for debugging and can affect performance.",
            CreateToggle("FilesystemDebugLogging", "FilesystemDebugLoggingToggle")));

        advancedContent.Children.Add(CreateSettingRow(
            "Log file count:",
            "Set number of most recent log files to keep.",
            CreateNumericUpDown("LogFileCount", 0m, 10000m, null)));

        advancedContent.Children.Add(CreateSettingRow(
            "Log file size (MiB):",
            "Set the size of the individual log file.",
            CreateNumericUpDown("LogFileSize", 1m, 1024m, null)));

        var networkDriveRow = CreateSettingRow(
            "Mount as a network drive:",
            "Disabling this will make the Object Mount drive appear as a local drive.",
            CreateToggle("MountAsNetworkDrive", null));
        // Like the SMB row, this row's visibility is read once from IsWindows and then left as it
        // is.
        networkDriveRow.Bind(Visual.IsVisibleProperty, new Binding("IsWindows", BindingMode.OneTime));
        advancedContent.Children.Add(networkDriveRow);

        advancedContent.Children.Add(CreateSettingRow(
            "Enable cold cache:",
            "Enabling this may increase memory usage by Object Mount.",
            CreateToggle("ColdCacheEnabled", null)));

        advancedContent.Children.Add(CreateSettingRow(
            "Enable thumbnails (may affect performance):",
            "Enabling this adds thumbnail support but may affect performance.",
            CreateToggle("ThumbnailsEnabled", null)));

        // A single-row UniformGrid splits the header into two equal halves, with the title on the
        // left of the first half and the Add button on the right of the second.
        var envVarsHeader = new UniformGrid { Rows = 1 };
        var envVarsTitle = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            Inlines = new InlineCollection { "Custom environment variables" }
        };
        ToolTip.SetTip(envVarsTitle, "Any environment variables to set when running the backend Object Mount mount process.");
        envVarsHeader.Children.Add(envVarsTitle);

        var addEnvVarButton = new Button
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        RelativePanel.SetAlignRightWithPanel(addEnvVarButton, true);
        AutomationProperties.SetAutomationId(addEnvVarButton, "AddCustomEnvVarButton");
        addEnvVarButton.Bind(Button.CommandProperty, new Binding("AddCustomEnvVarCommand"));
        addEnvVarButton.Content = "Add";
        envVarsHeader.Children.Add(addEnvVarButton);
        advancedContent.Children.Add(envVarsHeader);

        var noEnvVarsText = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Inlines = new InlineCollection { "No custom environment variables set" }
        };
        // The list count is turned into a boolean and negated, so the empty message shows only at
        // a count of 0; the grid below binds the same count unnegated, so with 3 entries the
        // message hides and the grid shows.
        noEnvVarsText.Bind(Visual.IsVisibleProperty, new Binding("!CustomEnvVars.Count"));
        advancedContent.Children.Add(noEnvVarsText);

        // The Name is set on the control and registered in the name scope under the same string,
        // so lookups by name through the view resolve to this grid.
        var envVarsGrid = new DataGrid { Name = "CustomEnvVarsDataGrid" };
        nameScope.Register("CustomEnvVarsDataGrid", envVarsGrid);
        AutomationProperties.SetAutomationId(envVarsGrid, "CustomEnvVarsDataGrid");
        envVarsGrid.Bind(Visual.IsVisibleProperty, new Binding("CustomEnvVars.Count"));
        envVarsGrid.Bind(DataGrid.ItemsSourceProperty, new Binding("CustomEnvVars"));
        envVarsGrid.AutoGenerateColumns = false;
        // Both the grid's own scrollbar settings and the ScrollViewer attached properties are
        // turned off, so the grid never scrolls inside the page's outer scroll viewer; its Height
        // comes from the CustomEnvVarsGridHeight binding and all rows must fit in it.
        envVarsGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
        envVarsGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
        ScrollViewer.SetHorizontalScrollBarVisibility(envVarsGrid, ScrollBarVisibility.Disabled);
        ScrollViewer.SetVerticalScrollBarVisibility(envVarsGrid, ScrollBarVisibility.Disabled);
        envVarsGrid.CanUserResizeColumns = false;
        envVarsGrid.Bind(Layoutable.HeightProperty, new Binding("CustomEnvVarsGridHeight"));
        envVarsGrid.RowHeight = 40;
        envVarsGrid.BorderThickness = new Thickness(1);
        // The border resource is looked up once while the layout is built, from the application's
        // resources; a brush is used as is, a Color is wrapped in a solid brush, and any other
        // result, or no resource at all, leaves the grid's default border brush. Later resource
        // changes are not picked up.
        if (Application.Current is { } application && application.TryFindResource("TalnelinBorderColor", out var borderResource))
        {
            if (borderResource is IBrush borderBrush)
            {
                envVarsGrid.BorderBrush = borderBrush;
            }
            else if (borderResource is Color borderColor)
            {
                envVarsGrid.BorderBrush = new ImmutableSolidColorBrush(borderColor);
            }
        }
        envVarsGrid.CornerRadius = new CornerRadius(4);

        // Star widths share the row in the ratio 1:10:10:2, so a 230-unit-wide grid gives columns
        // of 10, 100, 100 and 20.
        envVarsGrid.Columns.Add(new DataGridTemplateColumn
        {
            Header = "",
            Width = new DataGridLength(1, DataGridLengthUnitType.Star),
            CellTemplate = new FuncDataTemplate<object>((_, _) => (Control)XamlClosure_11.Build_1(serviceProvider))
        });
        envVarsGrid.Columns.Add(new DataGridTemplateColumn
        {
            Header = "Environment Variable",
            Width = new DataGridLength(10, DataGridLengthUnitType.Star),
            CellTemplate = new FuncDataTemplate<object>((_, _) => (Control)XamlClosure_11.Build_2(serviceProvider))
        });
        envVarsGrid.Columns.Add(new DataGridTemplateColumn
        {
            Header = "Value",
            Width = new DataGridLength(10, DataGridLengthUnitType.Star),
            CellTemplate = new FuncDataTemplate<object>((_, _) => (Control)XamlClosure_11.Build_3(serviceProvider))
        });
        envVarsGrid.Columns.Add(new DataGridTemplateColumn
        {
            Header = "",
            Width = new DataGridLength(2, DataGridLengthUnitType.Star),
            CellTemplate = new FuncDataTemplate<object>((_, _) => (Control)XamlClosure_11.Build_4(serviceProvider))
        });
        advancedContent.Children.Add(envVarsGrid);

        settingsPanel.Children.Add(CreateCard(
            new Thickness(0, 10, 0, 10),
            CreateExpander(
                new TextBlock { Text = "Advanced settings", FontWeight = FontWeight.SemiBold },
                advancedContent)));

        // An empty 80-unit panel adds blank space below the last card inside the scroll area.
        settingsPanel.Children.Add(new Panel { Height = 80 });

        // Attaching the scope to the view and then completing it makes the registered grid
        // findable by name; nothing can be registered in it after Complete.
        NameScope.SetNameScope(view, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Wraps an expander in two borders: the inner one is white, rounds the corners and clips the
    /// expander to them, while the outer one carries the margin and the shadow, kept separate so
    /// the inner border's clipping does not apply to the shadow.
    /// </summary>
    private static Border CreateCard(Thickness margin, Expander expander)
    {
        var inner = new Border
        {
            CornerRadius = new CornerRadius(8),
            ClipToBounds = true,
            Background = new ImmutableSolidColorBrush(0xFFFFFFFFu),
            Child = expander
        };
        return new Border
        {
            Margin = margin,
            BoxShadow = BoxShadows.Parse("0 2 6 0 #0D000000"),
            CornerRadius = new CornerRadius(8),
            Child = inner
        };
    }

    /// <summary>
    /// Every card starts expanded, and the transparent background and zero border let the white
    /// inner card border show through.
    /// </summary>
    private static Expander CreateExpander(object header, Control content)
    {
        return new Expander
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            IsExpanded = true,
            Background = TransparentWhite,
            BorderThickness = new Thickness(0),
            BorderBrush = TransparentWhite,
            Header = header,
            Content = content
        };
    }

    /// <summary>
    /// Both children are vertically centred in the RelativePanel and pinned to opposite edges, so
    /// the label stays left and the input right whatever the row width.
    /// </summary>
    private static RelativePanel CreateSettingRow(string label, string? toolTip, Control input)
    {
        var row = new RelativePanel();

        var labelText = new TextBlock { Text = label };
        RelativePanel.SetAlignVerticalCenterWithPanel(labelText, true);
        RelativePanel.SetAlignLeftWithPanel(labelText, true);
        if (toolTip != null)
        {
            ToolTip.SetTip(labelText, toolTip);
        }
        row.Children.Add(labelText);

        RelativePanel.SetAlignVerticalCenterWithPanel(input, true);
        RelativePanel.SetAlignRightWithPanel(input, true);
        row.Children.Add(input);

        return row;
    }

    /// <summary>
    /// A null automation id skips setting one; IsChecked on a toggle button binds two-way by
    /// default, so flipping the switch writes back to the bound property.
    /// </summary>
    private static ToggleSwitch CreateToggle(string isCheckedPath, string? automationId)
    {
        var toggle = new ToggleSwitch();
        if (automationId != null)
        {
            AutomationProperties.SetAutomationId(toggle, automationId);
        }
        toggle.Bind(ToggleButton.IsCheckedProperty, new Binding(isCheckedPath));
        return toggle;
    }

    /// <summary>
    /// A null maximum leaves the control's own default maximum in place; whole-number display ("0")
    /// with a step of 1 keeps these fields to integers on screen.
    /// </summary>
    private static NumericUpDown CreateNumericUpDown(string valuePath, decimal minimum, decimal? maximum, string? automationId)
    {
        var numericUpDown = new NumericUpDown();
        if (automationId != null)
        {
            AutomationProperties.SetAutomationId(numericUpDown, automationId);
        }
        numericUpDown.Bind(NumericUpDown.ValueProperty, new Binding(valuePath));
        numericUpDown.Minimum = minimum;
        if (maximum.HasValue)
        {
            numericUpDown.Maximum = maximum.Value;
        }
        numericUpDown.Increment = 1m;
        numericUpDown.FormatString = "0";
        // The validation style is added to this control's own Styles, so it only affects the error
        // display inside this one field.
        numericUpDown.Styles.Add(CreateValidationErrorsStyle(x => x.OfType<NumericUpDown>()));
        return numericUpDown;
    }

    /// <summary>
    /// Each folder button builds its own Svg control, since a control instance can have only one
    /// parent and cannot be shared between the two location rows.
    /// </summary>
    private static Button CreateFolderButton(string commandPath, string automationId)
    {
        var button = new Button();
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        AutomationProperties.SetAutomationId(button, automationId);
        button.Classes.Add("folderButton");
        button.Margin = new Thickness(2);
        button.Background = TransparentWhite;
        DockPanel.SetDock(button, Dock.Right);
        button.Content = new Svg(AssetBaseUri)
        {
            Path = "/Assets/folder-open.svg",
            Width = 16,
            Height = 16
        };
        return button;
    }

    private static TextBox CreateLocationTextBox(string textPath, string automationId)
    {
        var textBox = new TextBox { Margin = new Thickness(5) };
        // OneWay with IsReadOnly means the path can be shown but not typed; it changes only when
        // the bound browse command updates the source property.
        textBox.Bind(TextBox.TextProperty, new Binding(textPath, BindingMode.OneWay));
        AutomationProperties.SetAutomationId(textBox, automationId);
        textBox.IsReadOnly = true;
        textBox.VerticalContentAlignment = VerticalAlignment.Center;
        DockPanel.SetDock(textBox, Dock.Left);
        textBox.Styles.Add(CreateValidationErrorsStyle(x => x.OfType<TextBox>()));
        return textBox;
    }

    /// <summary>
    /// The owner selector picks the control the style is attached to, and the DataValidationErrors
    /// elements inside its template are switched to the "TooltipDataValidationErrors" theme; as a
    /// dynamic resource it is resolved when found and follows later changes to that resource.
    /// </summary>
    private static Style CreateValidationErrorsStyle(Func<Selector?, Selector> owner)
    {
        return new Style(x => owner(x).Descendant().OfType<DataValidationErrors>())
        {
            Setters =
            {
                new Setter(StyledElement.ThemeProperty, new DynamicResourceExtension("TooltipDataValidationErrors"))
            }
        };
    }
}

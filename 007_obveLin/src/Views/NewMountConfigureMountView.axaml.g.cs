#nullable enable
using global::Avalonia;
using global::Avalonia.Automation;
using global::Avalonia.Controls;
using global::Avalonia.Controls.Primitives;
using global::Avalonia.Data;
using global::Avalonia.Input;
using global::Avalonia.Layout;
using global::Avalonia.Media;
using global::Avalonia.Media.Immutable;
using global::Avalonia.Markup.Xaml.MarkupExtensions;
using global::Avalonia.Styling;
using global::Projektanker.Icons.Avalonia;
using global::Avalonia.Controls.Shapes;
using global::Avalonia.Xaml.Interactions.Core;
using global::System;
using global::Avalonia.Xaml.Interactivity;
namespace obveLin.Views;
public partial class NewMountConfigureMountView : global::Avalonia.Controls.UserControl
{
    private static readonly Uri AssetBaseUri = new("avares://miraVio-gui/Views/NewMountConfigureMountView.axaml");
    private const string InfoIconPath = "/Assets/icon-info.svg";

    internal TextBox KeyPrefixTextBox = null!;
    internal Button SubmitButton = null!;

    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            BuildLayout();
        }
    }

    private void BuildLayout()
    {
        var nameScope = new NameScope();

        Width = 800;
        Height = 600;
        Background = Solid(0xFFFFFFFF);
        CornerRadius = new CornerRadius(6);
        Name = "NewMountConfigureMount";
        nameScope.Register("NewMountConfigureMount", this);

        var header = new StackPanel
        {
            [Grid.RowProperty] = 0,
            Margin = new Thickness(0, 0, 0, 16),
            Spacing = 4,
            Children =
            {
                new TextBlock
                {
                    FontSize = 20,
                    FontWeight = FontWeight.SemiBold,
                    Foreground = ResourceBrush("TalnelinTextDark"),
                    Text = "Configure your mount",
                },
                new TextBlock
                {
                    [!Visual.IsVisibleProperty] = Bind("IsWindows"),
                    FontSize = 14,
                    Foreground = ResourceBrush("TalnelinTextSecondary"),
                    TextWrapping = TextWrapping.Wrap,
                    Text = "Choose a friendly name and access settings for your cloud storage mount. Your storage will be automatically mounted as a drive letter.",
                },
                new TextBlock
                {
                    [!Visual.IsVisibleProperty] = Bind("!IsWindows"),
                    FontSize = 14,
                    Foreground = ResourceBrush("TalnelinTextSecondary"),
                    TextWrapping = TextWrapping.Wrap,
                    Text = "Choose a name, location, and access settings for your cloud storage mount.",
                },
            },
        };

        var mountNameTextBox = new TextBox
        {
            [!TextBox.TextProperty] = Bind("MountName", BindingMode.TwoWay),
            Watermark = "Example: My Cloud Storage",
            Padding = new Thickness(12, 10),
            BorderThickness = new Thickness(0),
            Background = Solid(0x00FFFFFF),
            FontSize = 14,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            [AutomationProperties.AutomationIdProperty] = "MountNameInput",
            Styles = { CreateValidationTooltipStyle() },
        };

        var nameSection = new StackPanel
        {
            Spacing = 8,
            Children =
            {
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 4,
                    Children =
                    {
                        new TextBlock
                        {
                            [!Visual.IsVisibleProperty] = Bind("IsWindows"),
                            Text = "Display Name",
                            FontWeight = FontWeight.SemiBold,
                            FontSize = 14,
                        },
                        new TextBlock
                        {
                            [!Visual.IsVisibleProperty] = Bind("!IsWindows"),
                            Text = "Mount Name",
                            FontWeight = FontWeight.SemiBold,
                            FontSize = 14,
                        },
                        InfoBadge("A friendly name for your mount that you'll see in the application", 12, true),
                    },
                },
                FieldBorder(mountNameTextBox),
            },
        };

        KeyPrefixTextBox = new TextBox
        {
            Name = "KeyPrefixTextBox",
            [!TextBox.TextProperty] = Bind("KeyPrefix", BindingMode.TwoWay),
            Watermark = "e.g. projects/media/2024",
            Padding = new Thickness(12, 10),
            BorderThickness = new Thickness(0),
            Background = Solid(0x00FFFFFF),
            FontSize = 14,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            [AutomationProperties.AutomationIdProperty] = "KeyPrefixInput",
        };
        nameScope.Register("KeyPrefixTextBox", KeyPrefixTextBox);

        var lostFocusTrigger = new EventTriggerBehavior
        {
            EventName = "LostFocus",
            SourceObject = KeyPrefixTextBox,
        };
        lostFocusTrigger.Actions.Add(new InvokeCommandAction
        {
            [!InvokeCommandActionBase.CommandProperty] = Bind("ValidateKeyPrefixCommand"),
        });
        Interaction.GetBehaviors(KeyPrefixTextBox).Add(lostFocusTrigger);

        var keyPrefixSection = new StackPanel
        {
            Spacing = 8,
            [!Visual.IsVisibleProperty] = Bind("ShowKeyPrefix"),
            Children =
            {
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 4,
                    Children =
                    {
                        new TextBlock
                        {
                            Text = "Cloud path (optional)",
                            FontWeight = FontWeight.SemiBold,
                            FontSize = 14,
                        },
                        InfoBadge("Mount a specific folder within a bucket. Example: \"folder/project\" would mount just the \"project\" folder.", 12, true),
                    },
                },
                FieldBorder(KeyPrefixTextBox),
                new TextBlock
                {
                    [!Visual.IsVisibleProperty] = Bind("HasKeyPrefixError"),
                    [!TextBlock.TextProperty] = Bind("KeyPrefixError"),
                    Foreground = Solid(0xFFDC2626),
                    FontSize = 12,
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0, 4, 0, 0),
                },
            },
        };

        var driveLetterSection = new StackPanel
        {
            [!Visual.IsVisibleProperty] = Bind("IsWindows"),
            Spacing = 8,
            Children =
            {
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 8,
                    Children =
                    {
                        new Icon
                        {
                            Value = "fa-solid fa-hard-drive",
                            Foreground = Solid(0xFF0EA5E9),
                            FontSize = 16,
                            VerticalAlignment = VerticalAlignment.Center,
                        },
                        new TextBlock
                        {
                            Text = "Drive Letter",
                            FontWeight = FontWeight.SemiBold,
                            FontSize = 14,
                        },
                    },
                },
                new ComboBox
                {
                    [!ItemsControl.ItemsSourceProperty] = Bind("AvailableDriveLetters"),
                    [!SelectingItemsControl.SelectedItemProperty] = Bind("SelectedDriveLetter"),
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Padding = new Thickness(12, 10),
                    [AutomationProperties.AutomationIdProperty] = "DriveLetterComboBox",
                },
                new TextBlock
                {
                    Text = "Pick a drive letter for this mount, or let one be assigned automatically. Letters already used by other mounts are not shown.",
                    TextWrapping = TextWrapping.Wrap,
                    Foreground = ResourceBrush("TalnelinTextSecondary"),
                    FontSize = 12,
                },
            },
        };

        var mountPathGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Children =
            {
                new TextBox
                {
                    [Grid.ColumnProperty] = 0,
                    [!TextBox.TextProperty] = Bind("MountPath", BindingMode.OneWay),
                    Padding = new Thickness(12, 10),
                    BorderThickness = new Thickness(0),
                    Background = Solid(0x00FFFFFF),
                    FontSize = 14,
                    IsReadOnly = true,
                    [!InputElement.IsEnabledProperty] = Bind("!MountUnderVolumes"),
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                },
                new Button
                {
                    [Grid.ColumnProperty] = 1,
                    [!Visual.IsVisibleProperty] = Bind("!MountUnderVolumes"),
                    Background = Solid(0x00FFFFFF),
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(8),
                    [!Button.CommandProperty] = Bind("BrowseMountPathCommand"),
                    [ToolTip.TipProperty] = "Browse for folder",
                    [AutomationProperties.AutomationIdProperty] = "BrowseMountPathButton",
                    Content = new Icon
                    {
                        Value = "fa-solid fa-folder-open",
                        FontSize = 16,
                        Foreground = ResourceBrush("TalnelinTextSecondary"),
                    },
                },
            },
        };

        var mountPathSection = new StackPanel
        {
            Spacing = 8,
            [!Visual.IsVisibleProperty] = Bind("!IsWindows"),
            Children =
            {
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 4,
                    Children =
                    {
                        new TextBlock
                        {
                            Text = "Mount Path",
                            FontWeight = FontWeight.SemiBold,
                            FontSize = 14,
                        },
                        InfoBadge("The local filesystem path where your cloud storage will be accessible", 12, true),
                    },
                },
                new CheckBox
                {
                    [!ToggleButton.IsCheckedProperty] = Bind("MountUnderVolumes", BindingMode.TwoWay),
                    Content = "Mount under /Volumes",
                    FontSize = 13,
                    Cursor = new Cursor(StandardCursorType.Hand),
                    [AutomationProperties.AutomationIdProperty] = "MountUnderVolumesCheckBox",
                },
                new TextBlock
                {
                    [!Visual.IsVisibleProperty] = Bind("MountUnderVolumes"),
                    Text = "Your mount will appear in Finder as a volume named after the mount.",
                    TextWrapping = TextWrapping.Wrap,
                    FontSize = 12,
                    Foreground = ResourceBrush("TalnelinTextSecondary"),
                },
                FieldBorder(mountPathGrid),
            },
        };

        var mountPathInfo = new Border
        {
            [!Visual.IsVisibleProperty] = Bind("IsMountPathInfoVisible"),
            [!Border.BackgroundProperty] = Bind("MountPathInfoBackground"),
            [!Border.BorderBrushProperty] = Bind("MountPathInfoBorderBrush"),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(12, 10),
            Child = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                Children =
                {
                    new Icon
                    {
                        [Grid.ColumnProperty] = 0,
                        Value = "fa-solid fa-circle-info",
                        [!TemplatedControl.ForegroundProperty] = Bind("MountPathInfoIconBrush"),
                        FontSize = 16,
                        Margin = new Thickness(0, 0, 10, 0),
                        VerticalAlignment = VerticalAlignment.Top,
                    },
                    new StackPanel
                    {
                        [Grid.ColumnProperty] = 1,
                        [!Visual.IsVisibleProperty] = Bind("!IsMountPathInUse"),
                        Children =
                        {
                            MountPathInfoLine("Select a location for your mount", true),
                            MountPathInfoLine("Choose an empty folder to avoid conflicts", false),
                        },
                    },
                    new StackPanel
                    {
                        [Grid.ColumnProperty] = 1,
                        [!Visual.IsVisibleProperty] = Bind("IsMountPathInUse"),
                        Children =
                        {
                            MountPathInfoLine("Warning: This location is already in use", true),
                            MountPathInfoLine("• Mounting here will temporarily hide existing files in this folder", false),
                            MountPathInfoLine("• Your original files will return when you unmount", false),
                            MountPathInfoLine("• For best results, create a new empty folder for your mount", false),
                        },
                    },
                },
            },
        };

        var macPerformanceTip = new Border
        {
            [!Visual.IsVisibleProperty] = Bind("ShowMacPerformanceTip"),
            Background = Solid(0xFFEFF6FF),
            BorderBrush = Solid(0xFFDBEAFE),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(12, 10),
            Child = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                Children =
                {
                    new Icon
                    {
                        [Grid.ColumnProperty] = 0,
                        Value = "fa-solid fa-lightbulb",
                        Foreground = Solid(0xFF2563EB),
                        FontSize = 16,
                        Margin = new Thickness(0, 0, 10, 0),
                        VerticalAlignment = VerticalAlignment.Top,
                    },
                    new StackPanel
                    {
                        [Grid.ColumnProperty] = 1,
                        Children =
                        {
                            new TextBlock
                            {
                                Text = "MacOS Performance Tip",
                                TextWrapping = TextWrapping.Wrap,
                                Foreground = Solid(0xFF1E40AF),
                                LineHeight = 20,
                                FontSize = 13,
                                FontWeight = FontWeight.SemiBold,
                            },
                            new TextBlock
                            {
                                Text = "Folders with '.noindex' in their name won't be indexed by Spotlight, keeping your system faster.",
                                TextWrapping = TextWrapping.Wrap,
                                Foreground = Solid(0xFF1E40AF),
                                LineHeight = 20,
                                FontSize = 13,
                            },
                        },
                    },
                },
            },
        };

        var readOnlyCheckBox = OptionCheckBox("IsReadOnly", new Thickness(8, 4, 0, 0));
        readOnlyCheckBox[!AutomationProperties.AutomationIdProperty] = Bind("ReadOnlyCheckBoxAutomationId");

        var readOnlyCard = OptionCard(new StackPanel
        {
            Spacing = 4,
            Children =
            {
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 12,
                    Children =
                    {
                        readOnlyCheckBox,
                        OptionTexts(
                            "Mount as read-only",
                            "When enabled, you can only view and download files. No modifications, uploads, or deletions will be allowed.",
                            true,
                            "Only view and download files, no modifications allowed"),
                    },
                },
            },
        });

        var posixCheckBox = OptionCheckBox("EnablePosix", new Thickness(8, 4, 0, 0));
        posixCheckBox[AutomationProperties.AutomationIdProperty] = "EnablePosixCheckBox";

        var posixCard = OptionCard(new StackPanel
        {
            Spacing = 4,
            Children =
            {
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 12,
                    Children =
                    {
                        posixCheckBox,
                        OptionTexts(
                            "Enable POSIX metadata",
                            "Preserves essential file metadata for full compatibility with applications that require this information. Recommended for media workflows. Creates small metadata objects in hidden directories. Files modified outside Object Mount may lose this metadata.",
                            false,
                            "Enhanced file compatibility for applications requiring metadata. Recommended for M&E workflows."),
                    },
                },
            },
        });

        var changeNotificationsCheckBox = OptionCheckBox("EnableChangeNotifications", new Thickness(8, 4, 12, 0));
        changeNotificationsCheckBox[Grid.ColumnProperty] = 0;
        changeNotificationsCheckBox[AutomationProperties.AutomationIdProperty] = "EnableChangeNotificationsCheckBox";

        var changeNotificationsTexts = OptionTexts(
            "Enable real-time collaboration sync",
            "All updates are encrypted in transit. Recommended when multiple users are using the same bucket simultaneously.",
            false,
            "Instantly shares file changes across workstations.");
        changeNotificationsTexts[Grid.ColumnProperty] = 1;

        var changeNotificationsCard = OptionCard(new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            Children =
            {
                changeNotificationsCheckBox,
                changeNotificationsTexts,
            },
        });

        var form = new StackPanel
        {
            Spacing = 12,
            Children =
            {
                nameSection,
                keyPrefixSection,
                driveLetterSection,
                mountPathSection,
                mountPathInfo,
                macPerformanceTip,
                readOnlyCard,
                posixCard,
                changeNotificationsCard,
            },
        };

        var body = new ScrollViewer
        {
            [Grid.RowProperty] = 1,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Content = new StackPanel
            {
                Spacing = 16,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 0, 14, 0),
                Children = { form },
            },
        };

        SubmitButton = new Button
        {
            Name = "SubmitButton",
            [Grid.ColumnProperty] = 2,
            Classes = { "primary", "wizardPrimary" },
            [!Button.CommandProperty] = Bind("NextCommand"),
            [AutomationProperties.AutomationIdProperty] = "NextButton",
            Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8,
                Children =
                {
                    new TextBlock
                    {
                        Text = "Next",
                        VerticalAlignment = VerticalAlignment.Center,
                    },
                    new Icon
                    {
                        Value = "fa-solid fa-arrow-right",
                        VerticalAlignment = VerticalAlignment.Center,
                    },
                },
            },
        };
        nameScope.Register("SubmitButton", SubmitButton);

        var footer = new Grid
        {
            [Grid.RowProperty] = 2,
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            Margin = new Thickness(0, 16, 0, 0),
            Children =
            {
                new Button
                {
                    [Grid.ColumnProperty] = 0,
                    Classes = { "tertiary", "wizardAction", "compactBack" },
                    [!Button.CommandProperty] = Bind("BackCommand"),
                    [AutomationProperties.AutomationIdProperty] = "BackButton",
                    Content = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 8,
                        Children =
                        {
                            new Icon
                            {
                                Value = "fa-solid fa-arrow-left",
                                VerticalAlignment = VerticalAlignment.Center,
                            },
                            new TextBlock
                            {
                                Text = "Back",
                                VerticalAlignment = VerticalAlignment.Center,
                            },
                        },
                    },
                },
                new StackPanel
                {
                    [Grid.ColumnProperty] = 1,
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Spacing = 8,
                    Children =
                    {
                        StepDot(ResourceBrush("TalnelinPrimaryColor")),
                        StepDot(ResourceBrush("TalnelinPrimaryColor")),
                        StepDot(ResourceBrush("TalnelinPrimaryColor")),
                        StepDot(Solid(0xFFE5E7EB)),
                    },
                },
                SubmitButton,
            },
        };

        var layout = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,*,Auto"),
            Margin = new Thickness(24),
            Children = { header, body, footer },
        };

        var closeButton = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top,
            Background = Solid(0x00FFFFFF),
            BorderThickness = new Thickness(0),
            Padding = new Thickness(8),
            Margin = new Thickness(16),
            [!Button.CommandProperty] = Bind("CloseCommand"),
            [AutomationProperties.AutomationIdProperty] = "CloseButton",
            Content = new Icon
            {
                Value = "fa-solid fa-times",
                FontSize = 16,
                Foreground = ResourceBrush("TalnelinTextSecondary"),
            },
        };

        Content = new Grid
        {
            Children = { layout, closeButton },
        };

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    private static Binding Bind(string path, BindingMode mode = BindingMode.Default) => new(path, mode);

    private static IBrush Solid(uint argb) => new ImmutableSolidColorBrush(argb);

    private static IBrush? ResourceBrush(string key)
    {
        var value = Application.Current?.FindResource(key);
        return value switch
        {
            IBrush brush => brush,
            Color color => new ImmutableSolidColorBrush(color),
            _ => null,
        };
    }

    private static Style CreateValidationTooltipStyle()
    {
        return new Style(x => x.OfType<TextBox>().Descendant().OfType<DataValidationErrors>())
        {
            Setters =
            {
                new Setter(StyledElement.ThemeProperty, new DynamicResourceExtension("TooltipDataValidationErrors")),
            },
        };
    }

    private static Border InfoBadge(string tip, double iconSize, bool useViewbox)
    {
        var svg = new global::Avalonia.Svg.Skia.Svg(AssetBaseUri) { Path = InfoIconPath };
        Control child;
        if (useViewbox)
        {
            child = new Viewbox { Width = iconSize, Height = iconSize, Child = svg };
        }
        else
        {
            svg.Width = iconSize;
            svg.Height = iconSize;
            child = svg;
        }

        return new Border
        {
            Background = Solid(0xFFE0F2FE),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(2),
            VerticalAlignment = VerticalAlignment.Center,
            [ToolTip.TipProperty] = tip,
            Child = child,
        };
    }

    private static Border FieldBorder(Control child)
    {
        return new Border
        {
            BorderBrush = ResourceBrush("TalnelinBorderColor"),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            Background = Solid(0xFFFFFFFF),
            Child = child,
        };
    }

    private static Border OptionCard(Control child)
    {
        return new Border
        {
            BorderBrush = ResourceBrush("TalnelinBorderColor"),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(8),
            Background = Solid(0xFFFFFFFF),
            Child = child,
        };
    }

    private static CheckBox OptionCheckBox(string isCheckedPath, Thickness margin)
    {
        return new CheckBox
        {
            [!ToggleButton.IsCheckedProperty] = Bind(isCheckedPath, BindingMode.TwoWay),
            [!InputElement.IsEnabledProperty] = Bind("!IsBusy"),
            VerticalAlignment = VerticalAlignment.Top,
            Margin = margin,
            Cursor = new Cursor(StandardCursorType.Hand),
        };
    }

    private static StackPanel OptionTexts(string title, string tip, bool badgeInViewbox, string description)
    {
        return new StackPanel
        {
            Spacing = 4,
            Children =
            {
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 4,
                    Children =
                    {
                        new TextBlock
                        {
                            Text = title,
                            FontWeight = FontWeight.SemiBold,
                            FontSize = 13,
                        },
                        InfoBadge(tip, 14, badgeInViewbox),
                    },
                },
                new TextBlock
                {
                    Text = description,
                    FontSize = 12,
                    Foreground = ResourceBrush("TalnelinTextSecondary"),
                    TextWrapping = TextWrapping.Wrap,
                },
            },
        };
    }

    private static TextBlock MountPathInfoLine(string text, bool emphasized)
    {
        var line = new TextBlock
        {
            Text = text,
            TextWrapping = TextWrapping.Wrap,
            [!TextBlock.ForegroundProperty] = Bind("MountPathInfoTextBrush"),
            LineHeight = 20,
            FontSize = 13,
        };
        if (emphasized)
        {
            line.FontWeight = FontWeight.SemiBold;
        }

        return line;
    }

    private static Ellipse StepDot(IBrush? fill)
    {
        return new Ellipse
        {
            Width = 8,
            Height = 8,
            Fill = fill,
        };
    }
}

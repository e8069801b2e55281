/*
 * Builds, in code, the visual tree for one mount row: a bordered nine-column grid holding a
 * selection checkbox, a mount toggle with a busy ring, the name with an open link, an info chip,
 * access, POSIX, auto-mount and storage-type chips, and an actions menu. Each shown value comes
 * from a binding against the row's data context, so the controls are created once and follow
 * whatever item they are bound to; the item argument itself is not read. Commands are reached
 * through relative-source bindings to an ancestor's DataContext, with the row's data context as
 * parameter. Small static helpers build the chip columns, chips, labels, menu items and those
 * ancestor bindings.
 */
using System;
using System.Text.Encodings.Web;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Avalonia.Svg.Skia;
using AvaloniaProgressRing;
using obveLin.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace obveLin.Views;

public partial class MountsView : UserControl
{
    /// <summary>
    /// Base URI handed to every Svg control built here; their Path strings such as
    /// "/Assets/folder-open.svg" are given relative to it.
    /// </summary>
    private static readonly Uri SvgBaseUri = new("avares://miraVio-gui/Views/MountsView.axaml");

    /// <summary>
    /// Returns a StackPanel whose only child is the row border; the grid and the switch are
    /// registered in the given name scope so they can be found by name.
    /// </summary>
    private Control BuildMountRow(object? item, INameScope nameScope)
    {
        var root = new StackPanel();
        // Resolved once and reused by several labels and chips; the nullable cast lets a missing
        // resource leave their Foreground null.
        var secondaryText = (IBrush?)this.FindResource("TalnelinTextSecondary");

        var rowBorder = new Border
        {
            BorderThickness = new Thickness(0, 1, 0, 0),
            BorderBrush = (IBrush?)this.FindResource("TalnelinBorderColor")
        };
        rowBorder.Classes.Add("mountRow");
        // Both styles live on the border itself and match through the mountRow class added just
        // above, so the row has an opaque white background by default.
        var baseStyle = new Style(x => x.OfType<Border>().Class("mountRow"));
        baseStyle.Setters.Add(new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(0xFFFFFFFF)));
        rowBorder.Styles.Add(baseStyle);
        // Added after the base style so that, while the pointer is over the row, this setter takes
        // precedence and the gray resource replaces white.
        var hoverStyle = new Style(x => x.OfType<Border>().Class("mountRow").Class(":pointerover"));
        hoverStyle.Setters.Add(new Setter(Border.BackgroundProperty, this.FindResource("TalnelinBackgroundGray")));
        rowBorder.Styles.Add(hoverStyle);
        root.Children.Add(rowBorder);

        // Columns: 40 checkbox, 80 toggle, star-sized title, Auto info chip, three 110 chip
        // columns (access, POSIX, auto mount), 90 storage type, 90 actions.
        var grid = new Grid
        {
            Name = "MountRow",
            ColumnDefinitions = new ColumnDefinitions("40,80,*,Auto,110,110,110,90,90"),
            MinWidth = 720,
            MinHeight = 70
        };
        // Registered under the same name as its Name property so lookups through this scope
        // resolve the grid.
        nameScope.Register("MountRow", grid);
        rowBorder.Child = grid;

        // Selection
        var selectCheckBox = new CheckBox
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        Grid.SetColumn(selectCheckBox, 0);
        AutomationProperties.SetAutomationId(selectCheckBox, "MountSelectCheckBox");
        ToolTip.SetTip(selectCheckBox, "Select for bulk mount/unmount");
        selectCheckBox.Bind(InputElement.IsEnabledProperty, new Binding("CanSelect"));
        // TwoWay so that ticking the box writes IsSelected back to the item, which a plain binding
        // would not.
        selectCheckBox.Bind(CheckBox.IsCheckedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
        grid.Children.Add(selectCheckBox);

        // Enable switch with busy indicator
        var enableGrid = new Grid
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        Grid.SetColumn(enableGrid, 1);
        grid.Children.Add(enableGrid);

        var enableSwitch = new ToggleSwitch
        {
            Name = "EnableSwitch",
            OffContent = "",
            OnContent = "",
            Margin = new Thickness(5, 0, 0, 0)
        };
        nameScope.Register("EnableSwitch", enableSwitch);
        AutomationProperties.SetAutomationId(enableSwitch, "MountEnableToggle");
        enableSwitch.Bind(ToggleSwitch.IsCheckedProperty, new Binding("IsMounted"));
        enableSwitch.Bind(InputElement.IsEnabledProperty, new Binding("CanToggle"));
        enableSwitch.Bind(ToolTip.TipProperty, new Binding("ToggleToolTip"));
        // Keeps the ToggleToolTip text reachable when CanToggle turns the switch off.
        ToolTip.SetShowOnDisabled(enableSwitch, true);
        var switchStyle = new Style(x => x.OfType<ToggleSwitch>());
        switchStyle.Setters.Add(new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)));
        enableSwitch.Styles.Add(switchStyle);
        enableGrid.Children.Add(enableSwitch);

        // Shares the enable grid's single cell with the switch, so it draws over it; it is both
        // active and visible only while IsBusy is true.
        var busyRing = new ProgressRing { Width = 20, Height = 12 };
        busyRing.Bind(ProgressRing.IsActiveProperty, new Binding("IsBusy"));
        busyRing.Bind(Visual.IsVisibleProperty, new Binding("IsBusy"));
        enableGrid.Children.Add(busyRing);

        // Name and open link
        var titlePanel = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(4, 0, 4, 0),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            MinWidth = 250,
            Spacing = 4
        };
        Grid.SetColumn(titlePanel, 2);
        grid.Children.Add(titlePanel);

        var nameText = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            FontWeight = FontWeight.Bold,
            FontSize = 15
        };
        nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
        nameText.Bind(ToolTip.TipProperty, new Binding("MountPath"));
        titlePanel.Children.Add(nameText);

        var linkPanel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };
        titlePanel.Children.Add(linkPanel);

        // 0x00FFFFFF has zero alpha, so the button shows no fill and reads as a link.
        var openButton = new Button
        {
            Background = new ImmutableSolidColorBrush(0x00FFFFFF),
            BorderThickness = new Thickness(0),
            Padding = new Thickness(0),
            Cursor = new Cursor(StandardCursorType.Hand)
        };
        AutomationProperties.SetAutomationId(openButton, "OpenMountButton");
        openButton.Bind(ToolTip.TipProperty, new Binding("MountPath"));
        openButton.Bind(InputElement.IsEnabledProperty, new Binding("IsMounted"));
        // Resolves OpenMountCommand on the nearest ItemsControl's DataContext; the empty Binding
        // below passes the row's own data context as the parameter.
        openButton.Bind(Button.CommandProperty, AncestorCommand(typeof(ItemsControl), "OpenMountCommand"));
        openButton.Bind(Button.CommandParameterProperty, new Binding());
        // Targets the template's content presenter so a disabled button, when IsMounted is false,
        // keeps a transparent background.
        var disabledStyle = new Style(x => x.OfType<Button>().Class(":disabled").Template()
            .OfType<ContentPresenter>().Name("PART_ContentPresenter"));
        disabledStyle.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFF)));
        openButton.Styles.Add(disabledStyle);
        linkPanel.Children.Add(openButton);

        var openContent = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        openButton.Content = openContent;

        var folderIcon = new Viewbox
        {
            Width = 12,
            Height = 12,
            Child = new Svg(SvgBaseUri) { Path = "/Assets/folder-open.svg" }
        };
        // The folder icon and the Open Mount text show when IsMounted is true; the dot and
        // StatusText use the negated path "!IsMounted", so exactly one pair is visible.
        folderIcon.Bind(Visual.IsVisibleProperty, new Binding("IsMounted"));
        openContent.Children.Add(folderIcon);

        var statusDot = new TextBlock
        {
            Text = "●",
            Foreground = secondaryText,
            FontSize = 8,
            VerticalAlignment = VerticalAlignment.Center,
            Opacity = 0.7
        };
        statusDot.Bind(Visual.IsVisibleProperty, new Binding("!IsMounted"));
        openContent.Children.Add(statusDot);

        var openText = new TextBlock
        {
            Text = "Open Mount",
            Foreground = new ImmutableSolidColorBrush(0xFF3B82F6),
            FontSize = 12,
            TextDecorations = TextDecorations.Underline
        };
        openText.Bind(Visual.IsVisibleProperty, new Binding("IsMounted"));
        openContent.Children.Add(openText);

        var statusText = new TextBlock
        {
            Foreground = secondaryText,
            FontSize = 12,
            Opacity = 0.8
        };
        statusText.Bind(Visual.IsVisibleProperty, new Binding("!IsMounted"));
        statusText.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        openContent.Children.Add(statusText);

        // Info chip
        var infoPanel = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left,
            Margin = new Thickness(4, 0, 0, 0)
        };
        Grid.SetColumn(infoPanel, 3);
        grid.Children.Add(infoPanel);

        var infoChip = new Border();
        infoChip.Classes.Add("chip-info");
        // Hidden whenever HasInfo is false; its look comes from styles matching the chip-info
        // class.
        infoChip.Bind(Visual.IsVisibleProperty, new Binding("HasInfo"));
        infoChip.Bind(ToolTip.TipProperty, new Binding("InfoToolTip"));
        var infoText = new TextBlock();
        infoText.Bind(TextBlock.TextProperty, new Binding("InfoText"));
        infoChip.Child = infoText;
        infoPanel.Children.Add(infoChip);

        // Access mode
        var accessPanel = CreateChipColumn(4);
        grid.Children.Add(accessPanel);
        // Each two-state column adds a pair of chips with opposite visibility paths; for example,
        // IsReadOnly false shows only the green Read/Write chip.
        accessPanel.Children.Add(CreateChip(0xFFDCFCE7, "!IsReadOnly",
            CreateChipText("Read/Write", new ImmutableSolidColorBrush(0xFF059669))));
        accessPanel.Children.Add(CreateChip(0xFFF3F4F6, "IsReadOnly",
            CreateChipText("Read-Only", secondaryText)));

        // POSIX
        var posixPanel = CreateChipColumn(5);
        grid.Children.Add(posixPanel);
        posixPanel.Children.Add(CreateChip(0xFFF0F4FF, "IsPosixEnabled",
            CreateChipText("POSIX On", new ImmutableSolidColorBrush(0xFF7B61FF))));
        posixPanel.Children.Add(CreateChip(0xFFF3F4F6, "!IsPosixEnabled",
            CreateChipText("POSIX Off", secondaryText)));

        // Auto mount
        var autoMountPanel = CreateChipColumn(6);
        grid.Children.Add(autoMountPanel);
        // Same paired pattern: AutoMount true shows the green On chip, false shows the gray Off
        // chip.
        autoMountPanel.Children.Add(CreateChip(0xFFF0FDF4, "AutoMount",
            CreateChipText("On", new ImmutableSolidColorBrush(0xFF16A34A))));
        autoMountPanel.Children.Add(CreateChip(0xFFF3F4F6, "!AutoMount",
            CreateChipText("Off", secondaryText)));

        // Storage type
        var typePanel = CreateChipColumn(7);
        grid.Children.Add(typePanel);
        // Built with null text so the Text binding below supplies the label instead of a fixed
        // string.
        var typeText = CreateChipText(null, secondaryText);
        typeText.Bind(TextBlock.TextProperty, new Binding("StorageType"));
        // A null visibility path skips the IsVisible binding, so this chip is always shown.
        typePanel.Children.Add(CreateChip(0xFFF3F4F6, null, typeText));

        // Actions
        var actionsPanel = CreateChipColumn(8);
        // Unlike the other chip columns, the actions column lays its children out horizontally.
        actionsPanel.Orientation = Orientation.Horizontal;
        actionsPanel.Spacing = 6;
        grid.Children.Add(actionsPanel);

        var moreButton = new Button
        {
            Width = 36,
            Height = 36,
            FontSize = 10,
            CornerRadius = new CornerRadius(4)
        };
        moreButton.Classes.Add("actionButton");
        moreButton.Classes.Add("actionButtonIcon");
        AutomationProperties.SetAutomationId(moreButton, "MountMoreActionsButton");
        ToolTip.SetTip(moreButton, "More actions");

        // Only the force-unmount and remove items are flagged dangerous; edit is not.
        var menu = new MenuFlyout();
        menu.Items.Add(CreateMenuItem("Edit Mount", "EditMountMenuItem", "EditMountCommand", false));
        menu.Items.Add(new Separator());
        menu.Items.Add(CreateMenuItem("Force Unmount", "ForceUnmountMenuItem", "ForceUnmountCommand", true));
        menu.Items.Add(CreateMenuItem("Remove Mount", "RemoveMountMenuItem", "RemoveMountCommand", true));
        moreButton.Flyout = menu;

        moreButton.Content = new Viewbox
        {
            Width = 16,
            Height = 16,
            Child = new Svg(SvgBaseUri) { Path = "/Assets/more-horizontal.svg" }
        };
        actionsPanel.Children.Add(moreButton);

        return root;
    }

    /// <summary>
    /// Vertically and horizontally centered StackPanel already assigned to the given grid column;
    /// the caller still has to add it to the grid.
    /// </summary>
    private static StackPanel CreateChipColumn(int column)
    {
        var panel = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        Grid.SetColumn(panel, column);
        return panel;
    }

    /// <summary>
    /// Background is an ARGB value; height 24 with corner radius 12 gives a pill shape. A null
    /// visibilityPath leaves IsVisible unbound, so the chip stays visible.
    /// </summary>
    private static Border CreateChip(uint background, string? visibilityPath, TextBlock label)
    {
        var chip = new Border
        {
            CornerRadius = new CornerRadius(12),
            Height = 24,
            Padding = new Thickness(10, 0, 10, 0),
            Background = new ImmutableSolidColorBrush(background),
            Child = label
        };
        if (visibilityPath != null)
        {
            chip.Bind(Visual.IsVisibleProperty, new Binding(visibilityPath));
        }
        return chip;
    }

    /// <summary>
    /// When text is null, Text is left unset so a binding can provide it later.
    /// </summary>
    private static TextBlock CreateChipText(string? text, IBrush? foreground)
    {
        var label = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = 12,
            Foreground = foreground
        };
        if (text != null)
        {
            label.Text = text;
        }
        return label;
    }

    /// <summary>
    /// Unlike the open button, commands here are looked up on the nearest UserControl ancestor's
    /// DataContext; the parameter is again the row's data context. The dangerous flag only adds a
    /// style class.
    /// </summary>
    private static MenuItem CreateMenuItem(string header, string automationId, string command, bool dangerous)
    {
        var menuItem = new MenuItem { Header = header };
        if (dangerous)
        {
            menuItem.Classes.Add("dangerous");
        }
        AutomationProperties.SetAutomationId(menuItem, automationId);
        menuItem.Bind(MenuItem.CommandProperty, AncestorCommand(typeof(UserControl), command));
        menuItem.Bind(MenuItem.CommandParameterProperty, new Binding());
        return menuItem;
    }

    /// <summary>
    /// Builds the path "DataContext." plus the command name, resolved against the nearest ancestor
    /// of the given type; AncestorCommand(typeof(UserControl), "EditMountCommand") binds to
    /// DataContext.EditMountCommand on that control.
    /// </summary>
    private static Binding AncestorCommand(Type ancestorType, string command) =>
        new($"DataContext.{command}")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = ancestorType }
        };
}

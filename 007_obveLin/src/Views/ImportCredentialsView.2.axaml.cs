/*
 * Builds, in code, the controls used by the credentials import view: a header template whose
 * border and text take their look from the templated parent, text blocks showing an item's Name or
 * Status with HelpMessage as tooltip, and text boxes editing Value or ValueToSet. Each factory
 * call returns a new control whose data bindings resolve against that control's DataContext. Both
 * text boxes share the border brush lookup and the style that shows validation errors as tooltips.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

namespace obveLin.Views;

public partial class ImportCredentialsView : UserControl
{
    // Header template: a border around the header text, both styled from the templated parent
    private static Control CreateHeaderBorder()
    {
        // AccessText derives from TextBlock, so the TextBlock properties bound here apply to it.
        // Each TemplateBinding reads the matching property of the control whose template hosts
        // this header.
        var headerText = new AccessText
        {
            [!TextBlock.TextProperty] = new TemplateBinding(HeaderedContentControl.HeaderProperty),
            [!TextBlock.ForegroundProperty] = new TemplateBinding(TemplatedControl.ForegroundProperty),
            [!TextBlock.FontSizeProperty] = new TemplateBinding(TemplatedControl.FontSizeProperty),
            [!TextBlock.FontWeightProperty] = new TemplateBinding(TemplatedControl.FontWeightProperty),
        };
        // Template priority lets a local value on the header text still override this centring.
        headerText.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
        headerText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

        // Background, border and padding come from the templated parent, so styling that control
        // restyles the header.
        return new Border
        {
            [!Border.BackgroundProperty] = new TemplateBinding(TemplatedControl.BackgroundProperty),
            [!Border.BorderBrushProperty] = new TemplateBinding(TemplatedControl.BorderBrushProperty),
            [!Border.BorderThicknessProperty] = new TemplateBinding(TemplatedControl.BorderThicknessProperty),
            [!Decorator.PaddingProperty] = new TemplateBinding(TemplatedControl.PaddingProperty),
            Child = headerText,
        };
    }

    // Cell showing the credential name
    private static TextBlock CreateNameTextBlock()
    {
        return new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("Name"),
            FontSize = 14,
            Padding = new Thickness(4, 2, 4, 2),
        };
    }

    // Cell showing the credential status, with its help message as tooltip
    private static TextBlock CreateStatusTextBlock()
    {
        // The tooltip is bound to HelpMessage, so each row shows its own help text over its
        // status.
        var textBlock = new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("Status"),
            FontSize = 14,
            Padding = new Thickness(4, 2, 4, 2),
            [!ToolTip.TipProperty] = new Binding("HelpMessage"),
        };
        // With AnchorAndGravity, the tooltip is positioned against the text block rather than the
        // pointer.
        ToolTip.SetPlacement(textBlock, PlacementMode.AnchorAndGravity);
        return textBlock;
    }

    // Wrapping status text with its help message as tooltip
    private static TextBlock CreateStatusDetailTextBlock()
    {
        // Wrapping lets long status text take several lines instead of widening the layout.
        return new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left,
            Margin = new Thickness(4, 0, 0, 0),
            [!ToolTip.TipProperty] = new Binding("HelpMessage"),
            [!TextBlock.TextProperty] = new Binding("Status"),
            TextWrapping = TextWrapping.Wrap,
        };
    }

    // Method to create a TextBox for editing a property
    private static TextBox CreateEditPropertyTextBox()
    {
        // IsReadOnly comes from the bound item, so a single factory serves both editable and fixed
        // values.
        var textBox = new TextBox
        {
            VerticalAlignment = VerticalAlignment.Center, // Vertically align the TextBox
            HorizontalAlignment = HorizontalAlignment.Left,
            BorderBrush = FindBorderBrush(),
            [!TextBox.IsReadOnlyProperty] = new Binding("IsReadOnly"),
            MinWidth = 100,

            [!ToolTip.TipProperty] = new Binding("HelpMessage"),
            [!TextBox.TextProperty] = new Binding("Value"),
        };

        // Show validation errors through the tooltip-based theme
        textBox.Styles.Add(CreateValidationErrorsStyle());
        return textBox;
    }

    // TextBox for the value to set, enabled only while the option has no value
    private static TextBox CreateValueToSetTextBox()
    {
        // The "!HasValue" binding negates HasValue, so the box is disabled as soon as the option
        // has a value.
        var textBox = new TextBox
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left,
            BorderBrush = FindBorderBrush(),
            [!InputElement.IsEnabledProperty] = new Binding("!HasValue"),
            MinWidth = 100,
            [!TextBox.TextProperty] = new Binding("ValueToSet"),
        };
        ToolTip.SetTip(textBox, "Leave empty for boolean options, or enter a value to set it to a specific value.");

        // Each text box gets its own Style instance from a fresh call.
        textBox.Styles.Add(CreateValidationErrorsStyle());
        return textBox;
    }

    private static Style CreateValidationErrorsStyle()
    {
        // The selector matches DataValidationErrors anywhere inside the TextBox template. The
        // dynamic resource means a theme change swaps the error presenter without rebuilding the
        // box.
        return new Style(x => x.OfType<TextBox>().Descendant().OfType<DataValidationErrors>())
        {
            Setters =
            {
                new Setter(StyledElement.ThemeProperty, new DynamicResourceExtension("TooltipDataValidationErrors")),
            },
        };
    }

    private static IBrush? FindBorderBrush()
    {
        // If Application.Current is null, the conditional call yields null, which is not true, so
        // the method returns null just as it does for a missing resource.
        if (Application.Current?.TryFindResource("TalnelinBorderColor", out var resource) != true)
        {
            return null;
        }

        // A brush resource is used as is, while a Color is wrapped in a new SolidColorBrush on
        // every call. Any other resource type yields null.
        return resource switch
        {
            IBrush brush => brush,
            Color color => new SolidColorBrush(color),
            _ => null,
        };
    }
}

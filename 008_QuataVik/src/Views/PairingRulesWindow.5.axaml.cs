/*
 * Builds the rule editor panel in code as a vertical stack of captioned rows, hints and
 * sub-editors, each bound by path to an Editor object on the inherited data context. Most controls
 * watch Editor.IsExclusion, so an exclusion rule hides priority, selector and target kind and
 * instead shows a warning title and hint. When conditions render one control per item through
 * BuildWhenConditionItem, while the add button binds to the enclosing window's own data context.
 * Validation text, its visibility and its theme-driven colour close the panel.
 */
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using QuataVik.ViewModels;

namespace QuataVik.Views;

public partial class PairingRulesWindow : Window
{
    private Control BuildRuleEditorPanel()
    {
        // Immutable brushes can be shared by every caption and hint built below without copying.
        var muted = new ImmutableSolidColorBrush(0xFF98A2AE);
        var warning = new ImmutableSolidColorBrush(0xFFE0A94A);

        // Local helper: a two-column grid with a fixed 150-pixel caption column and a star column;
        // callers place their input in column 1 and add it to the returned row themselves.
        Grid CreateRow(string label)
        {
            var row = new Grid { ColumnDefinitions = new ColumnDefinitions("150,*") };
            var caption = new TextBlock
            {
                Text = label,
                Foreground = muted,
                FontSize = 12,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(caption, 0);
            row.Children.Add(caption);
            return row;
        }

        var panel = new StackPanel { Spacing = 8 };

        // Rule id
        var idRow = CreateRow("Rule id");
        var idBox = new TextBox { Watermark = "dicom-patient-id" };
        Grid.SetColumn(idBox, 1);
        // TwoWay writes the typed id back to Editor.RuleId instead of only displaying it.
        idBox.Bind(TextBox.TextProperty, new Binding("Editor.RuleId") { Mode = BindingMode.TwoWay });
        idRow.Children.Add(idBox);
        panel.Children.Add(idRow);

        // Exclusion notice
        var exclusionTitle = new TextBlock
        {
            Foreground = warning,
            FontSize = 12,
            FontWeight = FontWeight.Bold
        };
        // Title text and visibility both come from the editor, so the notice appears only while
        // the rule is an exclusion.
        exclusionTitle.Bind(TextBlock.TextProperty, new Binding("Editor.ExclusionTitle"));
        exclusionTitle.Bind(IsVisibleProperty, new Binding("Editor.IsExclusion"));
        panel.Children.Add(exclusionTitle);

        var exclusionHint = new TextBlock
        {
            Text = "Anything this file's evidence matches is left out of the sync: no upload, no pairing attempt, no history.",
            Foreground = muted,
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap
        };
        exclusionHint.Bind(IsVisibleProperty, new Binding("Editor.IsExclusion"));
        panel.Children.Add(exclusionHint);

        // Priority
        var priorityRow = CreateRow("Priority");
        // The leading "!" negates the bound boolean, so this row shows only for rules that are not
        // exclusions; the same pattern hides the hint, selector and target kind.
        priorityRow.Bind(IsVisibleProperty, new Binding("!Editor.IsExclusion"));
        var priorityBox = new TextBox { Watermark = "10" };
        Grid.SetColumn(priorityBox, 1);
        // Priority is edited as text, so input that is not yet a valid number can still be held by
        // the editor.
        priorityBox.Bind(TextBox.TextProperty, new Binding("Editor.PriorityText") { Mode = BindingMode.TwoWay });
        priorityRow.Children.Add(priorityBox);
        panel.Children.Add(priorityRow);

        var priorityHint = new TextBlock
        {
            Text = "Positive whole number; lower runs first. Rules that share a priority form one tier.",
            Foreground = muted,
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap
        };
        priorityHint.Bind(IsVisibleProperty, new Binding("!Editor.IsExclusion"));
        panel.Children.Add(priorityHint);

        // Selector
        var selectorHeader = new TextBlock
        {
            Text = "Selector (what to read from the file)",
            FontWeight = FontWeight.Bold,
            FontSize = 12
        };
        selectorHeader.Bind(IsVisibleProperty, new Binding("!Editor.IsExclusion"));
        panel.Children.Add(selectorHeader);

        var selectorEditor = new ContentControl();
        selectorEditor.Bind(ContentControl.ContentProperty, new Binding("Editor.Selector"));
        // If no resource with this key is an IDataTemplate, the as-cast yields null and the
        // selector is shown without this template.
        selectorEditor.ContentTemplate = this.FindResource("SelectorEditorTemplate") as IDataTemplate;
        selectorEditor.Bind(IsVisibleProperty, new Binding("!Editor.IsExclusion"));
        panel.Children.Add(selectorEditor);

        // When conditions
        panel.Children.Add(new TextBlock
        {
            Text = "When conditions (all must hold; at most 4)",
            FontWeight = FontWeight.Bold,
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap
        });

        var noWhenHint = new TextBlock
        {
            Text = "No when gate: the rule is considered for every file.",
            Foreground = muted,
            FontSize = 12
        };
        // This path has no Editor. prefix, so it reads from the data context itself, as
        // ValidationError does below.
        noWhenHint.Bind(IsVisibleProperty, new Binding("HasNoWhenConditions"));
        panel.Children.Add(noWhenHint);

        // The template ignores its item and name-scope arguments; each condition gets a fresh
        // control whose DataContext is that PairingConditionDraft.
        var conditions = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<PairingConditionDraft>((_, _) => BuildWhenConditionItem())
        };
        conditions.Bind(ItemsControl.ItemsSourceProperty, new Binding("Editor.WhenConditions"));
        panel.Children.Add(conditions);

        var addCondition = new Button
        {
            Content = "Add when condition",
            HorizontalAlignment = HorizontalAlignment.Left
        };
        // FindAncestor walks up to the Window and binds through its DataContext, so the command
        // resolves there even if this panel's context is narrower.
        addCondition.Bind(Button.CommandProperty, new Binding("DataContext.AddWhenConditionCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(Window) }
        });
        // The enabled state comes from the same window-level context, so the button greys out
        // whenever CanAddWhenCondition is false.
        addCondition.Bind(IsEnabledProperty, new Binding("DataContext.CanAddWhenCondition")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(Window) }
        });
        panel.Children.Add(addCondition);

        // Target
        var targetHeader = new TextBlock
        {
            Text = "Target (where the value is looked up)",
            FontWeight = FontWeight.Bold,
            FontSize = 12
        };
        targetHeader.Bind(IsVisibleProperty, new Binding("!Editor.IsExclusion"));
        panel.Children.Add(targetHeader);

        var targetKindRow = CreateRow("Target kind");
        targetKindRow.Bind(IsVisibleProperty, new Binding("!Editor.IsExclusion"));
        var targetKindBox = new ComboBox();
        Grid.SetColumn(targetKindBox, 1);
        targetKindBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("Editor.TargetKinds"));
        // TargetKinds supplies the choices; TwoWay pushes the selection back to Editor.TargetKind.
        targetKindBox.Bind(ComboBox.SelectedItemProperty, new Binding("Editor.TargetKind") { Mode = BindingMode.TwoWay });
        targetKindRow.Children.Add(targetKindBox);
        panel.Children.Add(targetKindRow);

        var typeCodeRow = CreateRow("Type code");
        // Visibility follows IsTypeCodeTarget alone, not IsExclusion.
        typeCodeRow.Bind(IsVisibleProperty, new Binding("Editor.IsTypeCodeTarget"));
        var typeCodeBox = new TextBox { Watermark = "must match one active client identifier type" };
        Grid.SetColumn(typeCodeBox, 1);
        typeCodeBox.Bind(TextBox.TextProperty, new Binding("Editor.TargetTypeCode") { Mode = BindingMode.TwoWay });
        typeCodeRow.Children.Add(typeCodeBox);
        panel.Children.Add(typeCodeRow);

        // Validation error
        var errorText = new TextBlock
        {
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap
        };
        errorText.Bind(TextBlock.TextProperty, new Binding("ValidationError"));
        // A resource observable rather than a one-time lookup, so the error colour follows later
        // changes to ErrorTextBrush.
        errorText.Bind(TextBlock.ForegroundProperty, errorText.GetResourceObservable("ErrorTextBrush"));
        errorText.Bind(IsVisibleProperty, new Binding("HasValidationError"));
        panel.Children.Add(errorText);

        return panel;
    }
}

/*
 * Builds the visual for one list entry in code: a two-row grid whose text blocks bind to the Name,
 * Pattern and Description properties of the entry's data context. Name and pattern share the top
 * row and the description sits below. Each text is also bound as its own tooltip, so trimmed text
 * can still be read in full.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace QuataVik.Views
{
    public partial class PairingRulesWindow : Window
    {
        /// <summary>
        /// One static immutable brush is shared by the pattern and description texts of every item.
        /// </summary>
        private static readonly IBrush RuleDetailBrush = new ImmutableSolidColorBrush(0xFFA8B0BCu);

        private static Control BuildRuleItem()
        {
            // Column 1 is sized first to fit the pattern, and the star column gets what is left,
            // so a long name is trimmed instead of pushing the pattern out.
            Grid root = new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,Auto"),
                ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                Margin = new Thickness(0, 2, 0, 2)
            };

            TextBlock nameText = new TextBlock
            {
                FontWeight = FontWeight.SemiBold,
                FontSize = 12,
                TextWrapping = TextWrapping.NoWrap,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            Grid.SetRow(nameText, 0);
            Grid.SetColumn(nameText, 0);
            // These bindings have a path but no source, so they resolve against whatever data
            // context the item is given.
            nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
            nameText.Bind(ToolTip.TipProperty, new Binding("Name"));
            root.Children.Add(nameText);

            TextBlock patternText = new TextBlock
            {
                FontSize = 11,
                Foreground = RuleDetailBrush,
                FontFamily = new FontFamily("Menlo, Consolas, monospace"),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(6, 0, 0, 0)
            };
            Grid.SetRow(patternText, 0);
            Grid.SetColumn(patternText, 1);
            patternText.Bind(TextBlock.TextProperty, new Binding("Pattern"));
            patternText.Bind(ToolTip.TipProperty, new Binding("Pattern"));
            root.Children.Add(patternText);

            TextBlock descriptionText = new TextBlock
            {
                FontSize = 11,
                Foreground = RuleDetailBrush,
                TextWrapping = TextWrapping.NoWrap,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            Grid.SetRow(descriptionText, 1);
            Grid.SetColumn(descriptionText, 0);
            // Spanning both columns gives the description the full width, not just the star
            // column.
            Grid.SetColumnSpan(descriptionText, 2);
            descriptionText.Bind(TextBlock.TextProperty, new Binding("Description"));
            descriptionText.Bind(ToolTip.TipProperty, new Binding("Description"));
            root.Children.Add(descriptionText);

            return root;
        }
    }
}

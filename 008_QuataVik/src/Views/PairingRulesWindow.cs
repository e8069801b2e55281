/*
 * Builds, in code, the visual tree for one row of the pairing-rules list and for each evidence
 * item inside that row. Build_15 creates a bottom-bordered row that splits its width into four
 * proportional columns: label, source location, evidence list and value with a gate marker. The
 * evidence list uses Build_16 as its item template, so Build_16 runs once for each
 * PairingEvidenceItem. Bindings without an explicit source read from the row or item data context.
 * A few bindings instead walk up the tree to the enclosing Window or PairingRulesWindow and read
 * from that object.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using QuataVik.ViewModels;

namespace QuataVik.Views;

public partial class PairingRulesWindow : Window
{
    private partial class XamlClosure_5
    {
        /// <summary>
        /// Returns the row root as object. Most bindings below have no source, so they resolve
        /// against whatever data context the returned control receives. serviceProvider is only
        /// passed on to Build_16.
        /// </summary>
        public static object Build_15(IServiceProvider serviceProvider)
        {
            var border = new Border
            {
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = new ImmutableSolidColorBrush(0x26787878u),
                Padding = new Thickness(0, 6, 0, 6),
                ClipToBounds = true
            };
            // A Binding with no path binds the tooltip to the whole data context, so hovering
            // shows the row item itself.
            border.Bind(ToolTip.TipProperty, new Binding());

            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("0.9*,1.3*,1.9*,1.5*")
            };
            border.Child = grid;

            // The label takes the remaining star width and trims with an ellipsis, while the
            // compact value keeps its Auto width and is never squeezed.
            var labelPanel = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                Margin = new Thickness(0, 0, 8, 0),
                ClipToBounds = true
            };
            Grid.SetColumn(labelPanel, 0);
            grid.Children.Add(labelPanel);

            var label = new TextBlock
            {
                FontSize = 12,
                TextWrapping = TextWrapping.NoWrap,
                TextTrimming = TextTrimming.CharacterEllipsis,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(label, 0);
            label.Bind(TextBlock.TextProperty, new Binding("DisplayLabel"));
            labelPanel.Children.Add(label);

            var compactValue = new TextBlock
            {
                FontSize = 11,
                FontWeight = FontWeight.Bold,
                Foreground = new ImmutableSolidColorBrush(0xFFFFD700u),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(6, 0, 0, 0)
            };
            Grid.SetColumn(compactValue, 1);
            compactValue.Bind(TextBlock.TextProperty, new Binding("DisplayValue"));
            // The path is evaluated on the ancestor Window object itself, not on the row item.
            // That window must expose ViewportState, and this value only appears when IsCompact is
            // true.
            compactValue.Bind(Visual.IsVisibleProperty, new Binding("ViewportState.IsCompact")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(Window) }
            });
            labelPanel.Children.Add(compactValue);

            var sourceLocation = new TextBlock
            {
                FontSize = 12,
                Foreground = new ImmutableSolidColorBrush(0xFFC8C8D2u),
                TextWrapping = TextWrapping.NoWrap,
                TextTrimming = TextTrimming.CharacterEllipsis,
                Margin = new Thickness(6, 0, 6, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(sourceLocation, 1);
            sourceLocation.Bind(TextBlock.TextProperty, new Binding("SourceLocationLabel"));
            grid.Children.Add(sourceLocation);

            var segments = new ItemsControl
            {
                Margin = new Thickness(0, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center,
                ClipToBounds = true,
                ItemTemplate = new FuncDataTemplate<PairingEvidenceItem>((_, _) => (Control)Build_16(serviceProvider))
            };
            Grid.SetColumn(segments, 2);
            // ValueSegments feeds this list here and also the value column below, so one
            // collection is rendered twice in different forms.
            segments.Bind(ItemsControl.ItemsSourceProperty, new Binding("ValueSegments"));
            grid.Children.Add(segments);

            var valuePanel = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                ClipToBounds = true
            };
            Grid.SetColumn(valuePanel, 3);
            grid.Children.Add(valuePanel);

            var value = new SegmentTextBlock
            {
                FontSize = 12,
                FontFamily = new FontFamily("Menlo, Consolas, monospace"),
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(value, 0);
            value.Bind(SegmentTextBlock.SegmentsProperty, new Binding("ValueSegments"));
            valuePanel.Children.Add(value);

            var gate = new TextBlock
            {
                Text = "gate",
                FontSize = 11,
                Foreground = new ImmutableSolidColorBrush(0xFFFFA500u),
                FontWeight = FontWeight.Bold,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(6, 0, 0, 0)
            };
            Grid.SetColumn(gate, 1);
            // The fixed gate label is visible only while the row item's IsGateMarked is true.
            gate.Bind(Visual.IsVisibleProperty, new Binding("IsGateMarked"));
            valuePanel.Children.Add(gate);

            return border;
        }

        public static object Build_16(IServiceProvider serviceProvider)
        {
            var panel = new StackPanel
            {
                Spacing = 0,
                Margin = new Thickness(0, 2, 0, 2)
            };
            // Both the tooltip and the summary text are read from the PairingRulesWindow ancestor,
            // not from the item. Every evidence item therefore shows the same help and summary
            // text.
            panel.Bind(ToolTip.TipProperty, new Binding("_helpText")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(PairingRulesWindow) }
            });

            var summary = new TextBlock
            {
                FontSize = 11,
                Foreground = new ImmutableSolidColorBrush(0xFFA8B0BCu),
                FontFamily = new FontFamily("Menlo, Consolas, monospace"),
                TextWrapping = TextWrapping.Wrap
            };
            summary.Bind(TextBlock.TextProperty, new Binding("_summaryText")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(PairingRulesWindow) }
            });
            panel.Children.Add(summary);

            var segments = new SegmentTextBlock
            {
                FontSize = 12,
                FontFamily = new FontFamily("Menlo, Consolas, monospace"),
                TextWrapping = TextWrapping.Wrap
            };
            // Segments comes from the evidence item, which the ItemsControl sets as this panel's
            // data context.
            segments.Bind(SegmentTextBlock.SegmentsProperty, new Binding("Segments"));
            panel.Children.Add(segments);

            return panel;
        }
    }
}

/*
 * Builds one list row: a bordered two-column grid whose left cell shows the bound PrimaryId as
 * text and whose right cell hands SecondaryId to a SegmentTextBlock, with ReceivedState as the row
 * tooltip. Every binding resolves against the DataContext the returned control later receives, so
 * the row holds no data of its own.
 */
namespace QuataVik.Views;

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using QuataVik.ViewModels;

public partial class PairingRulesWindow : Window
{
    private partial class XamlClosure_5
    {
        public static object Build_17(IServiceProvider _)
        {
            // Only the bottom edge is drawn, so stacked rows show one thin divider between each
            // pair.
            var border = new Border
            {
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = new ImmutableSolidColorBrush(0x26787878),
                Padding = new Thickness(0, 4, 0, 4)
            };
            border.Bind(ToolTip.TipProperty, new Binding("ReceivedState"));

            var grid = new Grid();
            var columnDefinitions = new ColumnDefinitions();
            // Star widths split the free space 1.3 to 1, so in a 230-pixel row the left column
            // gets 130 pixels and the right gets 100.
            columnDefinitions.Add(new ColumnDefinition(new GridLength(1.3, GridUnitType.Star)));
            columnDefinitions.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
            grid.ColumnDefinitions = columnDefinitions;
            border.Child = grid;

            var textBlock = new TextBlock
            {
                FontSize = 12,
                Foreground = new ImmutableSolidColorBrush(0xFFA8A8B4),
                FontFamily = new FontFamily("Menlo, Consolas, monospace"),
                TextWrapping = TextWrapping.NoWrap,
                TextTrimming = TextTrimming.CharacterEllipsis,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(textBlock, 0);
            textBlock.Bind(TextBlock.TextProperty, new Binding("PrimaryId"));
            grid.Children.Add(textBlock);

            // This uses the same monospace font and ellipsis trimming as the left cell, with a
            // 6-pixel left margin so the two columns never touch.
            var segmentTextBlock = new SegmentTextBlock
            {
                FontSize = 12,
                FontFamily = new FontFamily("Menlo, Consolas, monospace"),
                TextWrapping = TextWrapping.NoWrap,
                TextTrimming = TextTrimming.CharacterEllipsis,
                Margin = new Thickness(6, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(segmentTextBlock, 1);
            segmentTextBlock.Bind(SegmentTextBlock.SegmentsProperty, new Binding("SecondaryId"));
            grid.Children.Add(segmentTextBlock);

            return border;
        }
    }
}

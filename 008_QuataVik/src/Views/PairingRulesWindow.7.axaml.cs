/*
 * Static builder methods that assemble small Avalonia control trees in code, each returning a
 * freshly built root with fixed sizes and brushes, plus bindings resolved against whatever
 * DataContext the control receives. They share no fields or state, so each call yields independent
 * controls and they can be called in any order. Binding paths are plain strings, so renaming a
 * view-model property is not caught at compile time; the binding just stays empty.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace QuataVik.Views;

public partial class PairingRulesWindow : Window
{
    private partial class XamlClosure_5
    {
        /// <summary>
        /// Returns a new WrapPanel with default settings and no children.
        /// </summary>
        public static object Build_8(IServiceProvider serviceProvider)
        {
            return new WrapPanel();
        }

        public static object Build_9(IServiceProvider serviceProvider)
        {
            // A Panel stacks its children on top of each other, so the bordered text and the plain
            // text occupy the same space.
            var panel = new Panel();

            var errorBorder = new Border();
            panel.Children.Add(errorBorder);
            errorBorder.Background = new ImmutableSolidColorBrush(0xFFB7F2C5);
            errorBorder.CornerRadius = new CornerRadius(2, 2, 2, 2);
            // Only one child is ever visible: the border shows when HasError is true, and the
            // plain text below shows when it is false.
            errorBorder.Bind(Visual.IsVisibleProperty, new Binding("HasError"));

            var errorText = new TextBlock();
            errorBorder.Child = errorText;
            errorText.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));
            errorText.Foreground = new ImmutableSolidColorBrush(0xFF1B1B22);
            errorText.FontSize = 12;

            var messageText = new TextBlock();
            panel.Children.Add(messageText);
            // This binds to the same ErrorMessage as the bordered text, so the message is shown
            // either way, with or without the colored background.
            messageText.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));
            // The leading "!" is Avalonia's binding negation, so this is visible exactly when
            // HasError is false.
            messageText.Bind(Visual.IsVisibleProperty, new Binding("!HasError"));
            messageText.FontSize = 12;

            return panel;
        }

        public static object Build_10(IServiceProvider serviceProvider)
        {
            var grid = new Grid();
            // A fixed 130-pixel name column keeps descriptions aligned across rows, and the star
            // column gives descriptions all remaining width.
            grid.ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(130, GridUnitType.Pixel)),
                new ColumnDefinition(new GridLength(1, GridUnitType.Star))
            };

            var nameText = new TextBlock();
            grid.Children.Add(nameText);
            Grid.SetColumn(nameText, 0);
            nameText.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
            nameText.Foreground = new ImmutableSolidColorBrush(0xFF9ED0FF);
            nameText.FontSize = 12;
            nameText.Margin = new Thickness(0, 0, 8, 0);
            // With NoWrap, a name longer than 130 pixels minus the 8-pixel right margin is clipped
            // instead of growing the row.
            nameText.TextWrapping = TextWrapping.NoWrap;

            var descriptionText = new TextBlock();
            grid.Children.Add(descriptionText);
            Grid.SetColumn(descriptionText, 1);
            descriptionText.Bind(TextBlock.TextProperty, new Binding("PairDescription"));
            descriptionText.Foreground = new ImmutableSolidColorBrush(0xFF98A2AE);
            descriptionText.FontSize = 12;
            descriptionText.TextWrapping = TextWrapping.Wrap;

            return grid;
        }

        public static object Build_11(IServiceProvider serviceProvider)
        {
            var textBlock = new TextBlock();
            // A path-less Binding binds to the DataContext itself, so the item object is shown as
            // the text.
            textBlock.Bind(TextBlock.TextProperty, new Binding());
            // The brush comes from the ErrorTextBrush resource through an observable, so the
            // foreground follows that resource when it changes or resolves later.
            textBlock.Bind(TextBlock.ForegroundProperty, textBlock.GetResourceObservable("ErrorTextBrush"));
            textBlock.FontSize = 12;
            textBlock.TextWrapping = TextWrapping.Wrap;
            return textBlock;
        }

        public static object Build_12(IServiceProvider serviceProvider)
        {
            var grid = new Grid();
            grid.ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(10, GridUnitType.Pixel)),
                new ColumnDefinition(new GridLength(1, GridUnitType.Star))
            };
            grid.Margin = new Thickness(0, 2, 0, 2);

            var bulletText = new TextBlock();
            grid.Children.Add(bulletText);
            Grid.SetColumn(bulletText, 0);
            bulletText.Text = "\u2022";
            bulletText.Foreground = new ImmutableSolidColorBrush(0xFFE0A94A);
            bulletText.FontSize = 11;
            // Top alignment keeps the bullet on the first line when the item text wraps onto
            // several lines.
            bulletText.VerticalAlignment = VerticalAlignment.Top;

            var itemText = new TextBlock();
            grid.Children.Add(itemText);
            Grid.SetColumn(itemText, 1);
            itemText.Bind(TextBlock.TextProperty, new Binding());
            itemText.Foreground = new ImmutableSolidColorBrush(0xFFE0A94A);
            itemText.FontSize = 11;
            itemText.TextWrapping = TextWrapping.Wrap;
            // The tooltip repeats the item itself, so the full text is available on hover.
            itemText.Bind(ToolTip.TipProperty, new Binding());

            return grid;
        }

        public static object Build_13(IServiceProvider serviceProvider)
        {
            var stackPanel = new StackPanel();
            stackPanel.Spacing = 2;

            var itemNameText = new TextBlock();
            stackPanel.Children.Add(itemNameText);
            itemNameText.Bind(TextBlock.TextProperty, new Binding("DcmItemDisplayName"));
            itemNameText.FontSize = 12;

            var deviceSummaryText = new TextBlock();
            stackPanel.Children.Add(deviceSummaryText);
            deviceSummaryText.Bind(TextBlock.TextProperty, new Binding("DeviceSummaryText"));
            deviceSummaryText.FontSize = 11;
            deviceSummaryText.Foreground = new ImmutableSolidColorBrush(0xFF98A2AE);
            // Long summaries are cut with an ellipsis, and the tooltip bound below shows the full
            // summary text.
            deviceSummaryText.TextTrimming = TextTrimming.CharacterEllipsis;
            deviceSummaryText.Bind(ToolTip.TipProperty, new Binding("DeviceSummaryText"));

            return stackPanel;
        }
    }
}

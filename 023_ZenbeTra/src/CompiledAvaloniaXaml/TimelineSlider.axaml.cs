/*
 * Builds, in code, the control template for a vertical timeline slider. The template is a
 * three-column grid: the middle column holds a thin track background and a Track with decrease and
 * increase repeat buttons and a thumb, and a small time label sits in the first column. Each
 * setter helper applies a binding with Bind, stores a matching value or null at the given
 * priority, and throws InvalidCastException for anything else. Named parts are registered in the
 * name scope taken from the service provider, when one is available. The thumb's own visual is
 * built later by TrackThumbBuilder through a deferred factory.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml;

public partial class ExportPartRecordingSliderStyles
{
    private partial class PartSetterClosure
    {
        private partial class DynamicSetters
        {
            /// <summary>
            /// A binding is applied with Bind, which ignores the priority argument. A brush or null
            /// is stored at that priority, and any other value throws.
            /// </summary>
            public static void SetBorderBackground(Border border, BindingPriority priority, object value)
            {
                if (value is IBinding binding)
                {
                    border.Bind(Border.BackgroundProperty, binding);
                    return;
                }

                // The explicit null test is needed because `null is IBrush` is false, so without
                // it a null resource would reach the throw.
                if (value is IBrush || value == null)
                {
                    border.SetValue(Border.BackgroundProperty, (IBrush)value, priority);
                    return;
                }

                throw new InvalidCastException();
            }

            /// <summary>
            /// Follows the same rule as SetBorderBackground, but writes the TextBlock foreground.
            /// </summary>
            public static void SetTextBlockForeground(TextBlock textBlock, BindingPriority priority, object value)
            {
                if (value is IBinding binding)
                {
                    textBlock.Bind(TextBlock.ForegroundProperty, binding);
                    return;
                }

                if (value is IBrush || value == null)
                {
                    textBlock.SetValue(TextBlock.ForegroundProperty, (IBrush)value, priority);
                    return;
                }

                throw new InvalidCastException();
            }
        }
    }

    /// <summary>
    /// Creates the slider's visual tree each time the template is applied, and returns the root
    /// grid.
    /// </summary>
    private class TimelineSliderBuilder
    {
        /// <summary>
        /// Builds the vertical slider template: a track with repeat buttons and
        /// a round thumb, and a small label showing the current time.
        /// </summary>
        public static object Build(IServiceProvider serviceProvider)
        {
            // Values set at Template priority can be overridden by local values set later on these
            // elements.
            var priority = BindingPriority.Template;
            // This is null when no provider or no INameScope service is given. Every Register call
            // uses ?., so the tree still builds, only without name lookup.
            var nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope;

            var grid = new Grid();

            // All three columns are Auto. Column 0 sizes to the label border, which has no
            // Grid.Column and so defaults to 0. No child here is placed in column 2, so it has no
            // content to size to.
            var firstColumn = new ColumnDefinition();
            firstColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(0, GridUnitType.Auto), priority);
            grid.ColumnDefinitions.Add(firstColumn);

            var trackColumn = new ColumnDefinition();
            trackColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(0, GridUnitType.Auto), priority);
            // A minimum width of 26 keeps the track column wider than the 20-wide thumb, even
            // though Auto sizing alone might make it narrower.
            trackColumn.SetValue(ColumnDefinition.MinWidthProperty, 26d, priority);
            grid.ColumnDefinitions.Add(trackColumn);

            var lastColumn = new ColumnDefinition();
            lastColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(0, GridUnitType.Auto), priority);
            grid.ColumnDefinitions.Add(lastColumn);

            // A 4-wide strip centred in column 1 draws the rail. It is inset 6 at the top and
            // bottom.
            var trackBackground = new Border { Name = "TrackBackground" };
            grid.Children.Add(trackBackground);
            nameScope?.Register("TrackBackground", trackBackground);
            trackBackground.SetValue(Grid.ColumnProperty, 1, priority);
            trackBackground.SetValue(Layoutable.WidthProperty, 4d, priority);
            trackBackground.SetValue(Layoutable.MarginProperty, new Thickness(0, 6, 0, 6), priority);
            trackBackground.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, priority);

            // Avalonia's Slider looks up PART_Track and the PART_ repeat buttons by name, so these
            // names must stay unchanged.
            var track = new Track { Name = "PART_Track" };
            grid.Children.Add(track);
            nameScope?.Register("PART_Track", track);
            track.SetValue(Grid.ColumnProperty, 1, priority);
            // Reversing direction on the owning Slider reverses the track through this template
            // binding.
            track.Bind(Track.IsDirectionReversedProperty, new TemplateBinding(Slider.IsDirectionReversedProperty));
            track.SetValue(Track.OrientationProperty, Orientation.Vertical, priority);

            var decreaseButton = new RepeatButton { Name = "PART_DecreaseButton" };
            // The repeat buttons are assigned to Track properties rather than added to the grid.
            // Track then lays them out on either side of the thumb.
            track.SetValue(Track.DecreaseButtonProperty, decreaseButton, priority);
            nameScope?.Register("PART_DecreaseButton", decreaseButton);
            // The static resource is resolved once, here. If it yields anything other than a
            // binding, a ControlTheme or null, SetControlTheme throws.
            ThemeSetters.SetControlTheme(decreaseButton, priority,
                new StaticResourceExtension("SliderRepeatTrackTheme").ProvideValue(serviceProvider));

            var increaseButton = new RepeatButton { Name = "PART_IncreaseButton" };
            track.SetValue(Track.IncreaseButtonProperty, increaseButton, priority);
            nameScope?.Register("PART_IncreaseButton", increaseButton);
            ThemeSetters.SetControlTheme(increaseButton, priority,
                new StaticResourceExtension("SliderRepeatTrackTheme").ProvideValue(serviceProvider));

            // The thumb is registered as "thumb", with no PART_ prefix.
            var thumb = new Thumb { Name = "thumb" };
            track.Thumb = thumb;
            nameScope?.Register("thumb", thumb);
            thumb.SetValue(Layoutable.MinWidthProperty, 20d, priority);
            thumb.SetValue(Layoutable.MinHeightProperty, 20d, priority);
            // Each time this template is applied, the deferred factory calls
            // TrackThumbBuilder.Build with the same service provider.
            var thumbTemplate = new ControlTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(TrackThumbBuilder.Build, serviceProvider)
            };
            thumb.SetValue(TemplatedControl.TemplateProperty, thumbTemplate, priority);

            // Aligned top-left in column 0, the border pads the label by 2 on the left and right.
            var border = new Border { Name = "border" };
            grid.Children.Add(border);
            nameScope?.Register("border", border);
            border.SetValue(Decorator.PaddingProperty, new Thickness(2, 0, 2, 0), priority);
            border.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, priority);
            border.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top, priority);
            ThemeSetters.SetBorderBackgroundResource(border, priority,
                new StaticResourceExtension("ThemeBackgroundBrush").ProvideValue(serviceProvider));
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(2, 2, 2, 2), priority);

            var textBlock = new TextBlock { Name = "Part_TextBlock" };
            border.Child = textBlock;
            nameScope?.Register("Part_TextBlock", textBlock);
            textBlock.SetValue(TextBlock.FontSizeProperty, 10d, priority);
            ThemeSetters.SetTextBlockForegroundResource(textBlock, priority,
                new StaticResourceExtension("FontBrush").ProvideValue(serviceProvider));
            // The placeholder text is set at Template priority, so a local Text value replaces it.
            textBlock.SetValue(TextBlock.TextProperty, "00:00:00", priority);

            return grid;
        }

        /// <summary>
        /// These helpers use the same binding, value-or-null, else-throw rule as DynamicSetters,
        /// applied to the theme, border background and label foreground.
        /// </summary>
        private class ThemeSetters
        {
            public static void SetControlTheme(StyledElement element, BindingPriority priority, object value)
            {
                if (value is IBinding binding)
                {
                    element.Bind(StyledElement.ThemeProperty, binding);
                    return;
                }

                // A null ControlTheme is accepted and stored, and the casts to ControlTheme or
                // IBrush succeed on null.
                if (value is ControlTheme || value == null)
                {
                    element.SetValue(StyledElement.ThemeProperty, (ControlTheme)value, priority);
                    return;
                }

                throw new InvalidCastException();
            }

            public static void SetBorderBackgroundResource(Border border, BindingPriority priority, object value)
            {
                if (value is IBinding binding)
                {
                    border.Bind(Border.BackgroundProperty, binding);
                    return;
                }

                if (value is IBrush || value == null)
                {
                    border.SetValue(Border.BackgroundProperty, (IBrush)value, priority);
                    return;
                }

                throw new InvalidCastException();
            }

            public static void SetTextBlockForegroundResource(TextBlock textBlock, BindingPriority priority, object value)
            {
                if (value is IBinding binding)
                {
                    textBlock.Bind(TextBlock.ForegroundProperty, binding);
                    return;
                }

                if (value is IBrush || value == null)
                {
                    textBlock.SetValue(TextBlock.ForegroundProperty, (IBrush)value, priority);
                    return;
                }

                throw new InvalidCastException();
            }
        }

        /// <summary>
        /// Creates the thumb's visual each time the thumb template is applied.
        /// </summary>
        private class TrackThumbBuilder
        {
            /// <summary>
            /// Builds the thumb look: a small round ellipse in the accent colour.
            /// </summary>
            public static object Build(IServiceProvider serviceProvider)
            {
                var priority = BindingPriority.Template;

                var grid = new Grid();

                // The 12×12 ellipse sits inside a thumb whose minimum size is 20×20, so the grid
                // centres it with a margin around it.
                var ellipse = new Ellipse();
                grid.Children.Add(ellipse);
                ellipse.SetValue(Layoutable.WidthProperty, 12d, priority);
                ellipse.SetValue(Layoutable.HeightProperty, 12d, priority);
                // Unlike the static resources above, a dynamic resource binding lets the fill
                // follow later changes to ThemeAccentBrush.
                ellipse.Bind(Shape.FillProperty, new DynamicResourceExtension("ThemeAccentBrush").ProvideValue(serviceProvider));

                return grid;
            }
        }
    }
}

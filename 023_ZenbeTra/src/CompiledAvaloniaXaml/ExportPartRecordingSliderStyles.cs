/*
 * Builds the visual tree for a vertical range-slider template in one static call: a
 * validation-error wrapper, a bordered grid, two tick bars, and a range track that carries two
 * repeat buttons and two thumbs. Each thumb has a flyout that shows its value. The service
 * provider passed to Build supplies the name scope for the named parts and the context for
 * resolving the static thumb theme. Most settings come from template bindings to the templated
 * control, from dynamic resources that follow resource changes, or from fixed values at template
 * priority. Each element is created with BeginInit, attached to its parent and configured, and is
 * ended only after its children, so EndInit runs innermost first.
 */
using Avalonia;
using Avalonia.Controls;

namespace CompiledAvaloniaXaml {
    public partial class ExportPartRecordingSliderStyles {
        private partial class SliderBuildClosure
        {
            /// <summary>
            /// Returns a new, separate tree on every call. A null provider is tolerated for the
            /// name scope, but the static resource lookups further down still receive it.
            /// </summary>
            public static global::System.Object Build(global::System.IServiceProvider param)
            {
                // The scope is null when the provider is null or offers no INameScope. Every later
                // Register call uses ?. and is then skipped, so no part can be found by name.
                var nameScope = param?.GetService(typeof(global::Avalonia.Controls.INameScope)) as global::Avalonia.Controls.INameScope;

                // The root is what the caller receives. Its BeginInit stays open until every
                // descendant has been ended at the bottom of the method.
                var root = new global::Avalonia.Controls.DataValidationErrors();
                ((global::System.ComponentModel.ISupportInitialize)root).BeginInit();

                var border = new global::Avalonia.Controls.Border();
                ((global::System.ComponentModel.ISupportInitialize)border).BeginInit();
                // The border is attached before it is configured. Because its EndInit runs only
                // after the whole subtree, the order of the property settings inside the block
                // does not matter.
                root.Content = border;
                // This and the next two template bindings copy the border brush, thickness and
                // corner radius from the templated control. These are one-way, so changes on the
                // control reach the border but not the reverse.
                border.Bind(global::Avalonia.Controls.Border.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue());
                border.Bind(global::Avalonia.Controls.Border.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue());
                border.Bind(global::Avalonia.Controls.Border.CornerRadiusProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty).ProvideValue());

                var sliderContainer = new global::Avalonia.Controls.Grid();
                ((global::System.ComponentModel.ISupportInitialize)sliderContainer).BeginInit();
                border.Child = sliderContainer;
                // The Name property and the Register call must use the same string. Anything that
                // looks the grid up through the scope depends on the registered key, not on Name.
                sliderContainer.Name = "SliderContainer";
                nameScope?.Register("SliderContainer", sliderContainer);
                sliderContainer.SetValue(global::Avalonia.Controls.Grid.RowProperty, 1, global::Avalonia.Data.BindingPriority.Template);
                // The control's Padding becomes this grid's Margin. For example, a Padding of 4
                // insets the whole slider by 4 on each side inside the border.
                sliderContainer.Bind(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue());
                // Dynamic resource bindings follow later changes to the resource, such as a theme
                // switch, without rebuilding the tree.
                sliderContainer.Bind(global::Avalonia.Controls.Panel.BackgroundProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderContainerBackground"));

                // A style added to this grid's Styles applies to every TickBar in its subtree.
                // That covers both tick bars created below, and the style does not reach tick bars
                // outside the grid.
                var tickBarStyle = new global::Avalonia.Styling.Style
                {
                    Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.TickBar))
                };
                // The path is evaluated on the nearest RangeSlider ancestor of each matched tick
                // bar. The lookup starts from the tick bar itself, so each tick bar gets its own
                // binding result.
                var reservedSpaceBinding = new global::Avalonia.Data.Binding("TemplateSettings.ThumbBoundsRect")
                {
                    RelativeSource = new global::Avalonia.Data.RelativeSource(global::Avalonia.Data.RelativeSourceMode.FindAncestor)
                    {
                        AncestorType = typeof(global::RangeSlider.Avalonia.Controls.RangeSlider)
                    }
                };
                // Binding ReservedSpace to the thumb bounds lets the tick bar leave room matching
                // the thumb's extent.
                tickBarStyle.Setters.Add(new global::Avalonia.Styling.Setter(global::Avalonia.Controls.TickBar.ReservedSpaceProperty, reservedSpaceBinding));
                sliderContainer.Styles.Add(tickBarStyle);

                // The vertical layout grid holds the tick bars and the track side by side in three
                // columns.
                var verticalTemplate = new global::Avalonia.Controls.Grid();
                ((global::System.ComponentModel.ISupportInitialize)verticalTemplate).BeginInit();
                sliderContainer.Children.Add(verticalTemplate);
                verticalTemplate.Name = "VerticalTemplate";
                nameScope?.Register("VerticalTemplate", verticalTemplate);
                verticalTemplate.Bind(global::Avalonia.Layout.Layoutable.MinWidthProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderVerticalWidth"));
                // The star row takes all height that the two auto rows do not use. For example,
                // with 200 available and nothing placed only in the auto rows, the star row gets
                // all 200. Every child below spans all three rows.
                verticalTemplate.RowDefinitions = new global::Avalonia.Controls.RowDefinitions
                {
                    new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(1, global::Avalonia.Controls.GridUnitType.Star)),
                    new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto)),
                    new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto))
                };

                // GetResourceObservable keeps the width in step with the SliderPreContentMargin
                // resource as it changes. The resource value must be usable as a GridLength for
                // the column width.
                var preContentColumn = new global::Avalonia.Controls.ColumnDefinition();
                preContentColumn.Bind(global::Avalonia.Controls.ColumnDefinition.WidthProperty, verticalTemplate.GetResourceObservable("SliderPreContentMargin"));
                verticalTemplate.ColumnDefinitions.Add(preContentColumn);

                var contentColumn = new global::Avalonia.Controls.ColumnDefinition();
                // The middle column is auto-sized, so its width follows the track placed in it.
                contentColumn.SetValue(global::Avalonia.Controls.ColumnDefinition.WidthProperty, new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto), global::Avalonia.Data.BindingPriority.Template);
                verticalTemplate.ColumnDefinitions.Add(contentColumn);

                var postContentColumn = new global::Avalonia.Controls.ColumnDefinition();
                postContentColumn.Bind(global::Avalonia.Controls.ColumnDefinition.WidthProperty, verticalTemplate.GetResourceObservable("SliderPostContentMargin"));
                verticalTemplate.ColumnDefinitions.Add(postContentColumn);

                // The left tick bar sets no Grid.Column, so it falls into column 0, the
                // pre-content margin column.
                var leftTickBar = new global::Avalonia.Controls.TickBar();
                ((global::System.ComponentModel.ISupportInitialize)leftTickBar).BeginInit();
                verticalTemplate.Children.Add(leftTickBar);
                leftTickBar.Name = "LeftTickBar";
                nameScope?.Register("LeftTickBar", leftTickBar);
                // A RowSpan of 3 makes the tick bar cover the full height of the grid, matching
                // the track's span.
                leftTickBar.SetValue(global::Avalonia.Controls.Grid.RowSpanProperty, 3, global::Avalonia.Data.BindingPriority.Template);
                leftTickBar.Bind(global::Avalonia.Layout.Layoutable.WidthProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderOutsideTickBarThemeHeight"));
                // The 4-unit right margin and right alignment keep the tick bar against the track
                // side of its column with a small gap.
                leftTickBar.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0, 0, 4, 0), global::Avalonia.Data.BindingPriority.Template);
                leftTickBar.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Right, global::Avalonia.Data.BindingPriority.Template);
                leftTickBar.Bind(global::Avalonia.Controls.TickBar.FillProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderTickBarFill"));
                // The tick bar is hidden at template priority. Only a value of higher priority,
                // such as a local value, can make it visible.
                leftTickBar.SetValue(global::Avalonia.Visual.IsVisibleProperty, false, global::Avalonia.Data.BindingPriority.Template);
                // Maximum, Minimum, TickFrequency and Ticks all come from the control, so tick
                // positions use the same value range as the track.
                leftTickBar.Bind(global::Avalonia.Controls.TickBar.MaximumProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.Primitives.RangeBase.MaximumProperty).ProvideValue());
                leftTickBar.Bind(global::Avalonia.Controls.TickBar.MinimumProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.Primitives.RangeBase.MinimumProperty).ProvideValue());
                // Orientation follows the control here, while the track's orientation below is
                // fixed to Vertical.
                leftTickBar.Bind(global::Avalonia.Controls.TickBar.OrientationProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.RangeSlider.OrientationProperty).ProvideValue());
                leftTickBar.SetValue(global::Avalonia.Controls.TickBar.PlacementProperty, global::Avalonia.Controls.TickBarPlacement.Left, global::Avalonia.Data.BindingPriority.Template);
                leftTickBar.Bind(global::Avalonia.Controls.TickBar.TickFrequencyProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.RangeSlider.TickFrequencyProperty).ProvideValue());
                leftTickBar.Bind(global::Avalonia.Controls.TickBar.TicksProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.RangeSlider.TicksProperty).ProvideValue());
                ((global::System.ComponentModel.ISupportInitialize)leftTickBar).EndInit();

                // The right tick bar mirrors the left one: it sits in column 2, has its 4-unit gap
                // on the left, aligns left, and uses Right placement.
                var rightTickBar = new global::Avalonia.Controls.TickBar();
                ((global::System.ComponentModel.ISupportInitialize)rightTickBar).BeginInit();
                verticalTemplate.Children.Add(rightTickBar);
                rightTickBar.Name = "RightTickBar";
                nameScope?.Register("RightTickBar", rightTickBar);
                rightTickBar.SetValue(global::Avalonia.Controls.Grid.RowSpanProperty, 3, global::Avalonia.Data.BindingPriority.Template);
                rightTickBar.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 2, global::Avalonia.Data.BindingPriority.Template);
                rightTickBar.Bind(global::Avalonia.Layout.Layoutable.WidthProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderOutsideTickBarThemeHeight"));
                rightTickBar.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(4, 0, 0, 0), global::Avalonia.Data.BindingPriority.Template);
                rightTickBar.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Left, global::Avalonia.Data.BindingPriority.Template);
                rightTickBar.Bind(global::Avalonia.Controls.TickBar.FillProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderTickBarFill"));
                rightTickBar.SetValue(global::Avalonia.Visual.IsVisibleProperty, false, global::Avalonia.Data.BindingPriority.Template);
                rightTickBar.Bind(global::Avalonia.Controls.TickBar.MaximumProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.Primitives.RangeBase.MaximumProperty).ProvideValue());
                rightTickBar.Bind(global::Avalonia.Controls.TickBar.MinimumProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.Primitives.RangeBase.MinimumProperty).ProvideValue());
                rightTickBar.Bind(global::Avalonia.Controls.TickBar.OrientationProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.RangeSlider.OrientationProperty).ProvideValue());
                rightTickBar.SetValue(global::Avalonia.Controls.TickBar.PlacementProperty, global::Avalonia.Controls.TickBarPlacement.Right, global::Avalonia.Data.BindingPriority.Template);
                rightTickBar.Bind(global::Avalonia.Controls.TickBar.TickFrequencyProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.RangeSlider.TickFrequencyProperty).ProvideValue());
                rightTickBar.Bind(global::Avalonia.Controls.TickBar.TicksProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.RangeSlider.TicksProperty).ProvideValue());
                ((global::System.ComponentModel.ISupportInitialize)rightTickBar).EndInit();

                // The track is registered as PART_Track. Any lookup of the track by name depends
                // on this exact string and on the name scope being present.
                var track = new global::RangeSlider.Avalonia.Controls.Primitives.RangeTrack();
                ((global::System.ComponentModel.ISupportInitialize)track).BeginInit();
                verticalTemplate.Children.Add(track);
                track.Name = "PART_Track";
                nameScope?.Register("PART_Track", track);
                track.SetValue(global::Avalonia.Controls.Grid.RowSpanProperty, 3, global::Avalonia.Data.BindingPriority.Template);
                // The track occupies only the middle auto column, so its width decides that
                // column's width.
                track.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 1, global::Avalonia.Data.BindingPriority.Template);
                track.SetValue(global::Avalonia.Controls.Grid.ColumnSpanProperty, 1, global::Avalonia.Data.BindingPriority.Template);
                // Direction reversal and thumb overlap are passed from the control unchanged and
                // one-way.
                track.Bind(global::RangeSlider.Avalonia.Controls.Primitives.RangeTrack.IsDirectionReversedProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.RangeSlider.IsDirectionReversedProperty).ProvideValue());
                track.Bind(global::RangeSlider.Avalonia.Controls.Primitives.RangeTrack.IsThumbOverlapProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.RangeSlider.IsThumbOverlapProperty).ProvideValue());
                // TwoWay lets a value the track changes, for example by dragging the lower thumb,
                // flow back to the control's LowerSelectedValue. The upper value below is bound
                // the same way.
                track.Bind(global::RangeSlider.Avalonia.Controls.Primitives.RangeTrack.LowerSelectedValueProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.Primitives.RangeBase.LowerSelectedValueProperty) { Mode = global::Avalonia.Data.BindingMode.TwoWay }.ProvideValue());
                track.Bind(global::RangeSlider.Avalonia.Controls.Primitives.RangeTrack.MaximumProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.Primitives.RangeBase.MaximumProperty).ProvideValue());
                track.Bind(global::RangeSlider.Avalonia.Controls.Primitives.RangeTrack.MinimumProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.Primitives.RangeBase.MinimumProperty).ProvideValue());
                // The orientation is set at template priority, so a local value on the track would
                // still replace it.
                track.SetValue(global::RangeSlider.Avalonia.Controls.Primitives.RangeTrack.OrientationProperty, global::Avalonia.Layout.Orientation.Vertical, global::Avalonia.Data.BindingPriority.Template);
                track.Bind(global::RangeSlider.Avalonia.Controls.Primitives.RangeTrack.UpperSelectedValueProperty, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.Primitives.RangeBase.UpperSelectedValueProperty) { Mode = global::Avalonia.Data.BindingMode.TwoWay }.ProvideValue());

                // The repeat buttons and thumbs are not added to the grid. They are handed to the
                // track through its own properties, so the track decides where they are placed.
                var backgroundButton = new global::Avalonia.Controls.RepeatButton();
                ((global::System.ComponentModel.ISupportInitialize)backgroundButton).BeginInit();
                track.SetValue(global::RangeSlider.Avalonia.Controls.Primitives.RangeTrack.BackgroundButtonProperty, backgroundButton, global::Avalonia.Data.BindingPriority.Template);
                backgroundButton.Name = "PART_BackgroundButton";
                nameScope?.Register("PART_BackgroundButton", backgroundButton);
                // The background button is painted with the control's Background brush.
                backgroundButton.Bind(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue());
                backgroundButton.Classes.Add("BackgroundButton");
                // The button is not focusable, so clicking it does not take keyboard focus away
                // from the control.
                backgroundButton.SetValue(global::Avalonia.Input.InputElement.FocusableProperty, false, global::Avalonia.Data.BindingPriority.Template);
                ((global::System.ComponentModel.ISupportInitialize)backgroundButton).EndInit();

                var foregroundButton = new global::Avalonia.Controls.RepeatButton();
                ((global::System.ComponentModel.ISupportInitialize)foregroundButton).BeginInit();
                track.SetValue(global::RangeSlider.Avalonia.Controls.Primitives.RangeTrack.ForegroundButtonProperty, foregroundButton, global::Avalonia.Data.BindingPriority.Template);
                foregroundButton.Name = "PART_ForegroundButton";
                nameScope?.Register("PART_ForegroundButton", foregroundButton);
                // The foreground button's Background is bound to the control's Foreground. The
                // Foreground brush therefore becomes this button's fill.
                foregroundButton.Bind(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty).ProvideValue());
                // These class names let styles target each button separately.
                foregroundButton.Classes.Add("ForegroundButton");
                foregroundButton.SetValue(global::Avalonia.Input.InputElement.FocusableProperty, false, global::Avalonia.Data.BindingPriority.Template);
                ((global::System.ComponentModel.ISupportInitialize)foregroundButton).EndInit();

                // The lower thumb is assigned to the track's LowerThumb property in the same way
                // as the buttons.
                var lowerThumb = new global::Avalonia.Controls.Primitives.Thumb();
                ((global::System.ComponentModel.ISupportInitialize)lowerThumb).BeginInit();
                track.SetValue(global::RangeSlider.Avalonia.Controls.Primitives.RangeTrack.LowerThumbProperty, lowerThumb, global::Avalonia.Data.BindingPriority.Template);
                lowerThumb.Name = "PART_LowerThumb";
                nameScope?.Register("PART_LowerThumb", lowerThumb);
                // The thumb's width and height come from resources, so a resource change resizes
                // both thumbs together.
                lowerThumb.Bind(global::Avalonia.Layout.Layoutable.WidthProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderHorizontalThumbWidth"));
                lowerThumb.Bind(global::Avalonia.Layout.Layoutable.HeightProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderHorizontalThumbHeight"));
                // Margin, padding and border thickness are zeroed at template priority. A local
                // value or a style trigger can still replace them.
                lowerThumb.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0, 0, 0, 0), global::Avalonia.Data.BindingPriority.Template);
                lowerThumb.SetValue(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty, new global::Avalonia.Thickness(0, 0, 0, 0), global::Avalonia.Data.BindingPriority.Template);
                lowerThumb.Bind(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderThumbBackground"));
                lowerThumb.SetValue(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty, new global::Avalonia.Thickness(0, 0, 0, 0), global::Avalonia.Data.BindingPriority.Template);
                // The class is the hook for styles aimed at the lower thumb only. The upper thumb
                // gets UpperThumbStyle instead.
                lowerThumb.Classes.Add("LowerThumbStyle");
                // DynamicSetter_1 receives the thumb, Template priority and a template binding to
                // the control's LowerSelectedValue.
                DynamicSetters.DynamicSetter_1(lowerThumb, global::Avalonia.Data.BindingPriority.Template, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.Primitives.RangeBase.LowerSelectedValueProperty).ProvideValue());
                // Unlike the dynamic resources above, this static resource is resolved once, at
                // build time, through the provider. Later changes to FluentRangeSliderThumbTheme
                // do not reach thumbs that were already built.
                var lowerThumbTheme = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("FluentRangeSliderThumbTheme").ProvideValue(param);
                // The resolved theme goes to DynamicSetter_2 at Template priority.
                DynamicSetters.DynamicSetter_2(lowerThumb, global::Avalonia.Data.BindingPriority.Template, lowerThumbTheme);

                // Each thumb gets its own flyout instance, so the two value popups open and close
                // independently.
                var lowerFlyout = new global::Avalonia.Controls.Flyout();
                // The presenter class lets styles target the popup that hosts this flyout's
                // content.
                lowerFlyout.FlyoutPresenterClasses.Add("ThumbFlyout");
                lowerFlyout.SetValue(global::Avalonia.Controls.Primitives.PopupFlyoutBase.PlacementProperty, global::Avalonia.Controls.PlacementMode.Top, global::Avalonia.Data.BindingPriority.Template);
                // In transient mode, the flyout closes when the pointer moves away from it.
                lowerFlyout.SetValue(global::Avalonia.Controls.Primitives.PopupFlyoutBase.ShowModeProperty, global::Avalonia.Controls.FlyoutShowMode.TransientWithDismissOnPointerMoveAway, global::Avalonia.Data.BindingPriority.Template);
                var lowerText = new global::Avalonia.Controls.TextBlock();
                ((global::System.ComponentModel.ISupportInitialize)lowerText).BeginInit();
                lowerFlyout.Content = lowerText;
                lowerText.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                lowerText.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                // The text reads the value directly from the track, not from the control. The
                // format "{0:0}" drops the decimals, so a value of 12.6 shows as "13".
                lowerText.Bind(global::Avalonia.Controls.TextBlock.TextProperty, new global::Avalonia.Data.Binding("LowerSelectedValue") { Source = track, StringFormat = "{0:0}" });
                ((global::System.ComponentModel.ISupportInitialize)lowerText).EndInit();
                // A flyout attached this way opens only when something explicitly shows the
                // thumb's attached flyout. Building the tree does not open it.
                lowerThumb.SetValue(global::Avalonia.Controls.Primitives.FlyoutBase.AttachedFlyoutProperty, lowerFlyout, global::Avalonia.Data.BindingPriority.Template);
                ((global::System.ComponentModel.ISupportInitialize)lowerThumb).EndInit();

                // The upper thumb repeats the lower thumb's setup. It differs only in its name,
                // its style class, the bound UpperSelectedValue and its own flyout.
                var upperThumb = new global::Avalonia.Controls.Primitives.Thumb();
                ((global::System.ComponentModel.ISupportInitialize)upperThumb).BeginInit();
                track.SetValue(global::RangeSlider.Avalonia.Controls.Primitives.RangeTrack.UpperThumbProperty, upperThumb, global::Avalonia.Data.BindingPriority.Template);
                upperThumb.Name = "PART_UpperThumb";
                nameScope?.Register("PART_UpperThumb", upperThumb);
                upperThumb.Bind(global::Avalonia.Layout.Layoutable.WidthProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderHorizontalThumbWidth"));
                upperThumb.Bind(global::Avalonia.Layout.Layoutable.HeightProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderHorizontalThumbHeight"));
                upperThumb.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0, 0, 0, 0), global::Avalonia.Data.BindingPriority.Template);
                upperThumb.SetValue(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty, new global::Avalonia.Thickness(0, 0, 0, 0), global::Avalonia.Data.BindingPriority.Template);
                upperThumb.Bind(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderThumbBackground"));
                upperThumb.SetValue(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty, new global::Avalonia.Thickness(0, 0, 0, 0), global::Avalonia.Data.BindingPriority.Template);
                upperThumb.Classes.Add("UpperThumbStyle");
                // This call mirrors the lower thumb's but binds the control's UpperSelectedValue.
                DynamicSetters.DynamicSetter_1(upperThumb, global::Avalonia.Data.BindingPriority.Template, new global::Avalonia.Data.TemplateBinding(global::RangeSlider.Avalonia.Controls.Primitives.RangeBase.UpperSelectedValueProperty).ProvideValue());
                // The theme is resolved a second time for this thumb, again only once at build
                // time.
                var upperThumbTheme = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("FluentRangeSliderThumbTheme").ProvideValue(param);
                DynamicSetters.DynamicSetter_2(upperThumb, global::Avalonia.Data.BindingPriority.Template, upperThumbTheme);

                var upperFlyout = new global::Avalonia.Controls.Flyout();
                upperFlyout.FlyoutPresenterClasses.Add("ThumbFlyout");
                upperFlyout.SetValue(global::Avalonia.Controls.Primitives.PopupFlyoutBase.PlacementProperty, global::Avalonia.Controls.PlacementMode.Top, global::Avalonia.Data.BindingPriority.Template);
                upperFlyout.SetValue(global::Avalonia.Controls.Primitives.PopupFlyoutBase.ShowModeProperty, global::Avalonia.Controls.FlyoutShowMode.TransientWithDismissOnPointerMoveAway, global::Avalonia.Data.BindingPriority.Template);
                var upperText = new global::Avalonia.Controls.TextBlock();
                ((global::System.ComponentModel.ISupportInitialize)upperText).BeginInit();
                upperFlyout.Content = upperText;
                upperText.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                upperText.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                // This uses the same whole-number formatting as the lower flyout, applied to the
                // track's UpperSelectedValue.
                upperText.Bind(global::Avalonia.Controls.TextBlock.TextProperty, new global::Avalonia.Data.Binding("UpperSelectedValue") { Source = track, StringFormat = "{0:0}" });
                ((global::System.ComponentModel.ISupportInitialize)upperText).EndInit();
                upperThumb.SetValue(global::Avalonia.Controls.Primitives.FlyoutBase.AttachedFlyoutProperty, upperFlyout, global::Avalonia.Data.BindingPriority.Template);
                ((global::System.ComponentModel.ISupportInitialize)upperThumb).EndInit();

                ((global::System.ComponentModel.ISupportInitialize)track).EndInit();
                ((global::System.ComponentModel.ISupportInitialize)verticalTemplate).EndInit();
                ((global::System.ComponentModel.ISupportInitialize)sliderContainer).EndInit();
                ((global::System.ComponentModel.ISupportInitialize)border).EndInit();
                ((global::System.ComponentModel.ISupportInitialize)root).EndInit();

                // The tree is returned only after every EndInit has run, in the reverse order of
                // the BeginInit calls.
                return root;
            }
        }
    }
}

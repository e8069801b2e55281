/*
 * Builds the control trees for four slider-related templates. Three produce a Grid holding a wide
 * "FocusTarget" Border under a "TrackBackground" Border, differing in how the track is sized,
 * colored and faded; the fourth produces a lone thumb Border. Each Build creates a XamlIlContext
 * over SharedResources.Singleton and the axaml resource URI, pushes each container onto the
 * context's parent stack while its properties are set, and pops in reverse before returning the
 * root. StaticResource lookups resolve once at build time and go through small nested setter
 * classes; DynamicResource lookups return bindings that keep following the resource.
 */
#pragma warning disable 1591

namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class ExportPartRecordingSliderStyles
    {
        /// <summary>
        /// Horizontal track: the track is centered vertically with a height from ThumbHeight, a
        /// 3-unit inset on each side, and a 1-unit border whose brush follows SliderTickBarFill.
        /// </summary>
        private class FocusedTrackBuilder
        {
            /// <summary>
            /// Returns the finished Grid typed as object; prov may be null, in which case the
            /// context is built without a root object.
            /// </summary>
            public static global::System.Object Build(global::System.IServiceProvider prov)
            {
                // The resource extensions below resolve through this context, so it must exist
                // before any child is created.
                var ctx = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new global::System.Object[] { SharedResources.Singleton }, "avares://ZenbeTra.Controls/ExportRecording/ExportPartRecordingSlider.axaml");
                // The cast to Styles throws InvalidCastException if the provider's root object is
                // any other type.
                if (prov != null && prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) is global::Avalonia.Markup.Xaml.IRootObjectProvider rootProvider)
                {
                    ctx.RootObject = (global::Avalonia.Styling.Styles)rootProvider.RootObject;
                }
                var grid = new global::Avalonia.Controls.Grid();
                // The Grid is recorded as the tree under construction before its children are
                // made.
                ctx.IntermediateRoot = grid;
                ((global::System.ComponentModel.ISupportInitialize)grid).BeginInit();
                // Makes the grid the current parent; both PushParent calls in this method are
                // undone by the two PopParent calls near the end, innermost first.
                ctx.PushParent(grid);

                var focusTarget = new global::Avalonia.Controls.Border();
                ((global::System.ComponentModel.ISupportInitialize)focusTarget).BeginInit();
                // Added before TrackBackground, so it draws beneath it in the shared cell.
                grid.Children.Add(focusTarget);
                focusTarget.Name = "FocusTarget";
                // Registered under the same string assigned to Name so a lookup by name in this
                // scope finds the border; keep the two strings in step.
                ctx.AvaloniaNameScope.Register("FocusTarget", focusTarget);
                // Thickness order is left, top, right, bottom, so this border reaches 10 units
                // above and 10 below its cell while matching it horizontally. Template priority
                // lets a local value on the element override it.
                focusTarget.SetValue<global::Avalonia.Thickness>(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0.0D, -10.0D, 0.0D, -10.0D), global::Avalonia.Data.BindingPriority.Template);
                // Uses the same fixed color value that TrackBackground receives below.
                focusTarget.SetValue<global::Avalonia.Media.IBrush>(global::Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215U), global::Avalonia.Data.BindingPriority.Template);
                ((global::System.ComponentModel.ISupportInitialize)focusTarget).EndInit();

                var trackBackground = new global::Avalonia.Controls.Border();
                ((global::System.ComponentModel.ISupportInitialize)trackBackground).BeginInit();
                grid.Children.Add(trackBackground);
                // TrackBackground becomes the current parent while its resources are resolved.
                ctx.PushParent(trackBackground);
                trackBackground.Name = "TrackBackground";
                ctx.AvaloniaNameScope.Register("TrackBackground", trackBackground);

                // The extension reads this target property during ProvideValue; it is reset to
                // null right after so the next lookup does not see a stale target.
                ctx.ProvideTargetProperty = global::Avalonia.Layout.Layoutable.HeightProperty;
                // Resolved once here. The result may be a plain value or an IBinding, hence the
                // object type and the helper that sorts them.
                global::System.Object thumbHeight = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ThumbHeight").ProvideValue(ctx);
                ctx.ProvideTargetProperty = null;
                // Example: if ThumbHeight resolves to a boxed 24.0, SetHeight writes Height 24 at
                // Template priority. A null result throws instead.
                HeightSetters.SetHeight(trackBackground, global::Avalonia.Data.BindingPriority.Template, thumbHeight);

                // 3-unit insets left and right with no vertical margin. Together with the centered
                // alignment, the fixed height sits in the middle of the taller grid.
                trackBackground.SetValue<global::Avalonia.Thickness>(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(3.0D, 0.0D, 3.0D, 0.0D), global::Avalonia.Data.BindingPriority.Template);
                trackBackground.SetValue<global::Avalonia.Layout.VerticalAlignment>(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                trackBackground.SetValue<global::Avalonia.Media.IBrush>(global::Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215U), global::Avalonia.Data.BindingPriority.Template);

                ctx.ProvideTargetProperty = global::Avalonia.Controls.Border.BorderBrushProperty;
                // DynamicResource yields an IBinding rather than a value, so the border brush
                // follows later changes to SliderTickBarFill.
                global::Avalonia.Data.IBinding borderBrush = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderTickBarFill").ProvideValue(ctx);
                ctx.ProvideTargetProperty = null;
                // Bind takes no priority argument here, unlike the SetValue calls around it.
                global::Avalonia.AvaloniaObjectExtensions.Bind(trackBackground, global::Avalonia.Controls.Border.BorderBrushProperty, borderBrush);

                // Uniform 1-unit border on all four sides, drawn with the brush bound above.
                trackBackground.SetValue<global::Avalonia.Thickness>(global::Avalonia.Controls.Border.BorderThicknessProperty, new global::Avalonia.Thickness(1.0D, 1.0D, 1.0D, 1.0D), global::Avalonia.Data.BindingPriority.Template);

                ctx.ProvideTargetProperty = global::Avalonia.Controls.Border.CornerRadiusProperty;
                // Corner radius is bound the same way and follows ControlCornerRadius when it
                // changes.
                global::Avalonia.Data.IBinding cornerRadius = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ControlCornerRadius").ProvideValue(ctx);
                ctx.ProvideTargetProperty = null;
                global::Avalonia.AvaloniaObjectExtensions.Bind(trackBackground, global::Avalonia.Controls.Border.CornerRadiusProperty, cornerRadius);

                // Pops TrackBackground before ending its initialization, then pops the grid. This
                // leaves the parent stack as it was before Build.
                ctx.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)trackBackground).EndInit();
                ctx.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)grid).EndInit();
                // The caller receives the root with both named children already attached and
                // initialized.
                return grid;
            }

            /// <summary>
            /// Turns the object returned by a static lookup into a Height assignment on the given
            /// element.
            /// </summary>
            private class HeightSetters
            {
                /// <summary>
                /// IBinding is bound, ignoring priority; a boxed double is set at the given
                /// priority; null throws NullReferenceException; any other type throws
                /// InvalidCastException. A boxed int 24 is not a double, so it takes the
                /// InvalidCastException path.
                /// </summary>
                public static void SetHeight(global::Avalonia.Layout.Layoutable obj, global::Avalonia.Data.BindingPriority priority, global::System.Object val)
                {
                    if (val is global::Avalonia.Data.IBinding binding)
                    {
                        global::Avalonia.AvaloniaObjectExtensions.Bind(obj, global::Avalonia.Layout.Layoutable.HeightProperty, binding);
                    }
                    else if (val is double height)
                    {
                        obj.SetValue<global::System.Double>(global::Avalonia.Layout.Layoutable.HeightProperty, height, priority);
                    }
                    else if (val == null)
                    {
                        throw new global::System.NullReferenceException();
                    }
                    else
                    {
                        throw new global::System.InvalidCastException();
                    }
                }
            }
        }

        /// <summary>
        /// Same two-border layout as the focused variant, but the track has no margin or border. It
        /// takes its background from CalendarSelectedHighColor and is drawn at 0.8 opacity.
        /// </summary>
        private class OpacityTrackBuilder
        {
            /// <summary>
            /// Follows the same context setup, push/pop order and return as the focused variant.
            /// </summary>
            public static global::System.Object Build(global::System.IServiceProvider prov)
            {
                var ctx = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new global::System.Object[] { SharedResources.Singleton }, "avares://ZenbeTra.Controls/ExportRecording/ExportPartRecordingSlider.axaml");
                if (prov != null && prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) is global::Avalonia.Markup.Xaml.IRootObjectProvider rootProvider)
                {
                    ctx.RootObject = (global::Avalonia.Styling.Styles)rootProvider.RootObject;
                }
                var grid = new global::Avalonia.Controls.Grid();
                ctx.IntermediateRoot = grid;
                ((global::System.ComponentModel.ISupportInitialize)grid).BeginInit();
                ctx.PushParent(grid);

                var focusTarget = new global::Avalonia.Controls.Border();
                ((global::System.ComponentModel.ISupportInitialize)focusTarget).BeginInit();
                grid.Children.Add(focusTarget);
                focusTarget.Name = "FocusTarget";
                ctx.AvaloniaNameScope.Register("FocusTarget", focusTarget);
                // Same 10-unit vertical overhang as the focused variant's FocusTarget.
                focusTarget.SetValue<global::Avalonia.Thickness>(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0.0D, -10.0D, 0.0D, -10.0D), global::Avalonia.Data.BindingPriority.Template);
                focusTarget.SetValue<global::Avalonia.Media.IBrush>(global::Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215U), global::Avalonia.Data.BindingPriority.Template);
                ((global::System.ComponentModel.ISupportInitialize)focusTarget).EndInit();

                var trackBackground = new global::Avalonia.Controls.Border();
                ((global::System.ComponentModel.ISupportInitialize)trackBackground).BeginInit();
                grid.Children.Add(trackBackground);
                ctx.PushParent(trackBackground);
                trackBackground.Name = "TrackBackground";
                ctx.AvaloniaNameScope.Register("TrackBackground", trackBackground);

                ctx.ProvideTargetProperty = global::Avalonia.Layout.Layoutable.HeightProperty;
                global::System.Object thumbHeight = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ThumbHeight").ProvideValue(ctx);
                ctx.ProvideTargetProperty = null;
                // Same height dispatch as in the focused variant, through this class's own helper.
                HeightBrushSetters.SetHeight(trackBackground, global::Avalonia.Data.BindingPriority.Template, thumbHeight);

                // Only vertical alignment is set. With no margin, the track spans the full grid
                // width.
                trackBackground.SetValue<global::Avalonia.Layout.VerticalAlignment>(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center, global::Avalonia.Data.BindingPriority.Template);

                ctx.ProvideTargetProperty = global::Avalonia.Controls.Border.BackgroundProperty;
                // A static lookup, resolved once. A later change to CalendarSelectedHighColor does
                // not reach this border.
                global::System.Object background = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("CalendarSelectedHighColor").ProvideValue(ctx);
                ctx.ProvideTargetProperty = null;
                // An IBrush is assigned and null clears the background. A value of any other type,
                // such as a Color, throws InvalidCastException.
                HeightBrushSetters.SetBackground(trackBackground, global::Avalonia.Data.BindingPriority.Template, background);

                ctx.ProvideTargetProperty = global::Avalonia.Controls.Border.CornerRadiusProperty;
                global::Avalonia.Data.IBinding cornerRadius = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ControlCornerRadius").ProvideValue(ctx);
                ctx.ProvideTargetProperty = null;
                global::Avalonia.AvaloniaObjectExtensions.Bind(trackBackground, global::Avalonia.Controls.Border.CornerRadiusProperty, cornerRadius);

                // 0.8 makes the track 80% opaque. Opacity applies to the border and anything drawn
                // inside it, and FocusTarget is unaffected.
                trackBackground.SetValue<global::System.Double>(global::Avalonia.Visual.OpacityProperty, 0.8D, global::Avalonia.Data.BindingPriority.Template);

                ctx.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)trackBackground).EndInit();
                ctx.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)grid).EndInit();
                return grid;
            }

            /// <summary>
            /// Holds the static-lookup helpers used by the opacity variant, for Height and
            /// Background.
            /// </summary>
            private class HeightBrushSetters
            {
                /// <summary>
                /// Same rules as HeightSetters.SetHeight: bind, set a double, throw on null or on
                /// any other type.
                /// </summary>
                public static void SetHeight(global::Avalonia.Layout.Layoutable obj, global::Avalonia.Data.BindingPriority priority, global::System.Object val)
                {
                    if (val is global::Avalonia.Data.IBinding binding)
                    {
                        global::Avalonia.AvaloniaObjectExtensions.Bind(obj, global::Avalonia.Layout.Layoutable.HeightProperty, binding);
                    }
                    else if (val is double height)
                    {
                        obj.SetValue<global::System.Double>(global::Avalonia.Layout.Layoutable.HeightProperty, height, priority);
                    }
                    else if (val == null)
                    {
                        throw new global::System.NullReferenceException();
                    }
                    else
                    {
                        throw new global::System.InvalidCastException();
                    }
                }

                /// <summary>
                /// Unlike the size helpers, null is accepted and written as a null brush at the
                /// given priority rather than throwing. IBinding is bound without priority, and an
                /// IBrush is set at the given priority.
                /// </summary>
                public static void SetBackground(global::Avalonia.Controls.Border obj, global::Avalonia.Data.BindingPriority priority, global::System.Object val)
                {
                    if (val is global::Avalonia.Data.IBinding binding)
                    {
                        global::Avalonia.AvaloniaObjectExtensions.Bind(obj, global::Avalonia.Controls.Border.BackgroundProperty, binding);
                    }
                    else if (val is global::Avalonia.Media.IBrush brush)
                    {
                        obj.SetValue<global::Avalonia.Media.IBrush>(global::Avalonia.Controls.Border.BackgroundProperty, brush, priority);
                    }
                    else if (val == null)
                    {
                        obj.SetValue<global::Avalonia.Media.IBrush>(global::Avalonia.Controls.Border.BackgroundProperty, null, priority);
                    }
                    else
                    {
                        throw new global::System.InvalidCastException();
                    }
                }
            }
        }

        /// <summary>
        /// Vertical track: the width is bound to SliderTrackThemeHeight and the track is centered
        /// horizontally. No height is set, so it stretches to the grid's height.
        /// </summary>
        private class WidthTrackBuilder
        {
            /// <summary>
            /// Uses no static lookups, so no setter helper class is needed. Every resource here is
            /// a DynamicResource binding or a TemplateBinding.
            /// </summary>
            public static global::System.Object Build(global::System.IServiceProvider prov)
            {
                var ctx = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new global::System.Object[] { SharedResources.Singleton }, "avares://ZenbeTra.Controls/ExportRecording/ExportPartRecordingSlider.axaml");
                if (prov != null && prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) is global::Avalonia.Markup.Xaml.IRootObjectProvider rootProvider)
                {
                    ctx.RootObject = (global::Avalonia.Styling.Styles)rootProvider.RootObject;
                }
                var grid = new global::Avalonia.Controls.Grid();
                ctx.IntermediateRoot = grid;
                ((global::System.ComponentModel.ISupportInitialize)grid).BeginInit();
                ctx.PushParent(grid);

                var focusTarget = new global::Avalonia.Controls.Border();
                ((global::System.ComponentModel.ISupportInitialize)focusTarget).BeginInit();
                grid.Children.Add(focusTarget);
                focusTarget.Name = "FocusTarget";
                ctx.AvaloniaNameScope.Register("FocusTarget", focusTarget);
                // Same vertical overhang as the other variants, although this track runs
                // vertically.
                focusTarget.SetValue<global::Avalonia.Thickness>(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0.0D, -10.0D, 0.0D, -10.0D), global::Avalonia.Data.BindingPriority.Template);
                focusTarget.SetValue<global::Avalonia.Media.IBrush>(global::Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215U), global::Avalonia.Data.BindingPriority.Template);
                ((global::System.ComponentModel.ISupportInitialize)focusTarget).EndInit();

                var trackBackground = new global::Avalonia.Controls.Border();
                ((global::System.ComponentModel.ISupportInitialize)trackBackground).BeginInit();
                grid.Children.Add(trackBackground);
                ctx.PushParent(trackBackground);
                trackBackground.Name = "TrackBackground";
                ctx.AvaloniaNameScope.Register("TrackBackground", trackBackground);

                ctx.ProvideTargetProperty = global::Avalonia.Layout.Layoutable.WidthProperty;
                global::Avalonia.Data.IBinding trackWidth = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SliderTrackThemeHeight").ProvideValue(ctx);
                ctx.ProvideTargetProperty = null;
                // Width is bound, not set, so it follows later changes to SliderTrackThemeHeight.
                global::Avalonia.AvaloniaObjectExtensions.Bind(trackBackground, global::Avalonia.Layout.Layoutable.WidthProperty, trackWidth);

                trackBackground.SetValue<global::Avalonia.Layout.HorizontalAlignment>(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                // The TemplateBinding makes the track's Background follow the Background of the
                // templated control this tree is applied to. This variant has no fixed or resource
                // color of its own.
                global::Avalonia.AvaloniaObjectExtensions.Bind(trackBackground, global::Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue());

                ctx.ProvideTargetProperty = global::Avalonia.Controls.Border.CornerRadiusProperty;
                global::Avalonia.Data.IBinding cornerRadius = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ControlCornerRadius").ProvideValue(ctx);
                ctx.ProvideTargetProperty = null;
                // Corner radius follows ControlCornerRadius, as in the other track variants.
                global::Avalonia.AvaloniaObjectExtensions.Bind(trackBackground, global::Avalonia.Controls.Border.CornerRadiusProperty, cornerRadius);

                ctx.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)trackBackground).EndInit();
                ctx.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)grid).EndInit();
                return grid;
            }
        }

        /// <summary>
        /// Builds a single Border with no Grid or named parts. Its size comes from ThumbWidth and
        /// ThumbHeight, its background from ThemeBackgroundBrush, and its right-hand corners are
        /// rounded.
        /// </summary>
        private class ThumbBorderBuilder
        {
            /// <summary>
            /// Only the thumb itself is pushed, so a single PopParent balances the stack before
            /// return.
            /// </summary>
            public static global::System.Object Build(global::System.IServiceProvider prov)
            {
                var ctx = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new global::System.Object[] { SharedResources.Singleton }, "avares://ZenbeTra.Controls/ExportRecording/ExportPartRecordingSlider.axaml");
                if (prov != null && prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) is global::Avalonia.Markup.Xaml.IRootObjectProvider rootProvider)
                {
                    ctx.RootObject = (global::Avalonia.Styling.Styles)rootProvider.RootObject;
                }
                var thumb = new global::Avalonia.Controls.Border();
                // The Border is itself the root, so it is both the intermediate root and the
                // returned object.
                ctx.IntermediateRoot = thumb;
                ((global::System.ComponentModel.ISupportInitialize)thumb).BeginInit();
                ctx.PushParent(thumb);

                ctx.ProvideTargetProperty = global::Avalonia.Layout.Layoutable.WidthProperty;
                global::System.Object thumbWidth = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ThumbWidth").ProvideValue(ctx);
                ctx.ProvideTargetProperty = null;
                // ThumbWidth and ThumbHeight are static lookups. A null or non-double result for
                // either throws before the border is returned.
                ThumbSetters.SetWidth(thumb, global::Avalonia.Data.BindingPriority.Template, thumbWidth);

                ctx.ProvideTargetProperty = global::Avalonia.Layout.Layoutable.HeightProperty;
                global::System.Object thumbHeight = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ThumbHeight").ProvideValue(ctx);
                ctx.ProvideTargetProperty = null;
                ThumbSetters.SetHeight(thumb, global::Avalonia.Data.BindingPriority.Template, thumbHeight);

                // An explicit zero margin at Template priority, so a Style-priority margin from
                // elsewhere does not apply while this value stands.
                thumb.SetValue<global::Avalonia.Thickness>(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0.0D, 0.0D, 0.0D, 0.0D), global::Avalonia.Data.BindingPriority.Template);

                ctx.ProvideTargetProperty = global::Avalonia.Controls.Border.BackgroundProperty;
                global::System.Object background = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ThemeBackgroundBrush").ProvideValue(ctx);
                ctx.ProvideTargetProperty = null;
                // A null ThemeBackgroundBrush clears the background instead of throwing, per
                // SetBackground.
                ThumbSetters.SetBackground(thumb, global::Avalonia.Data.BindingPriority.Template, background);

                // CornerRadius order is top-left, top-right, bottom-right, bottom-left. The
                // right-hand corners get radius 4 and the left side stays square.
                thumb.SetValue<global::Avalonia.CornerRadius>(global::Avalonia.Controls.Border.CornerRadiusProperty, new global::Avalonia.CornerRadius(0.0D, 4.0D, 4.0D, 0.0D), global::Avalonia.Data.BindingPriority.Template);

                ctx.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)thumb).EndInit();
                // Initialization ends before the border is returned, so every property above is
                // applied as one batch.
                return thumb;
            }

            /// <summary>
            /// Static-lookup helpers for the thumb's Width, Height and Background, following the
            /// same type dispatch as the track helpers.
            /// </summary>
            private class ThumbSetters
            {
                /// <summary>
                /// IBinding is bound without priority and a boxed double is set at the given
                /// priority. Null throws NullReferenceException and any other type throws
                /// InvalidCastException.
                /// </summary>
                public static void SetWidth(global::Avalonia.Layout.Layoutable obj, global::Avalonia.Data.BindingPriority priority, global::System.Object val)
                {
                    if (val is global::Avalonia.Data.IBinding binding)
                    {
                        global::Avalonia.AvaloniaObjectExtensions.Bind(obj, global::Avalonia.Layout.Layoutable.WidthProperty, binding);
                    }
                    else if (val is double width)
                    {
                        obj.SetValue<global::System.Double>(global::Avalonia.Layout.Layoutable.WidthProperty, width, priority);
                    }
                    else if (val == null)
                    {
                        throw new global::System.NullReferenceException();
                    }
                    else
                    {
                        throw new global::System.InvalidCastException();
                    }
                }

                /// <summary>
                /// Identical rules to SetWidth, applied to HeightProperty.
                /// </summary>
                public static void SetHeight(global::Avalonia.Layout.Layoutable obj, global::Avalonia.Data.BindingPriority priority, global::System.Object val)
                {
                    if (val is global::Avalonia.Data.IBinding binding)
                    {
                        global::Avalonia.AvaloniaObjectExtensions.Bind(obj, global::Avalonia.Layout.Layoutable.HeightProperty, binding);
                    }
                    else if (val is double height)
                    {
                        obj.SetValue<global::System.Double>(global::Avalonia.Layout.Layoutable.HeightProperty, height, priority);
                    }
                    else if (val == null)
                    {
                        throw new global::System.NullReferenceException();
                    }
                    else
                    {
                        throw new global::System.InvalidCastException();
                    }
                }

                /// <summary>
                /// Null is written as a null brush here too, so a missing background does not stop
                /// the build.
                /// </summary>
                public static void SetBackground(global::Avalonia.Controls.Border obj, global::Avalonia.Data.BindingPriority priority, global::System.Object val)
                {
                    if (val is global::Avalonia.Data.IBinding binding)
                    {
                        global::Avalonia.AvaloniaObjectExtensions.Bind(obj, global::Avalonia.Controls.Border.BackgroundProperty, binding);
                    }
                    else if (val is global::Avalonia.Media.IBrush brush)
                    {
                        obj.SetValue<global::Avalonia.Media.IBrush>(global::Avalonia.Controls.Border.BackgroundProperty, brush, priority);
                    }
                    else if (val == null)
                    {
                        obj.SetValue<global::Avalonia.Media.IBrush>(global::Avalonia.Controls.Border.BackgroundProperty, null, priority);
                    }
                    else
                    {
                        throw new global::System.InvalidCastException();
                    }
                }
            }
        }
    }
}
#pragma warning restore 1591

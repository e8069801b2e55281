/*
 * Builds and returns a visual tree for a horizontal slider template: a DataValidationErrors root
 * wraps a border and a two-row grid that holds a header presenter, a slider container with a
 * track, and a small time label. Local helpers register element names in the supplied name scope,
 * resolve static resources, and pick margins by platform. Border, padding, direction and value
 * properties are tied to the templated control through TemplateBinding, and brushes and sizes come
 * from static or dynamic resources.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class dw
    {
        private partial class XamlClosure_45
        {
            /// <summary>
            /// The service provider may be null; then nameScope and resourceRoot are null, names
            /// are still assigned but not registered, and static lookups fall through to the
            /// application.
            /// </summary>
            public static object Build(IServiceProvider serviceProvider)
            {
                INameScope nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope;
                IResourceNode resourceRoot = (serviceProvider?.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider)?.RootObject as IResourceNode;

                // Assigns the name and registers it in the same step, then returns the element so
                // a new control can be wrapped inline.
                T Named<T>(T element, string name) where T : StyledElement
                {
                    element.Name = name;
                    nameScope?.Register(name, element);
                    return element;
                }

                // Searches the root object's resources first, using the application's current
                // theme variant, and then the application's resources. If neither has the key, it
                // returns AvaloniaProperty.UnsetValue instead of throwing.
                object FindStaticResource(string key)
                {
                    if (resourceRoot != null && resourceRoot.TryGetResource(key, Application.Current?.ActualThemeVariant, out object value))
                    {
                        return value;
                    }
                    if (Application.Current != null && Application.Current.TryFindResource(key, out value))
                    {
                        return value;
                    }
                    return AvaloniaProperty.UnsetValue;
                }

                // A resource that is itself a binding is attached with Bind, so the property keeps
                // following it instead of taking a one-time value.
                void SetStaticResource(AvaloniaObject target, AvaloniaProperty property, string key)
                {
                    object value = FindStaticResource(key);
                    if (value is IBinding binding)
                    {
                        target.Bind(property, binding);
                    }
                    else
                    {
                        target.SetValue(property, value);
                    }
                }

                // OSX is checked before Windows. On any other platform the result is
                // default(Thickness), all zero: the time border's margin is (0,-2,0,0) on OSX,
                // (0,0,0,0) on Windows and zero elsewhere.
                Thickness PlatformThickness(Thickness osx, Thickness windows)
                {
                    if (OnPlatformExtension<Thickness>.ShouldProvideOption("OSX"))
                    {
                        return osx;
                    }
                    if (OnPlatformExtension<Thickness>.ShouldProvideOption("WINDOWS"))
                    {
                        return windows;
                    }
                    return default(Thickness);
                }

                // Both track buttons are built the same way. They are not focusable, and their
                // template content comes from a deferred factory that receives the same service
                // provider as this tree.
                RepeatButton CreateTrackButton(string name, Func<IServiceProvider, object> templateBuilder)
                {
                    RepeatButton button = Named(new RepeatButton(), name);
                    button.HorizontalAlignment = HorizontalAlignment.Stretch;
                    button.VerticalAlignment = VerticalAlignment.Stretch;
                    button.Background = new ImmutableSolidColorBrush(0x00FFFFFFu);
                    button.Focusable = false;
                    button.Template = new ControlTemplate
                    {
                        Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(templateBuilder, serviceProvider)
                    };
                    return button;
                }

                DataValidationErrors errors = new DataValidationErrors();

                Border border = new Border();
                border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
                border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
                border.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));
                // The border sits inside the validation wrapper, so the element returned at the
                // end encloses the whole template.
                errors.Content = border;

                Grid grid = Named(new Grid(), "grid");
                // The templated control's Padding becomes the grid's Margin, so padding insets
                // everything below.
                grid.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                // Row 0 sizes to the header and row 1 takes the remaining height.
                grid.RowDefinitions = new RowDefinitions
                {
                    new RowDefinition(new GridLength(0, GridUnitType.Auto)),
                    new RowDefinition(new GridLength(1, GridUnitType.Star))
                };
                border.Child = grid;

                ContentPresenter headerContentPresenter = Named(new ContentPresenter(), "HeaderContentPresenter");
                Grid.SetRow(headerContentPresenter, 0);
                headerContentPresenter.Margin = new Thickness(0);
                headerContentPresenter.Bind(TextBlock.FontWeightProperty, new DynamicResourceExtension("SliderHeaderThemeFontWeight"));
                headerContentPresenter.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("SliderHeaderForeground"));
                grid.Children.Add(headerContentPresenter);

                Grid sliderContainer = Named(new Grid(), "SliderContainer");
                Grid.SetRow(sliderContainer, 1);
                // TickBars under SliderContainer bind ReservedSpace to the thumb's bounds.
                // "#PART_Track" is resolved through the name scope, which the binding holds only
                // weakly and leaves null when there is no scope.
                sliderContainer.Styles.Add(new Style(x => x.OfType<TickBar>())
                {
                    Setters =
                    {
                        new Setter(TickBar.ReservedSpaceProperty, new Binding("#PART_Track.Thumb.Bounds")
                        {
                            NameScope = nameScope != null ? new WeakReference<INameScope>(nameScope) : null
                        })
                    }
                });
                grid.Children.Add(sliderContainer);

                // The track's frame takes its background and border brushes from static resources
                // with a fixed 1-pixel border.
                Border horizontalTemplate = Named(new Border(), "HorizontalTemplate");
                SetStaticResource(horizontalTemplate, Border.BackgroundProperty, "ThemeBorderHighBrush");
                SetStaticResource(horizontalTemplate, Border.BorderBrushProperty, "ThemeBorderMidBrush");
                horizontalTemplate.BorderThickness = new Thickness(1);
                sliderContainer.Children.Add(horizontalTemplate);

                Panel panel = new Panel();
                horizontalTemplate.Child = panel;

                // The viewbox has a fixed height of 15, and Stretch.Fill scales its content to
                // fill both axes.
                Viewbox viewbox = Named(new Viewbox(), "PART_Viewbox");
                Grid.SetRow(viewbox, 1);
                viewbox.Height = 15;
                viewbox.Margin = new Thickness(6, 0, 7, 0);
                viewbox.HorizontalAlignment = HorizontalAlignment.Stretch;
                viewbox.VerticalAlignment = VerticalAlignment.Center;
                viewbox.Classes.Add("MediaPlayerSlider");
                viewbox.Stretch = Stretch.Fill;
                panel.Children.Add(viewbox);

                // Avalonia's Slider looks up the PART_Track, PART_DecreaseButton and
                // PART_IncreaseButton names in its template, so renaming them would detach the
                // track from the slider.
                Track track = Named(new Track(), "PART_Track");
                panel.Children.Add(track);
                track.Bind(Track.IsDirectionReversedProperty, new TemplateBinding(Slider.IsDirectionReversedProperty));
                track.Orientation = Orientation.Horizontal;
                track.DecreaseButton = CreateTrackButton("PART_DecreaseButton", XamlClosure_47.Build);
                track.IncreaseButton = CreateTrackButton("PART_IncreaseButton", XamlClosure_48.Build);

                // Width and height use dynamic resources, so they follow theme resource changes at
                // run time.
                Thumb thumb = Named(new Thumb(), "thumb");
                thumb.Bind(Layoutable.WidthProperty, new DynamicResourceExtension("SliderHorizontalThumbWidth"));
                thumb.Bind(Layoutable.HeightProperty, new DynamicResourceExtension("SliderHorizontalThumbHeight"));
                thumb.Margin = new Thickness(0);
                thumb.Padding = new Thickness(0);
                thumb.Classes.Add("SliderThumbMediaPlayerStyle");
                // The thumb's Value follows the templated control's Value.
                thumb.Bind(RangeBase.ValueProperty, new TemplateBinding(RangeBase.ValueProperty));
                track.Thumb = thumb;

                // This border shares row 1 with SliderContainer and is pinned top-left, so it
                // overlays the track area rather than taking its own row.
                Border timeBorder = Named(new Border(), "border");
                Grid.SetRow(timeBorder, 1);
                // Padding is (2,2,2,2) on OSX and (2,0,2,0) on Windows.
                timeBorder.Padding = PlatformThickness(new Thickness(2, 2, 2, 2), new Thickness(2, 0, 2, 0));
                timeBorder.HorizontalAlignment = HorizontalAlignment.Left;
                timeBorder.VerticalAlignment = VerticalAlignment.Top;
                timeBorder.Margin = PlatformThickness(new Thickness(0, -2, 0, 0), new Thickness(0, 0, 0, 0));
                SetStaticResource(timeBorder, Border.BackgroundProperty, "ThemeBackgroundBrush");
                timeBorder.CornerRadius = new CornerRadius(2, 2, 2, 2);
                grid.Children.Add(timeBorder);

                TextBlock textBlock = new TextBlock();
                textBlock.Margin = PlatformThickness(new Thickness(0, 1, 0, 0), new Thickness(0, 0, 0, 0));
                // The name is registered after the margin is set; Named only assigns the name and
                // registers it, so the order does not change the result.
                Named(textBlock, "Part_TextBlock");
                textBlock.FontSize = 10;
                SetStaticResource(textBlock, TextBlock.ForegroundProperty, "FontBrush");
                // The text starts at "00:00:00" with a 10-point font until something else sets it.
                textBlock.Text = "00:00:00";
                timeBorder.Child = textBlock;

                // The validation wrapper is the root of the built tree.
                return errors;
            }
        }
    }
}

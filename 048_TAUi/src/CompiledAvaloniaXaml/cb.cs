/*
 * Fills a Styles collection with control styles: a templated HyperlinkButton, an endlessly
 * spinning Svg carrying the rotate class, Filled and Outlined button variants, and a TextBox style
 * with an IsError variant. The entry method pw builds each style in turn and appends it to the
 * root, while the helpers supply selectors, per-state sub-styles, resource-bound setters and
 * animation keyframes. All of them share one XamlIl context whose parent stack must stay balanced:
 * every push made by BeginStyle or DynamicSetter is matched by a PopParent, so each resource
 * lookup is made with the right enclosing style and setter.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public partial class cb
    {
        /// <summary>
        /// ARGB values for ImmutableSolidColorBrush: alpha 0xFF gives solid white, while alpha 0x00
        /// gives a fully transparent brush for backgrounds that should show what lies beneath.
        /// </summary>
        private const uint OpaqueWhite = 0xFFFFFFFF;
        private const uint TransparentWhite = 0x00FFFFFF;

        /// <summary>
        /// Styles are appended in the order written here, and in Avalonia a later matching style
        /// overrides an earlier one, which is why the IsError TextBox style follows the plain
        /// TextBox style.
        /// </summary>
        public static unsafe void pw(IServiceProvider serviceProvider, Styles root)
        {
            var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { cb.ce.Singleton }, "avares://BelsaNia/Styles/CustomStyles.axaml");
            context.RootObject = root;
            context.IntermediateRoot = root;
            // The root sits at the bottom of the parent stack and is popped only at the end, just
            // before the name scope is completed.
            context.PushParent(root);

            var hyperlink = BeginStyle(context, Selectors.OfType(null, typeof(HyperlinkButton)));
            hyperlink.Add(DynamicSetter(context, TemplatedControl.ForegroundProperty, "Active"));
            hyperlink.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(0, 0, 0, 0)));
            // The template content is not built here; the factory defers it to
            // XamlClosure_2.Build_1, passed as a function pointer together with this context, and
            // runs it when a control applies the template.
            hyperlink.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&XamlClosure_2.Build_1, context)
            }));
            var hyperlinkHover = BeginStyle(context, TemplatePart(":pointerover", typeof(ContentPresenter)));
            hyperlinkHover.Add(DynamicSetter(context, ContentPresenter.ForegroundProperty, "Active"));
            // The first pop closes the hover style and the second closes the hyperlink style,
            // leaving the root on top again before the next style begins.
            context.PopParent();
            hyperlink.Add(hyperlinkHover);
            context.PopParent();
            root.Add(hyperlink);

            // This style holds only fixed values and no resource lookups, so it is created
            // directly rather than through BeginStyle and is never pushed onto the parent stack.
            var rotate = new Style { Selector = Selectors.Class(Selectors.OfType(null, typeof(global::Avalonia.Svg.Skia.Svg)), "rotate") };
            var spin = new Animation { Duration = TimeSpan.FromSeconds(2), IterationCount = IterationCount.Parse("INFINITE") };
            spin.Children.Add(AngleKeyFrame("0%", 0.0));
            spin.Children.Add(AngleKeyFrame("100%", 360.0));
            rotate.Animations.Add(spin);
            // The keyframes animate the angle of this transform; the centre (32, 32) is in the
            // Svg's own coordinates, so the spin turns around its middle only when it measures 64
            // by 64.
            rotate.Add(new Setter(Visual.RenderTransformProperty, new RotateTransform { CenterX = 32.0, CenterY = 32.0 }));
            root.Add(rotate);

            var filled = BeginStyle(context, Selectors.Class(Selectors.OfType(null, typeof(Button)), "Filled"));
            filled.Add(DynamicSetter(context, TemplatedControl.BackgroundProperty, "Active"));
            filled.Add(new Setter(TemplatedControl.ForegroundProperty, new ImmutableSolidColorBrush(OpaqueWhite)));
            filled.Add(new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(6, 6, 6, 6)));
            filled.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(24, 15, 24, 15)));
            filled.Add(new Setter(TemplatedControl.FontSizeProperty, 18.0));
            // Hover and pressed get the identical sub-style, so pressing shows no change beyond
            // the hover colours.
            filled.Add(FilledStateStyle(context, ":pointerover"));
            filled.Add(FilledStateStyle(context, ":pressed"));
            context.PopParent();
            root.Add(filled);

            var outlined = BeginStyle(context, Selectors.Class(Selectors.OfType(null, typeof(Button)), "Outlined"));
            outlined.Add(new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(TransparentWhite)));
            outlined.Add(DynamicSetter(context, TemplatedControl.ForegroundProperty, "Active"));
            outlined.Add(DynamicSetter(context, TemplatedControl.BorderBrushProperty, "Active"));
            outlined.Add(new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(6, 6, 6, 6)));
            outlined.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(24, 15, 24, 15)));
            outlined.Add(new Setter(TemplatedControl.FontSizeProperty, 18.0));
            outlined.Add(OutlinedStateStyle(context, ":pointerover"));
            outlined.Add(OutlinedStateStyle(context, ":pressed"));
            context.PopParent();
            root.Add(outlined);

            var textBox = BeginStyle(context, Selectors.OfType(null, typeof(TextBox)));
            textBox.Add(new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(TransparentWhite)));
            textBox.Add(DynamicSetter(context, TemplatedControl.BorderBrushProperty, "Text"));
            textBox.Add(new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(8, 8, 8, 8)));
            textBox.Add(new Setter(TemplatedControl.FontSizeProperty, 16.0));
            textBox.Add(new Setter(TextBox.TextAlignmentProperty, TextAlignment.Left));
            textBox.Add(new Setter(TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Center));
            textBox.Add(DynamicSetter(context, TemplatedControl.ForegroundProperty, "Text"));
            textBox.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(16, 16, 16, 16)));
            // Hover and focus both switch the template's Border to the Active border brush.
            textBox.Add(TextBoxBorderStateStyle(context, ":pointerover"));
            textBox.Add(TextBoxBorderStateStyle(context, ":focus"));
            context.PopParent();
            root.Add(textBox);

            // A TextBox with the IsError class matches both this style and the plain TextBox
            // style, so it keeps all the settings above and only its border brush, including under
            // hover and focus, becomes the Error resource.
            var errorTextBox = BeginStyle(context, Selectors.Class(Selectors.OfType(null, typeof(TextBox)), "IsError"));
            errorTextBox.Add(DynamicSetter(context, TemplatedControl.BorderBrushProperty, "Error"));
            errorTextBox.Add(ErrorBorderStateStyle(context, ":pointerover"));
            errorTextBox.Add(ErrorBorderStateStyle(context, ":focus"));
            context.PopParent();
            root.Add(errorTextBox);

            context.PopParent();
            // Runs once the stack is back to empty, after every style has been built and added.
            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Each state helper pushes its style while the setters are created and pops it before
        /// returning, so the caller receives a closed style to add to the still-open parent style.
        /// </summary>
        private static Style FilledStateStyle(XamlIlContext.Context<Styles> context, string pseudoClass)
        {
            var style = BeginStyle(context, TemplatePart(pseudoClass, typeof(ContentPresenter)));
            style.Add(DynamicSetter(context, ContentPresenter.BackgroundProperty, "ActiveFocus"));
            style.Add(new Setter(ContentPresenter.ForegroundProperty, new ImmutableSolidColorBrush(OpaqueWhite)));
            style.Add(DynamicSetter(context, ContentPresenter.BorderBrushProperty, "ActiveFocus"));
            style.Add(new Setter(ContentPresenter.CornerRadiusProperty, new CornerRadius(6, 6, 6, 6)));
            context.PopParent();
            return style;
        }

        private static Style OutlinedStateStyle(XamlIlContext.Context<Styles> context, string pseudoClass)
        {
            var style = BeginStyle(context, TemplatePart(pseudoClass, typeof(ContentPresenter)));
            style.Add(DynamicSetter(context, ContentPresenter.BackgroundProperty, "ActiveTransparent"));
            style.Add(DynamicSetter(context, ContentPresenter.ForegroundProperty, "Active"));
            style.Add(DynamicSetter(context, ContentPresenter.BorderBrushProperty, "Active"));
            style.Add(new Setter(ContentPresenter.CornerRadiusProperty, new CornerRadius(6, 6, 6, 6)));
            context.PopParent();
            return style;
        }

        private static Style TextBoxBorderStateStyle(XamlIlContext.Context<Styles> context, string pseudoClass)
        {
            var style = BeginStyle(context, TemplatePart(pseudoClass, typeof(Border)));
            style.Add(DynamicSetter(context, Border.BackgroundProperty, "Background"));
            style.Add(DynamicSetter(context, Border.BorderBrushProperty, "Active"));
            style.Add(new Setter(Border.CornerRadiusProperty, new CornerRadius(8, 8, 8, 8)));
            context.PopParent();
            return style;
        }

        private static Style ErrorBorderStateStyle(XamlIlContext.Context<Styles> context, string pseudoClass)
        {
            var style = BeginStyle(context, TemplatePart(pseudoClass, typeof(Border)));
            style.Add(DynamicSetter(context, Border.BorderBrushProperty, "Error"));
            context.PopParent();
            return style;
        }

        /// <summary>
        /// Leaves the new style on top of the parent stack; the caller must pop it once all its
        /// setters and sub-styles have been added.
        /// </summary>
        private static Style BeginStyle(XamlIlContext.Context<Styles> context, Selector selector)
        {
            var style = new Style();
            context.PushParent(style);
            style.Selector = selector;
            return style;
        }

        /// <summary>
        /// Targets a part inside the template of the styled control while that control is in the
        /// given state; for example, ":pressed" with ContentPresenter yields the selector ^:pressed
        /// /template/ ContentPresenter.
        /// </summary>
        private static Selector TemplatePart(string pseudoClass, Type partType)
        {
            return Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), pseudoClass)), partType);
        }

        /// <summary>
        /// The setter is pushed so the dynamic resource can see it as its parent, and popped before
        /// returning; the value is a binding that looks the key up at runtime, so it follows later
        /// changes to the resource.
        /// </summary>
        private static Setter DynamicSetter(XamlIlContext.Context<Styles> context, AvaloniaProperty property, string resourceKey)
        {
            var setter = new Setter();
            context.PushParent(setter);
            setter.Property = property;
            var resource = new DynamicResourceExtension(resourceKey);
            // The target property is set only for this one ProvideValue call and cleared straight
            // after, so no later extension reads a stale target.
            context.ProvideTargetProperty = XamlIlHelpers.pr();
            var binding = resource.ProvideValue(context);
            context.ProvideTargetProperty = null;
            setter.Value = binding;
            context.PopParent();
            return setter;
        }

        private static KeyFrame AngleKeyFrame(string cue, double angle)
        {
            // Cue.Parse reads the percentage as a fraction of one iteration, so "0%" and "100%"
            // mark the start and end of each 2-second turn, sweeping the angle from 0 to 360
            // degrees.
            var frame = new KeyFrame { Cue = Cue.Parse(cue, CultureInfo.InvariantCulture) };
            frame.Setters.Add(new Setter(RotateTransform.AngleProperty, angle));
            return frame;
        }
    }
}

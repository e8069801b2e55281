/*
 * Builds the visual tree for a collapsible noise-reduction panel in one pass and returns its root
 * Expander. The header row holds a localized title, an on/off toggle and an expand button, each
 * with a tooltip. The body holds a tick bar above a five-position slider. Most values flow in from
 * the templated NoiseReductionControl through template bindings, while IsExpanded and
 * NoiseReductionValue also flow back out through two-way bindings. Every element follows the same
 * order (BeginInit, attach to its parent, optional PushParent, set properties, matching PopParent,
 * then EndInit), and the shared context's parent stack must end balanced.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using ZenbeTra.Controls;
using ZenbeTra.Controls.Sliders;
using ZenbeTra.Localization;

namespace CompiledAvaloniaXaml
{
    public partial class dw
    {
        private partial class XamlClosure_56
        {
            /// <summary>
            /// Takes an optional service provider and returns the finished Expander; nothing here
            /// keeps a reference to the tree, so each call builds a fresh, independent copy.
            /// </summary>
            public static object Build(IServiceProvider serviceProvider)
            {
                // The context is passed to every ProvideValue(context) call below, so its parent
                // stack, name scope and ProvideTargetProperty must be in the expected state at
                // each of those calls.
                var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { dw.ey.Singleton }, "avares://ZenbeTra.Controls/NoiseReductionControl.axaml");
                // RootObject is filled in only when a provider is given and it offers
                // IRootObjectProvider; with a null provider or a missing service the build goes on
                // without one. If the provider's root object is not a Styles instance, the cast
                // throws.
                if (serviceProvider != null)
                {
                    object rootProvider = serviceProvider.GetService(typeof(IRootObjectProvider));
                    if (rootProvider != null)
                    {
                        context.RootObject = (Styles)((IRootObjectProvider)rootProvider).RootObject;
                    }
                }

                // The Expander is both the return value and the context's intermediate root, and
                // it is recorded there before any child is created.
                var expander = new Expander();
                context.IntermediateRoot = expander;
                ((ISupportInitialize)expander).BeginInit();
                // Pushed here and popped just before its EndInit at the very end, so it stays the
                // outermost parent for the whole build.
                context.PushParent(expander);
                // The element is registered under the same string as its Name; the '#Name' paths
                // in the reflection bindings below, such as '#Part_ToggleButton' and
                // '#PART_Slider', look elements up by these registered names.
                expander.Name = "PART_Expander";
                context.AvaloniaNameScope.Register("PART_Expander", expander);
                // Height, MaxHeight and Margin follow the templated control, so sizing set on the
                // NoiseReductionControl applies to the Expander itself.
                AvaloniaObjectExtensions.Bind(expander, Layoutable.HeightProperty, (IBinding)new TemplateBinding(Layoutable.HeightProperty).ProvideValue(), null);
                AvaloniaObjectExtensions.Bind(expander, Layoutable.MaxHeightProperty, (IBinding)new TemplateBinding(Layoutable.MaxHeightProperty).ProvideValue(), null);
                AvaloniaObjectExtensions.Bind(expander, Layoutable.MarginProperty, (IBinding)new TemplateBinding(Layoutable.MarginProperty).ProvideValue(), null);
                // Fixed values are written at TemplatedParent priority rather than as plain local
                // values, and the same holds for every SetValue in this tree.
                expander.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.TemplatedParent);
                expander.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top, BindingPriority.TemplatedParent);
                // ProvideTargetProperty is set only for the length of one ProvideValue call and
                // cleared right after. The same set, call, clear triple wraps every context-taking
                // extension below, so none of them sees a stale target.
                context.ProvideTargetProperty = TemplatedControl.BackgroundProperty;
                object expanderBackground = new StaticResourceExtension("ExpanderBackgroundBrush2").ProvideValue(context);
                context.ProvideTargetProperty = null;
                // The brush is looked up once as a static resource. It is then handed to a setter
                // together with the element and priority, rather than assigned through SetValue.
                dw.XamlClosure_56.DynamicSetters_57.DynamicSetter_1(expander, BindingPriority.TemplatedParent, expanderBackground);
                AvaloniaObjectExtensions.Bind(expander, TemplatedControl.BorderBrushProperty, (IBinding)new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue(), null);
                AvaloniaObjectExtensions.Bind(expander, TemplatedControl.BorderThicknessProperty, (IBinding)new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
                expander.Classes.Add("FileView");
                context.ProvideTargetProperty = InputElement.IsEnabledProperty;
                // The Expander's enabled state mirrors the toggle button's IsEnabled, looked up by
                // name. The toggle button is only created and registered further down, after this
                // binding object already exists.
                Binding toggleEnabledBinding = new ReflectionBindingExtension("#Part_ToggleButton.IsEnabled").ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(expander, InputElement.IsEnabledProperty, (IBinding)toggleEnabledBinding, null);
                // TwoWay lets an expand or collapse done in the UI write back to the control's
                // IsExpanded. That property in turn drives both tooltip flags and the arrow's
                // class further down.
                AvaloniaObjectExtensions.Bind(expander, Expander.IsExpandedProperty, (IBinding)new TemplateBinding(NoiseReductionControl.IsExpandedProperty)
                {
                    Mode = BindingMode.TwoWay
                }.ProvideValue(), null);

                // The header grid becomes the Expander's Header, set at TemplatedParent priority
                // through the object-typed SetValue overload.
                var headerGrid = new Grid();
                ((ISupportInitialize)headerGrid).BeginInit();
                expander.SetValue<object>(HeaderedContentControl.HeaderProperty, headerGrid, BindingPriority.TemplatedParent);
                context.PushParent(headerGrid);
                // The four columns hold the title (Auto, column 0 by default), a Star filler, the
                // toggle panel (column 2) and the expander button (column 3). The Star column
                // takes all leftover width, which pushes the last two to the right edge.
                var headerColumns = new ColumnDefinitions();
                headerColumns.Capacity = 4;
                headerColumns.Add(new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto)));
                headerColumns.Add(new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)));
                headerColumns.Add(new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto)));
                headerColumns.Add(new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto)));
                headerGrid.ColumnDefinitions = headerColumns;

                var titleLabel = new Label();
                ((ISupportInitialize)titleLabel).BeginInit();
                headerGrid.Children.Add(titleLabel);
                context.PushParent(titleLabel);
                Thickness titleMargin;
                // The platform options are checked in order, OSX first and then WINDOWS; any other
                // platform gets default(Thickness), all zero. On OSX the title sits 8 units in
                // from the left and 4 down; on Windows it is only 8 in from the left.
                if (OnPlatformExtension<Thickness>.ShouldProvideOption("OSX"))
                    titleMargin = new Thickness(8.0, 4.0, 0.0, 0.0);
                else if (OnPlatformExtension<Thickness>.ShouldProvideOption("WINDOWS"))
                    titleMargin = new Thickness(8.0, 0.0, 0.0, 0.0);
                else
                    titleMargin = default(Thickness);
                titleLabel.SetValue(Layoutable.MarginProperty, titleMargin, BindingPriority.TemplatedParent);
                titleLabel.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.TemplatedParent);
                // The content comes from the localization extension for "Common.NoiseReduction";
                // the toggle tooltip uses the same key again as its secondary text.
                context.ProvideTargetProperty = ContentControl.ContentProperty;
                object titleText = new LocalizeExtension("Common.NoiseReduction").ProvideValue(context);
                context.ProvideTargetProperty = null;
                dw.XamlClosure_56.DynamicSetters_57.DynamicSetter_2(titleLabel, BindingPriority.TemplatedParent, titleText);
                titleLabel.SetValue(TemplatedControl.FontSizeProperty, 16.0, BindingPriority.TemplatedParent);
                titleLabel.SetValue(TemplatedControl.FontWeightProperty, FontWeight.SemiBold, BindingPriority.TemplatedParent);
                // The pop comes before EndInit, matching the push above, so headerGrid is back on
                // top for the next header child.
                context.PopParent();
                ((ISupportInitialize)titleLabel).EndInit();

                // The panel holds the toggle's tooltip and the toggle button in the same cell,
                // column 2, layered one over the other.
                var togglePanel = new Panel();
                ((ISupportInitialize)togglePanel).BeginInit();
                headerGrid.Children.Add(togglePanel);
                context.PushParent(togglePanel);
                togglePanel.SetValue(Grid.ColumnProperty, 2, BindingPriority.TemplatedParent);

                var toggleToolTip = new CustomToolTip();
                ((ISupportInitialize)toggleToolTip).BeginInit();
                togglePanel.Children.Add(toggleToolTip);
                context.PushParent(toggleToolTip);
                // IsSecondaryTip tracks the control's IsExpanded, so the flag stays in step with
                // the Expander's own state.
                AvaloniaObjectExtensions.Bind(toggleToolTip, CustomToolTip.IsSecondaryTipProperty, (IBinding)new TemplateBinding(NoiseReductionControl.IsExpandedProperty).ProvideValue(), null);
                toggleToolTip.SetValue(Popup.PlacementProperty, PlacementMode.Top, BindingPriority.TemplatedParent);
                // Two localized strings go through separate setter calls: "Common.NoiseReduction"
                // for SecondaryTip and "Tooltip.Show" for Tip. The popup opens above the panel
                // with a -8 vertical offset.
                context.ProvideTargetProperty = CustomToolTip.SecondaryTipProperty;
                object toggleSecondaryTip = new LocalizeExtension("Common.NoiseReduction").ProvideValue(context);
                context.ProvideTargetProperty = null;
                dw.XamlClosure_56.DynamicSetters_57.DynamicSetter_3(toggleToolTip, BindingPriority.TemplatedParent, toggleSecondaryTip);
                context.ProvideTargetProperty = CustomToolTip.TipProperty;
                object toggleTip = new LocalizeExtension("Tooltip.Show").ProvideValue(context);
                context.ProvideTargetProperty = null;
                dw.XamlClosure_56.DynamicSetters_57.DynamicSetter_4(toggleToolTip, BindingPriority.TemplatedParent, toggleTip);
                toggleToolTip.SetValue(Popup.VerticalOffsetProperty, -8.0, BindingPriority.TemplatedParent);
                context.PopParent();
                ((ISupportInitialize)toggleToolTip).EndInit();

                // The toggle button is never pushed onto the context stack; it and its icon use
                // only template bindings and fixed values, with no context-taking extension.
                var toggleButton = new ToggleButton();
                ((ISupportInitialize)toggleButton).BeginInit();
                togglePanel.Children.Add(toggleButton);
                toggleButton.Name = "Part_ToggleButton";
                context.AvaloniaNameScope.Register("Part_ToggleButton", toggleButton);
                toggleButton.SetValue(Layoutable.WidthProperty, 18.0, BindingPriority.TemplatedParent);
                toggleButton.SetValue(Layoutable.HeightProperty, 18.0, BindingPriority.TemplatedParent);
                toggleButton.SetValue(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center, BindingPriority.TemplatedParent);
                toggleButton.SetValue(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center, BindingPriority.TemplatedParent);
                toggleButton.Classes.Add("FontButton");
                // OneWay sends the check state from IsNoiseReduction into the button, never from
                // the button back to the control.
                AvaloniaObjectExtensions.Bind(toggleButton, ToggleButton.IsCheckedProperty, (IBinding)new TemplateBinding(NoiseReductionControl.IsNoiseReductionProperty)
                {
                    Mode = BindingMode.OneWay
                }.ProvideValue(), null);

                // The icon is the button's direct Content. There is no PopParent for the button,
                // because it was never pushed.
                var toggleIcon = new TextBlock();
                ((ISupportInitialize)toggleIcon).BeginInit();
                toggleButton.Content = toggleIcon;
                // The platform order is the same as for the title. Only Windows shifts the glyph 1
                // unit to the left; OSX and other platforms leave it at zero.
                Thickness toggleIconMargin;
                if (OnPlatformExtension<Thickness>.ShouldProvideOption("OSX"))
                    toggleIconMargin = new Thickness(0.0, 0.0, 0.0, 0.0);
                else if (OnPlatformExtension<Thickness>.ShouldProvideOption("WINDOWS"))
                    toggleIconMargin = new Thickness(-1.0, 0.0, 0.0, 0.0);
                else
                    toggleIconMargin = default(Thickness);
                toggleIcon.SetValue(Layoutable.MarginProperty, toggleIconMargin, BindingPriority.TemplatedParent);
                toggleIcon.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.TemplatedParent);
                toggleIcon.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.TemplatedParent);
                toggleIcon.Classes.Add("FontButton2");
                toggleIcon.SetValue(TextBlock.TextProperty, "u", BindingPriority.TemplatedParent);
                ((ISupportInitialize)toggleIcon).EndInit();
                ((ISupportInitialize)toggleButton).EndInit();
                // This pop closes togglePanel, not the toggle button, and leaves headerGrid on top
                // for the expander button.
                context.PopParent();
                ((ISupportInitialize)togglePanel).EndInit();

                // The header button goes in column 3, with an 8-unit gap on its left and 4 on its
                // right, and is registered as PART_ExpanderButton.
                var expanderButton = new Button();
                ((ISupportInitialize)expanderButton).BeginInit();
                headerGrid.Children.Add(expanderButton);
                context.PushParent(expanderButton);
                expanderButton.Name = "PART_ExpanderButton";
                context.AvaloniaNameScope.Register("PART_ExpanderButton", expanderButton);
                expanderButton.SetValue(Grid.ColumnProperty, 3, BindingPriority.TemplatedParent);
                expanderButton.SetValue(Layoutable.MarginProperty, new Thickness(8.0, 0.0, 4.0, 0.0), BindingPriority.TemplatedParent);
                expanderButton.SetValue(TemplatedControl.PaddingProperty, new Thickness(0.0, 0.0, 0.0, 0.0), BindingPriority.TemplatedParent);
                expanderButton.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.TemplatedParent);
                expanderButton.Classes.Add("ExpanderHeader");

                // As in the toggle area, the button's content panel layers a tooltip and a glyph
                // in one cell.
                var expanderButtonPanel = new Panel();
                ((ISupportInitialize)expanderButtonPanel).BeginInit();
                expanderButton.Content = expanderButtonPanel;
                context.PushParent(expanderButtonPanel);

                var expanderToolTip = new CustomToolTip();
                ((ISupportInitialize)expanderToolTip).BeginInit();
                expanderButtonPanel.Children.Add(expanderToolTip);
                context.PushParent(expanderToolTip);
                // The flag is the same IsExpanded-driven one the toggle tooltip uses, but here the
                // secondary text is "Tooltip.Hide" while Tip is still "Tooltip.Show".
                AvaloniaObjectExtensions.Bind(expanderToolTip, CustomToolTip.IsSecondaryTipProperty, (IBinding)new TemplateBinding(NoiseReductionControl.IsExpandedProperty).ProvideValue(), null);
                expanderToolTip.SetValue(Popup.PlacementProperty, PlacementMode.Top, BindingPriority.TemplatedParent);
                context.ProvideTargetProperty = CustomToolTip.SecondaryTipProperty;
                object expanderSecondaryTip = new LocalizeExtension("Tooltip.Hide").ProvideValue(context);
                context.ProvideTargetProperty = null;
                dw.XamlClosure_56.DynamicSetters_57.DynamicSetter_3(expanderToolTip, BindingPriority.TemplatedParent, expanderSecondaryTip);
                context.ProvideTargetProperty = CustomToolTip.TipProperty;
                object expanderTip = new LocalizeExtension("Tooltip.Show").ProvideValue(context);
                context.ProvideTargetProperty = null;
                dw.XamlClosure_56.DynamicSetters_57.DynamicSetter_4(expanderToolTip, BindingPriority.TemplatedParent, expanderTip);
                expanderToolTip.SetValue(Popup.VerticalOffsetProperty, -8.0, BindingPriority.TemplatedParent);
                context.PopParent();
                ((ISupportInitialize)expanderToolTip).EndInit();

                // The arrow has fixed classes, and it carries "IsExpandedExpanderArrow" only while
                // IsExpanded is true, so any change to its look on expanding comes from styles for
                // that class.
                var arrowText = new TextBlock();
                ((ISupportInitialize)arrowText).BeginInit();
                expanderButtonPanel.Children.Add(arrowText);
                arrowText.SetValue(Layoutable.MarginProperty, new Thickness(0.0, 0.0, 0.0, 0.0), BindingPriority.TemplatedParent);
                arrowText.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.TemplatedParent);
                arrowText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.TemplatedParent);
                arrowText.Classes.Add("FontButtonWithoutFontSize");
                arrowText.Classes.Add("ExpanderArrow");
                // BindClass adds the class when the bound value is true and removes it when the
                // value is false.
                IBinding expandedClassBinding = new TemplateBinding(NoiseReductionControl.IsExpandedProperty).ProvideValue();
                StyledElementExtensions.BindClass(arrowText, "IsExpandedExpanderArrow", expandedClassBinding, null);
                // FontSize 14 and a thin weight are set directly on the element, next to the
                // "FontButtonWithoutFontSize" class.
                arrowText.SetValue(TextBlock.FontSizeProperty, 14.0, BindingPriority.TemplatedParent);
                arrowText.SetValue(TextBlock.FontWeightProperty, FontWeight.Thin, BindingPriority.TemplatedParent);
                arrowText.SetValue(TextBlock.TextProperty, "b", BindingPriority.TemplatedParent);
                ((ISupportInitialize)arrowText).EndInit();
                // The three pops here remove the button panel, the button and the header grid, in
                // reverse order of their pushes; after the last one the Expander is on top again
                // for the content grid.
                context.PopParent();
                ((ISupportInitialize)expanderButtonPanel).EndInit();
                context.PopParent();
                ((ISupportInitialize)expanderButton).EndInit();
                context.PopParent();
                ((ISupportInitialize)headerGrid).EndInit();

                // The body grid becomes the Expander's Content and is top-aligned, so any extra
                // height is left empty below it rather than stretched.
                var contentGrid = new Grid();
                ((ISupportInitialize)contentGrid).BeginInit();
                expander.Content = contentGrid;
                context.PushParent(contentGrid);
                contentGrid.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top, BindingPriority.TemplatedParent);
                // Both children span all three columns. Rows 0 and 3 hold nothing, so as Auto rows
                // they take no height.
                var contentColumns = new ColumnDefinitions();
                contentColumns.Capacity = 3;
                contentColumns.Add(new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto)));
                contentColumns.Add(new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)));
                contentColumns.Add(new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto)));
                contentGrid.ColumnDefinitions = contentColumns;
                var contentRows = new RowDefinitions();
                contentRows.Capacity = 4;
                contentRows.Add(new RowDefinition(new GridLength(0.0, GridUnitType.Auto)));
                contentRows.Add(new RowDefinition(new GridLength(0.0, GridUnitType.Auto)));
                contentRows.Add(new RowDefinition(new GridLength(0.0, GridUnitType.Auto)));
                contentRows.Add(new RowDefinition(new GridLength(0.0, GridUnitType.Auto)));
                contentGrid.RowDefinitions = contentRows;

                // The tick bar sits in row 1, directly above the slider in row 2, and spans the
                // full width.
                var tickBar = new CustomTickBarControl();
                ((ISupportInitialize)tickBar).BeginInit();
                contentGrid.Children.Add(tickBar);
                context.PushParent(tickBar);
                tickBar.SetValue(Grid.RowProperty, 1, BindingPriority.TemplatedParent);
                tickBar.SetValue(Grid.ColumnSpanProperty, 3, BindingPriority.TemplatedParent);
                context.ProvideTargetProperty = Layoutable.WidthProperty;
                // Width, Maximum, Minimum and TickFrequency are all read from the slider by name,
                // so the marks follow the slider's range of 0 to 4 in steps of 1. These bindings
                // are created before the slider is registered further down. Width binds the
                // slider's Width property, not its laid-out size.
                Binding sliderWidthBinding = new ReflectionBindingExtension("#PART_Slider.Width").ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(tickBar, Layoutable.WidthProperty, (IBinding)sliderWidthBinding, null);
                // OSX and Windows get the same margin: 8 above and below, and -3 on the right,
                // which lets the bar reach 3 units further right. Other platforms get zero.
                Thickness tickBarMargin;
                if (OnPlatformExtension<Thickness>.ShouldProvideOption("OSX"))
                    tickBarMargin = new Thickness(0.0, 8.0, -3.0, 8.0);
                else if (OnPlatformExtension<Thickness>.ShouldProvideOption("WINDOWS"))
                    tickBarMargin = new Thickness(0.0, 8.0, -3.0, 8.0);
                else
                    tickBarMargin = default(Thickness);
                tickBar.SetValue(Layoutable.MarginProperty, tickBarMargin, BindingPriority.TemplatedParent);
                tickBar.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.TemplatedParent);
                tickBar.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.TemplatedParent);
                context.ProvideTargetProperty = CustomTickBarControl.FillProperty;
                object tickBarFill = new StaticResourceExtension("ThemeForegroundBrush").ProvideValue(context);
                context.ProvideTargetProperty = null;
                dw.XamlClosure_56.DynamicSetters_57.DynamicSetter_5(tickBar, BindingPriority.TemplatedParent, tickBarFill);
                // The tick bar and the slider both bind IsEnabled to IsNoiseReduction, so turning
                // noise reduction off disables both together.
                AvaloniaObjectExtensions.Bind(tickBar, InputElement.IsEnabledProperty, (IBinding)new TemplateBinding(NoiseReductionControl.IsNoiseReductionProperty).ProvideValue(), null);
                context.ProvideTargetProperty = CustomTickBarControl.MaximumProperty;
                Binding sliderMaximumBinding = new ReflectionBindingExtension("#PART_Slider.Maximum").ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(tickBar, CustomTickBarControl.MaximumProperty, (IBinding)sliderMaximumBinding, null);
                context.ProvideTargetProperty = CustomTickBarControl.MinimumProperty;
                Binding sliderMinimumBinding = new ReflectionBindingExtension("#PART_Slider.Minimum").ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(tickBar, CustomTickBarControl.MinimumProperty, (IBinding)sliderMinimumBinding, null);
                // The ticks are placed at the top, and SumValue is fixed at 1.
                tickBar.SetValue(CustomTickBarControl.PlacementProperty, TickBarPlacement.Top, BindingPriority.TemplatedParent);
                tickBar.SetValue(CustomTickBarControl.SumValueProperty, 1, BindingPriority.TemplatedParent);
                context.ProvideTargetProperty = CustomTickBarControl.TickFrequencyProperty;
                Binding sliderTickFrequencyBinding = new ReflectionBindingExtension("#PART_Slider.TickFrequency").ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(tickBar, CustomTickBarControl.TickFrequencyProperty, (IBinding)sliderTickFrequencyBinding, null);
                // This pop is for the tick bar. The slider below is added without a push, so
                // contentGrid stays on top until it is popped at the end.
                context.PopParent();
                ((ISupportInitialize)tickBar).EndInit();

                // The slider's value, its three command properties and its enabled state all come
                // from the NoiseReductionControl.
                var slider = new CustomSlider();
                ((ISupportInitialize)slider).BeginInit();
                contentGrid.Children.Add(slider);
                slider.Name = "PART_Slider";
                context.AvaloniaNameScope.Register("PART_Slider", slider);
                slider.SetValue(Grid.RowProperty, 2, BindingPriority.TemplatedParent);
                slider.SetValue(Grid.ColumnSpanProperty, 3, BindingPriority.TemplatedParent);
                slider.SetValue(Layoutable.MarginProperty, new Thickness(16.0, 0.0, 16.0, 0.0), BindingPriority.TemplatedParent);
                slider.Classes.Add("NoiseReduction");
                // Decrease-button release, increase-button release and thumb drag completion are
                // all bound to the same ChangeNoiseReductionCommand. Each of these bindings is
                // paired with a setter call that receives a template binding to
                // NoiseReductionValue.
                AvaloniaObjectExtensions.Bind(slider, CustomSlider.DecreaseButtonReleasedCommandProperty, (IBinding)new TemplateBinding(NoiseReductionControl.ChangeNoiseReductionCommandProperty).ProvideValue(), null);
                dw.XamlClosure_56.DynamicSetters_57.DynamicSetter_6(slider, BindingPriority.TemplatedParent, new TemplateBinding(NoiseReductionControl.NoiseReductionValueProperty).ProvideValue());
                AvaloniaObjectExtensions.Bind(slider, CustomSlider.IncreaseButtonReleasedCommandProperty, (IBinding)new TemplateBinding(NoiseReductionControl.ChangeNoiseReductionCommandProperty).ProvideValue(), null);
                dw.XamlClosure_56.DynamicSetters_57.DynamicSetter_7(slider, BindingPriority.TemplatedParent, new TemplateBinding(NoiseReductionControl.NoiseReductionValueProperty).ProvideValue());
                AvaloniaObjectExtensions.Bind(slider, InputElement.IsEnabledProperty, (IBinding)new TemplateBinding(NoiseReductionControl.IsNoiseReductionProperty).ProvideValue(), null);
                // With snapping on, TickFrequency 1, Maximum 4 and Minimum left at the RangeBase
                // default of 0, the slider has five positions, 0 through 4; a drag released at 2.6
                // settles on 3.
                slider.SetValue(Slider.IsSnapToTickEnabledProperty, true, BindingPriority.TemplatedParent);
                slider.SetValue(RangeBase.MaximumProperty, 4.0, BindingPriority.TemplatedParent);
                AvaloniaObjectExtensions.Bind(slider, CustomSlider.ThumbDragCompletedCommandProperty, (IBinding)new TemplateBinding(NoiseReductionControl.ChangeNoiseReductionCommandProperty).ProvideValue(), null);
                dw.XamlClosure_56.DynamicSetters_57.DynamicSetter_8(slider, BindingPriority.TemplatedParent, new TemplateBinding(NoiseReductionControl.NoiseReductionValueProperty).ProvideValue());
                slider.SetValue(Slider.TickFrequencyProperty, 1.0, BindingPriority.TemplatedParent);
                // TwoWay writes the snapped value back to NoiseReductionValue, and outside changes
                // to that property move the thumb.
                AvaloniaObjectExtensions.Bind(slider, RangeBase.ValueProperty, (IBinding)new TemplateBinding(NoiseReductionControl.NoiseReductionValueProperty)
                {
                    Mode = BindingMode.TwoWay
                }.ProvideValue(), null);
                ((ISupportInitialize)slider).EndInit();
                // This pops contentGrid; the next pop removes the Expander and leaves the
                // context's parent stack empty again.
                context.PopParent();
                ((ISupportInitialize)contentGrid).EndInit();
                context.PopParent();
                ((ISupportInitialize)expander).EndInit();
                // EndInit has run on every element by now, so the caller receives a completed tree
                // rooted at the Expander.
                return expander;
            }
        }
    }
}

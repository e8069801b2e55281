/*
 * Builds a fresh visual tree for a time entry template on each call. The tree is a Border wrapping
 * a ten-column, two-row Grid that holds hour, minute and second text boxes, an increment and a
 * decrement button beside each box, and two thin rectangles between the groups. Build first sets
 * up a context tied to the CustomTimePicker.axaml resource and, when one is available, the
 * caller's root Styles object. It then creates elements from the top down, naming each interactive
 * part and registering it in the context's name scope. Frame and divider colours follow the
 * templated parent through TemplateBindings, fixed values are written at Template priority, and
 * the initialized Border is returned.
 */
namespace CompiledAvaloniaXaml
{
    public partial class dw
    {
        /// <summary>
        /// Holds one static factory and caches nothing between calls, so every Build call produces
        /// a separate element tree with its own name registrations.
        /// </summary>
        private class XamlClosure_69
        {
            /// <summary>
            /// Returns the root Border typed as object. serviceProvider may be null, in which case
            /// no root object is attached and construction still goes ahead. Every BeginInit is
            /// matched by an EndInit in reverse nesting order, so children finish initializing
            /// before the grid, and the grid before the border.
            /// </summary>
            public static object Build(global::System.IServiceProvider serviceProvider)
            {
                // The context carries this template's resource URI and the object array passed in
                // here, and it supplies the name scope used below for every Part_ registration.
                XamlIlContext.Context<global::Avalonia.Styling.Styles> context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[]{(object)global::CompiledAvaloniaXaml.dw.fc.Singleton}, "avares://ZenbeTra.Controls/TimeSelectors/CustomTimePicker.axaml");
                object current;
                // Only a non-null provider is queried; with a null one the context keeps no root
                // object.
                if ((serviceProvider != null))
                {
                    // GetService returns null when the provider offers no IRootObjectProvider, and
                    // that case is skipped as well.
                    current = serviceProvider.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    if ((current != null))
                    {
                        // The root is cast to Styles without a type check, so a provider whose
                        // root object is of another type makes this cast throw
                        // InvalidCastException before any element exists.
                        current = ((global::Avalonia.Markup.Xaml.IRootObjectProvider)current).RootObject;
                        context.RootObject = ((global::Avalonia.Styling.Styles)current);
                    }

                }

                var border = new global::Avalonia.Controls.Border();
                // The Border is recorded as the intermediate root before any child is created, so
                // the context can reach it while the rest of the tree is being built.
                context.IntermediateRoot = border;
                ((global::System.ComponentModel.ISupportInitialize)border).BeginInit();
                // The outer Border is named and registered like the inner parts, so it can be
                // found by its name as well.
                border.Name = "Part_Border";
                current = border;
                // Registration makes the element reachable by this exact string in the template's
                // name scope, and any lookup by name depends on these strings matching. Each name
                // registered in one scope must be distinct.
                context.AvaloniaNameScope.Register("Part_Border", current);
                // These three TemplateBindings tie the Border's background, border brush and
                // border thickness to the same properties on the templated parent, so setting them
                // on the picker restyles the frame without any change here.
                global::Avalonia.AvaloniaObjectExtensions.Bind(border, global::Avalonia.Controls.Border.BackgroundProperty, ((global::Avalonia.Data.IBinding)new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue()), (object)null);
                global::Avalonia.AvaloniaObjectExtensions.Bind(border, global::Avalonia.Controls.Border.BorderBrushProperty, ((global::Avalonia.Data.IBinding)new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue()), (object)null);
                global::Avalonia.AvaloniaObjectExtensions.Bind(border, global::Avalonia.Controls.Border.BorderThicknessProperty, ((global::Avalonia.Data.IBinding)new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue()), (object)null);

                var grid = new global::Avalonia.Controls.Grid();
                ((global::System.ComponentModel.ISupportInitialize)grid).BeginInit();
                // A Border holds a single child, so the grid becomes that child and every other
                // element goes into the grid.
                border.Child = grid;
                // Stretch makes the grid fill the border's width, which leaves spare width for the
                // star columns below to share.
                grid.SetValue<global::Avalonia.Layout.HorizontalAlignment>(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Stretch, global::Avalonia.Data.BindingPriority.Template);
                // The grid also binds to the parent's Background, so the area inside the frame
                // paints with the same brush as the border.
                global::Avalonia.AvaloniaObjectExtensions.Bind(grid, global::Avalonia.Controls.Panel.BackgroundProperty, ((global::Avalonia.Data.IBinding)new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue()), (object)null);

                // There are ten columns: a star column, then two auto columns and a star column
                // three times. Columns 1, 4 and 7 hold the text boxes, columns 2, 5 and 8 hold the
                // buttons, columns 3 and 6 hold the separators, and columns 0 and 9 stay empty.
                // Capacity is preset to the final count. Example: at 300 pixels wide with 180
                // pixels taken by the six auto columns, the remaining 120 pixels split evenly over
                // the four star columns, 30 each.
                var columns = new global::Avalonia.Controls.ColumnDefinitions();
                columns.Capacity = 10;
                columns.Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(1, global::Avalonia.Controls.GridUnitType.Star)));
                columns.Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto)));
                columns.Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto)));
                columns.Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(1, global::Avalonia.Controls.GridUnitType.Star)));
                columns.Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto)));
                columns.Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto)));
                columns.Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(1, global::Avalonia.Controls.GridUnitType.Star)));
                columns.Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto)));
                columns.Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto)));
                columns.Add(new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(1, global::Avalonia.Controls.GridUnitType.Star)));
                grid.ColumnDefinitions = columns;

                // Two equal star rows split the height in half. Increment buttons sit in row 0 and
                // decrement buttons in row 1, while the text boxes and separators span both rows.
                // At 40 pixels of height each row gets 20 pixels, which caps each button's height.
                var rows = new global::Avalonia.Controls.RowDefinitions();
                rows.Capacity = 2;
                rows.Add(new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(1, global::Avalonia.Controls.GridUnitType.Star)));
                rows.Add(new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(1, global::Avalonia.Controls.GridUnitType.Star)));
                grid.RowDefinitions = rows;

                // The hours field is a plain TextBox in column 1. This method adds no input
                // restriction or numeric parsing, so any check on what is typed must happen
                // wherever its text is handled.
                var hoursBox = new global::Avalonia.Controls.TextBox();
                ((global::System.ComponentModel.ISupportInitialize)hoursBox).BeginInit();
                // The Row, Column and RowSpan values are set after the element is added; the grid
                // reads these attached values when it lays out its children.
                grid.Children.Add(hoursBox);
                hoursBox.Name = "Part_Hours";
                current = hoursBox;
                context.AvaloniaNameScope.Register("Part_Hours", current);
                // RowSpan 2 with no Row set leaves Row at its default of 0, so the box covers both
                // rows and is as tall as the two stacked buttons.
                hoursBox.SetValue<int>(global::Avalonia.Controls.Grid.RowSpanProperty, 2, global::Avalonia.Data.BindingPriority.Template);
                hoursBox.SetValue<int>(global::Avalonia.Controls.Grid.ColumnProperty, 1, global::Avalonia.Data.BindingPriority.Template);
                hoursBox.Classes.Add("Time");
                // The starting text "00" is set at Template priority. A local value written later
                // by code outranks it, while a Style-priority setter for Text does not.
                hoursBox.SetValue<string>(global::Avalonia.Controls.TextBox.TextProperty, "00", global::Avalonia.Data.BindingPriority.Template);
                ((global::System.ComponentModel.ISupportInitialize)hoursBox).EndInit();

                // The hours increment button sits in column 2, row 0. Its only content is a small
                // TextBlock, and this method attaches no click handler or command to it.
                var hoursIncrement = new global::Avalonia.Controls.Button();
                ((global::System.ComponentModel.ISupportInitialize)hoursIncrement).BeginInit();
                grid.Children.Add(hoursIncrement);
                hoursIncrement.Name = "Part_Hours_Increment";
                current = hoursIncrement;
                context.AvaloniaNameScope.Register("Part_Hours_Increment", current);
                hoursIncrement.SetValue<int>(global::Avalonia.Controls.Grid.RowProperty, 0, global::Avalonia.Data.BindingPriority.Template);
                hoursIncrement.SetValue<int>(global::Avalonia.Controls.Grid.ColumnProperty, 2, global::Avalonia.Data.BindingPriority.Template);
                // Left alignment pins the hours buttons to the left edge of their auto column. The
                // minute and second buttons set no alignment and keep the Button default.
                hoursIncrement.SetValue<global::Avalonia.Layout.HorizontalAlignment>(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Left, global::Avalonia.Data.BindingPriority.Template);
                hoursIncrement.Classes.Add("Time");
                {
                    // The FontButtonGrid and Rotate270deg class names are all this glyph carries
                    // about font and orientation. This method sets no font family or transform, so
                    // its look depends on the styles that match those classes.
                    var glyph = new global::Avalonia.Controls.TextBlock();
                    ((global::System.ComponentModel.ISupportInitialize)glyph).BeginInit();
                    hoursIncrement.Content = glyph;
                    glyph.Classes.Add("FontButtonGrid");
                    glyph.Classes.Add("Rotate270deg");
                    glyph.SetValue<double>(global::Avalonia.Controls.TextBlock.FontSizeProperty, 8D, global::Avalonia.Data.BindingPriority.Template);
                    // The size of 8 and the centred alignment are set at Template priority, so a
                    // Style setter for FontSize or TextAlignment on this glyph does not take
                    // effect.
                    glyph.SetValue<string>(global::Avalonia.Controls.TextBlock.TextProperty, "b", global::Avalonia.Data.BindingPriority.Template);
                    glyph.SetValue<global::Avalonia.Media.TextAlignment>(global::Avalonia.Controls.TextBlock.TextAlignmentProperty, global::Avalonia.Media.TextAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                    ((global::System.ComponentModel.ISupportInitialize)glyph).EndInit();
                }

                ((global::System.ComponentModel.ISupportInitialize)hoursIncrement).EndInit();

                // The hours decrement button matches the increment button but sits in row 1. Its
                // glyph has the same text and the class Rotate90deg in place of Rotate270deg.
                var hoursDecrement = new global::Avalonia.Controls.Button();
                ((global::System.ComponentModel.ISupportInitialize)hoursDecrement).BeginInit();
                grid.Children.Add(hoursDecrement);
                hoursDecrement.Name = "Part_Hours_Decrement";
                current = hoursDecrement;
                context.AvaloniaNameScope.Register("Part_Hours_Decrement", current);
                // Row 1 places this button in the lower half, directly below the increment button
                // in the same column.
                hoursDecrement.SetValue<int>(global::Avalonia.Controls.Grid.RowProperty, 1, global::Avalonia.Data.BindingPriority.Template);
                hoursDecrement.SetValue<int>(global::Avalonia.Controls.Grid.ColumnProperty, 2, global::Avalonia.Data.BindingPriority.Template);
                hoursDecrement.SetValue<global::Avalonia.Layout.HorizontalAlignment>(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Left, global::Avalonia.Data.BindingPriority.Template);
                hoursDecrement.Classes.Add("Time");
                {
                    var glyph = new global::Avalonia.Controls.TextBlock();
                    ((global::System.ComponentModel.ISupportInitialize)glyph).BeginInit();
                    hoursDecrement.Content = glyph;
                    // Only the decrement glyphs set an explicit zero margin. At Template priority
                    // it overrides any margin a Style-priority setter would give, whereas the
                    // increment glyphs keep whatever margin styling supplies.
                    glyph.SetValue<global::Avalonia.Thickness>(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0D, 0D, 0D, 0D), global::Avalonia.Data.BindingPriority.Template);
                    glyph.Classes.Add("FontButtonGrid");
                    glyph.Classes.Add("Rotate90deg");
                    glyph.SetValue<double>(global::Avalonia.Controls.TextBlock.FontSizeProperty, 8D, global::Avalonia.Data.BindingPriority.Template);
                    glyph.SetValue<string>(global::Avalonia.Controls.TextBlock.TextProperty, "b", global::Avalonia.Data.BindingPriority.Template);
                    glyph.SetValue<global::Avalonia.Media.TextAlignment>(global::Avalonia.Controls.TextBlock.TextAlignmentProperty, global::Avalonia.Media.TextAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                    ((global::System.ComponentModel.ISupportInitialize)glyph).EndInit();
                }

                ((global::System.ComponentModel.ISupportInitialize)hoursDecrement).EndInit();

                // The first separator is a rectangle placed between hours and minutes. It has no
                // name, so it is not registered and cannot be found by name.
                var firstSeparator = new global::Avalonia.Controls.Shapes.Rectangle();
                ((global::System.ComponentModel.ISupportInitialize)firstSeparator).BeginInit();
                grid.Children.Add(firstSeparator);
                firstSeparator.SetValue<int>(global::Avalonia.Controls.Grid.RowSpanProperty, 2, global::Avalonia.Data.BindingPriority.Template);
                // Column 3 is a star column, so the separator's surrounding gap grows and shrinks
                // with the picker's width.
                firstSeparator.SetValue<int>(global::Avalonia.Controls.Grid.ColumnProperty, 3, global::Avalonia.Data.BindingPriority.Template);
                // With a fixed width of 1 and default alignment, the rectangle is centred in its
                // column. In the 30-pixel column of the earlier example, that leaves 14.5 pixels
                // on each side.
                firstSeparator.SetValue<double>(global::Avalonia.Layout.Layoutable.WidthProperty, 1D, global::Avalonia.Data.BindingPriority.Template);
                // The top and bottom margins of 4 keep the line shorter than the grid; in a
                // 40-pixel grid the line is 32 pixels tall.
                firstSeparator.SetValue<global::Avalonia.Thickness>(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0D, 4D, 0D, 4D), global::Avalonia.Data.BindingPriority.Template);
                // Fill follows the parent's BorderBrush, so the dividers match the outer frame's
                // colour.
                global::Avalonia.AvaloniaObjectExtensions.Bind(firstSeparator, global::Avalonia.Controls.Shapes.Shape.FillProperty, ((global::Avalonia.Data.IBinding)new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue()), (object)null);
                ((global::System.ComponentModel.ISupportInitialize)firstSeparator).EndInit();

                // The minutes field repeats the hours field in column 4, with the same class,
                // starting text and two-row span.
                var minutesBox = new global::Avalonia.Controls.TextBox();
                ((global::System.ComponentModel.ISupportInitialize)minutesBox).BeginInit();
                grid.Children.Add(minutesBox);
                minutesBox.Name = "Part_Minutes";
                current = minutesBox;
                context.AvaloniaNameScope.Register("Part_Minutes", current);
                minutesBox.SetValue<int>(global::Avalonia.Controls.Grid.RowSpanProperty, 2, global::Avalonia.Data.BindingPriority.Template);
                // Column 4 is the auto column just after the first separator, so the box's width
                // comes from its own measured size.
                minutesBox.SetValue<int>(global::Avalonia.Controls.Grid.ColumnProperty, 4, global::Avalonia.Data.BindingPriority.Template);
                minutesBox.Classes.Add("Time");
                minutesBox.SetValue<string>(global::Avalonia.Controls.TextBox.TextProperty, "00", global::Avalonia.Data.BindingPriority.Template);
                ((global::System.ComponentModel.ISupportInitialize)minutesBox).EndInit();

                // The minutes increment button sits in column 5, row 0. Unlike the hours buttons,
                // it keeps the default horizontal alignment.
                var minutesIncrement = new global::Avalonia.Controls.Button();
                ((global::System.ComponentModel.ISupportInitialize)minutesIncrement).BeginInit();
                grid.Children.Add(minutesIncrement);
                minutesIncrement.Name = "Part_Minutes_Increment";
                current = minutesIncrement;
                context.AvaloniaNameScope.Register("Part_Minutes_Increment", current);
                minutesIncrement.SetValue<int>(global::Avalonia.Controls.Grid.RowProperty, 0, global::Avalonia.Data.BindingPriority.Template);
                // Column 5 is an auto column, so it is as wide as the wider of the two minute
                // buttons.
                minutesIncrement.SetValue<int>(global::Avalonia.Controls.Grid.ColumnProperty, 5, global::Avalonia.Data.BindingPriority.Template);
                minutesIncrement.Classes.Add("Time");
                {
                    var glyph = new global::Avalonia.Controls.TextBlock();
                    ((global::System.ComponentModel.ISupportInitialize)glyph).BeginInit();
                    minutesIncrement.Content = glyph;
                    glyph.Classes.Add("FontButtonGrid");
                    glyph.Classes.Add("Rotate270deg");
                    glyph.SetValue<double>(global::Avalonia.Controls.TextBlock.FontSizeProperty, 8D, global::Avalonia.Data.BindingPriority.Template);
                    glyph.SetValue<string>(global::Avalonia.Controls.TextBlock.TextProperty, "b", global::Avalonia.Data.BindingPriority.Template);
                    glyph.SetValue<global::Avalonia.Media.TextAlignment>(global::Avalonia.Controls.TextBlock.TextAlignmentProperty, global::Avalonia.Media.TextAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                    ((global::System.ComponentModel.ISupportInitialize)glyph).EndInit();
                }

                ((global::System.ComponentModel.ISupportInitialize)minutesIncrement).EndInit();

                // The minutes decrement button sits in column 5, row 1, with the zero-margin
                // Rotate90deg glyph.
                var minutesDecrement = new global::Avalonia.Controls.Button();
                ((global::System.ComponentModel.ISupportInitialize)minutesDecrement).BeginInit();
                grid.Children.Add(minutesDecrement);
                minutesDecrement.Name = "Part_Minutes_Decrement";
                current = minutesDecrement;
                context.AvaloniaNameScope.Register("Part_Minutes_Decrement", current);
                // Row 1 puts it below the minutes increment button, matching the hours pair.
                minutesDecrement.SetValue<int>(global::Avalonia.Controls.Grid.RowProperty, 1, global::Avalonia.Data.BindingPriority.Template);
                minutesDecrement.SetValue<int>(global::Avalonia.Controls.Grid.ColumnProperty, 5, global::Avalonia.Data.BindingPriority.Template);
                minutesDecrement.Classes.Add("Time");
                {
                    var glyph = new global::Avalonia.Controls.TextBlock();
                    ((global::System.ComponentModel.ISupportInitialize)glyph).BeginInit();
                    minutesDecrement.Content = glyph;
                    glyph.SetValue<global::Avalonia.Thickness>(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0D, 0D, 0D, 0D), global::Avalonia.Data.BindingPriority.Template);
                    glyph.Classes.Add("FontButtonGrid");
                    glyph.Classes.Add("Rotate90deg");
                    glyph.SetValue<double>(global::Avalonia.Controls.TextBlock.FontSizeProperty, 8D, global::Avalonia.Data.BindingPriority.Template);
                    glyph.SetValue<string>(global::Avalonia.Controls.TextBlock.TextProperty, "b", global::Avalonia.Data.BindingPriority.Template);
                    glyph.SetValue<global::Avalonia.Media.TextAlignment>(global::Avalonia.Controls.TextBlock.TextAlignmentProperty, global::Avalonia.Media.TextAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                    ((global::System.ComponentModel.ISupportInitialize)glyph).EndInit();
                }

                ((global::System.ComponentModel.ISupportInitialize)minutesDecrement).EndInit();

                // The second separator sits in star column 6, between minutes and seconds, with
                // the same width, margins and fill binding as the first.
                var secondSeparator = new global::Avalonia.Controls.Shapes.Rectangle();
                ((global::System.ComponentModel.ISupportInitialize)secondSeparator).BeginInit();
                grid.Children.Add(secondSeparator);
                secondSeparator.SetValue<int>(global::Avalonia.Controls.Grid.RowSpanProperty, 2, global::Avalonia.Data.BindingPriority.Template);
                // Column 6 is the third of the four star columns, so its gap is the same width as
                // the gap around the first separator.
                secondSeparator.SetValue<int>(global::Avalonia.Controls.Grid.ColumnProperty, 6, global::Avalonia.Data.BindingPriority.Template);
                secondSeparator.SetValue<double>(global::Avalonia.Layout.Layoutable.WidthProperty, 1D, global::Avalonia.Data.BindingPriority.Template);
                secondSeparator.SetValue<global::Avalonia.Thickness>(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0D, 4D, 0D, 4D), global::Avalonia.Data.BindingPriority.Template);
                global::Avalonia.AvaloniaObjectExtensions.Bind(secondSeparator, global::Avalonia.Controls.Shapes.Shape.FillProperty, ((global::Avalonia.Data.IBinding)new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue()), (object)null);
                ((global::System.ComponentModel.ISupportInitialize)secondSeparator).EndInit();

                // The seconds field sits in column 7 and starts at "00" like the other two fields.
                var secondsBox = new global::Avalonia.Controls.TextBox();
                ((global::System.ComponentModel.ISupportInitialize)secondsBox).BeginInit();
                grid.Children.Add(secondsBox);
                secondsBox.Name = "Part_Seconds";
                current = secondsBox;
                context.AvaloniaNameScope.Register("Part_Seconds", current);
                secondsBox.SetValue<int>(global::Avalonia.Controls.Grid.RowSpanProperty, 2, global::Avalonia.Data.BindingPriority.Template);
                // Column 7 follows the second separator, so the three fields are spaced evenly by
                // the star columns between them.
                secondsBox.SetValue<int>(global::Avalonia.Controls.Grid.ColumnProperty, 7, global::Avalonia.Data.BindingPriority.Template);
                secondsBox.Classes.Add("Time");
                secondsBox.SetValue<string>(global::Avalonia.Controls.TextBox.TextProperty, "00", global::Avalonia.Data.BindingPriority.Template);
                ((global::System.ComponentModel.ISupportInitialize)secondsBox).EndInit();

                // The seconds increment button sits in column 8, row 0, with default alignment.
                var secondsIncrement = new global::Avalonia.Controls.Button();
                ((global::System.ComponentModel.ISupportInitialize)secondsIncrement).BeginInit();
                grid.Children.Add(secondsIncrement);
                secondsIncrement.Name = "Part_Seconds_Increment";
                current = secondsIncrement;
                context.AvaloniaNameScope.Register("Part_Seconds_Increment", current);
                secondsIncrement.SetValue<int>(global::Avalonia.Controls.Grid.RowProperty, 0, global::Avalonia.Data.BindingPriority.Template);
                // Column 8 is the last auto column, and the empty star column 9 after it balances
                // column 0 on the left.
                secondsIncrement.SetValue<int>(global::Avalonia.Controls.Grid.ColumnProperty, 8, global::Avalonia.Data.BindingPriority.Template);
                secondsIncrement.Classes.Add("Time");
                {
                    var glyph = new global::Avalonia.Controls.TextBlock();
                    ((global::System.ComponentModel.ISupportInitialize)glyph).BeginInit();
                    secondsIncrement.Content = glyph;
                    glyph.Classes.Add("FontButtonGrid");
                    glyph.Classes.Add("Rotate270deg");
                    glyph.SetValue<double>(global::Avalonia.Controls.TextBlock.FontSizeProperty, 8D, global::Avalonia.Data.BindingPriority.Template);
                    glyph.SetValue<string>(global::Avalonia.Controls.TextBlock.TextProperty, "b", global::Avalonia.Data.BindingPriority.Template);
                    glyph.SetValue<global::Avalonia.Media.TextAlignment>(global::Avalonia.Controls.TextBlock.TextAlignmentProperty, global::Avalonia.Media.TextAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                    ((global::System.ComponentModel.ISupportInitialize)glyph).EndInit();
                }

                ((global::System.ComponentModel.ISupportInitialize)secondsIncrement).EndInit();

                // The seconds decrement button sits in column 8, row 1. Once it is added, the grid
                // holds eleven children: three text boxes, six buttons and two separators.
                var secondsDecrement = new global::Avalonia.Controls.Button();
                ((global::System.ComponentModel.ISupportInitialize)secondsDecrement).BeginInit();
                grid.Children.Add(secondsDecrement);
                secondsDecrement.Name = "Part_Seconds_Decrement";
                current = secondsDecrement;
                context.AvaloniaNameScope.Register("Part_Seconds_Decrement", current);
                secondsDecrement.SetValue<int>(global::Avalonia.Controls.Grid.RowProperty, 1, global::Avalonia.Data.BindingPriority.Template);
                // This is the last child placed, which fills the lower half of column 8.
                secondsDecrement.SetValue<int>(global::Avalonia.Controls.Grid.ColumnProperty, 8, global::Avalonia.Data.BindingPriority.Template);
                secondsDecrement.Classes.Add("Time");
                {
                    var glyph = new global::Avalonia.Controls.TextBlock();
                    ((global::System.ComponentModel.ISupportInitialize)glyph).BeginInit();
                    secondsDecrement.Content = glyph;
                    glyph.SetValue<global::Avalonia.Thickness>(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0D, 0D, 0D, 0D), global::Avalonia.Data.BindingPriority.Template);
                    glyph.Classes.Add("FontButtonGrid");
                    glyph.Classes.Add("Rotate90deg");
                    glyph.SetValue<double>(global::Avalonia.Controls.TextBlock.FontSizeProperty, 8D, global::Avalonia.Data.BindingPriority.Template);
                    glyph.SetValue<string>(global::Avalonia.Controls.TextBlock.TextProperty, "b", global::Avalonia.Data.BindingPriority.Template);
                    glyph.SetValue<global::Avalonia.Media.TextAlignment>(global::Avalonia.Controls.TextBlock.TextAlignmentProperty, global::Avalonia.Media.TextAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                    ((global::System.ComponentModel.ISupportInitialize)glyph).EndInit();
                }

                ((global::System.ComponentModel.ISupportInitialize)secondsDecrement).EndInit();
                ((global::System.ComponentModel.ISupportInitialize)grid).EndInit();
                ((global::System.ComponentModel.ISupportInitialize)border).EndInit();
                // The border is returned after its EndInit, so the whole tree is initialized. The
                // caller receives it as object and must cast it to use it as a Border.
                return border;
            }

        }

    }
}

/*
 * Builds two control trees in code: Build_4 returns a one-line grid for editing a named group, and
 * Build_5 returns a stacked summary with a title, a badge, a description line and warning and
 * error messages. Every data-bound property goes through CreateCompiledBinding, which wraps one
 * property accessor into a compiled binding. Each call returns a new tree with no shared state.
 * The bindings resolve against the data context that the returned tree inherits from wherever it
 * is placed.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using CompiledAvaloniaXaml;

namespace QuataVik.Views
{
    public partial class PairingRulesWindow : Window
    {
        private partial class XamlClosure_5
        {
            /// <summary>
            /// The serviceProvider argument is not used here. The star column takes whatever width
            /// is left after the fixed and auto columns. For example, at 400 px wide with a 70 px
            /// Remove button, the name box gets 400 - 120 - 70 = 210 px.
            /// </summary>
            public static object Build_4(IServiceProvider serviceProvider)
            {
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions
                    {
                        new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)),
                        new ColumnDefinition(new GridLength(120.0, GridUnitType.Pixel)),
                        new ColumnDefinition(GridLength.Auto)
                    },
                    Margin = new Thickness(0.0, 2.0, 0.0, 2.0)
                };

                // Grid.SetColumn is never called for the name box, so it stays in column 0.
                var nameBox = new TextBox();
                grid.Children.Add(nameBox);
                // TwoWay means that typing in the box writes back to the source property, not only
                // reads from it.
                nameBox.Bind(TextBox.TextProperty, CreateCompiledBinding(XamlIlHelpers.lcj(), BindingMode.TwoWay));
                nameBox.Watermark = "group name";

                var comboBox = new ComboBox();
                grid.Children.Add(comboBox);
                // The combo box has a 4 px margin on each side, so it is drawn 112 px wide inside
                // its 120 px column.
                Grid.SetColumn(comboBox, 1);
                comboBox.Bind(ItemsControl.ItemsSourceProperty, CreateCompiledBinding(XamlIlHelpers.lcl()));
                // The item list uses the default mode, while the selection is TwoWay so that
                // picking an entry updates the source.
                comboBox.Bind(SelectingItemsControl.SelectedItemProperty, CreateCompiledBinding(XamlIlHelpers.lco(), BindingMode.TwoWay));
                comboBox.Margin = new Thickness(4.0, 0.0, 4.0, 0.0);

                var removeButton = new Button();
                grid.Children.Add(removeButton);
                Grid.SetColumn(removeButton, 2);
                removeButton.Content = "Remove";
                removeButton.Classes.Add("secondary");
                // The button runs whatever command the bound property returns, and its enabled
                // state follows that command's CanExecute.
                removeButton.Bind(Button.CommandProperty, CreateCompiledBinding(XamlIlHelpers.lcr()));
                removeButton.Margin = new Thickness(4.0, 0.0, 0.0, 0.0);

                return grid;
            }

            /// <summary>
            /// Children stack vertically with 2 px between them. Rows whose IsVisible binding is
            /// false take up no space, so hidden messages leave no gaps.
            /// </summary>
            public static object Build_5(IServiceProvider serviceProvider)
            {
                var root = new StackPanel
                {
                    Spacing = 2.0,
                    Margin = new Thickness(0.0, 4.0, 0.0, 4.0)
                };

                var titleText = new TextBlock();
                root.Children.Add(titleText);
                titleText.Bind(TextBlock.TextProperty, CreateCompiledBinding(XamlIlHelpers.lgj()));
                titleText.FontWeight = FontWeight.Bold;
                titleText.TextWrapping = TextWrapping.Wrap;

                var badge = new Border();
                root.Children.Add(badge);
                badge.Background = new ImmutableSolidColorBrush(0x1F4EC98Au);
                badge.BorderBrush = new ImmutableSolidColorBrush(0x4D4EC98Au);
                badge.BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);
                badge.CornerRadius = new CornerRadius(3.0, 3.0, 3.0, 3.0);
                badge.Padding = new Thickness(8.0, 2.0, 8.0, 2.0);
                badge.HorizontalAlignment = HorizontalAlignment.Left;
                // The whole badge, border included, is shown or hidden by this binding, separately
                // from its text.
                badge.Bind(Visual.IsVisibleProperty, CreateCompiledBinding(XamlIlHelpers.lgl()));

                var badgeText = new TextBlock();
                badge.Child = badgeText;
                badgeText.Bind(TextBlock.TextProperty, CreateCompiledBinding(XamlIlHelpers.lgn()));
                badgeText.FontSize = 11.0;
                badgeText.Foreground = new ImmutableSolidColorBrush(0xFF96E6B8u);

                var descriptionRow = new StackPanel();
                root.Children.Add(descriptionRow);
                descriptionRow.Orientation = Orientation.Horizontal;
                descriptionRow.Spacing = 4.0;

                var descriptionText = new TextBlock();
                descriptionRow.Children.Add(descriptionText);
                descriptionText.Bind(TextBlock.TextProperty, CreateCompiledBinding(XamlIlHelpers.lgp()));
                descriptionText.FontSize = 12.0;
                descriptionText.TextWrapping = TextWrapping.Wrap;

                var detailText = new TextBlock();
                descriptionRow.Children.Add(detailText);
                // This text sits to the right of the description in the same horizontal row and
                // hides on its own through the lgu binding.
                detailText.Bind(TextBlock.TextProperty, CreateCompiledBinding(XamlIlHelpers.lgs()));
                detailText.Foreground = new ImmutableSolidColorBrush(0xFF98A2AEu);
                detailText.FontSize = 12.0;
                detailText.TextWrapping = TextWrapping.Wrap;
                detailText.Bind(Visual.IsVisibleProperty, CreateCompiledBinding(XamlIlHelpers.lgu()));

                var warningText = new TextBlock();
                root.Children.Add(warningText);
                warningText.Bind(TextBlock.TextProperty, CreateCompiledBinding(XamlIlHelpers.lgx()));
                warningText.Foreground = new ImmutableSolidColorBrush(0xFFE0A94Au);
                warningText.FontSize = 12.0;
                warningText.TextWrapping = TextWrapping.Wrap;
                // Warning and error lines each have their own text and visibility bindings, so
                // either, both or neither can appear.
                warningText.Bind(Visual.IsVisibleProperty, CreateCompiledBinding(XamlIlHelpers.lgz()));

                var errorText = new TextBlock();
                root.Children.Add(errorText);
                errorText.Bind(TextBlock.TextProperty, CreateCompiledBinding(XamlIlHelpers.lhc()));
                // The foreground is taken from the resource named ErrorTextBrush through an
                // observable, so it updates if that resource changes rather than being fixed at
                // build time.
                errorText.Bind(TextBlock.ForegroundProperty, errorText.GetResourceObservable("ErrorTextBrush"));
                errorText.FontSize = 12.0;
                errorText.TextWrapping = TextWrapping.Wrap;
                errorText.Bind(Visual.IsVisibleProperty, CreateCompiledBinding(XamlIlHelpers.lhe()));

                return root;
            }

            /// <summary>
            /// Builds a one-step path whose accessor listens for INotifyPropertyChanged, so the
            /// target refreshes when the source raises PropertyChanged. Leaving mode as Default
            /// uses the target property's own default binding mode.
            /// </summary>
            private static CompiledBindingExtension CreateCompiledBinding(IPropertyInfo property, BindingMode mode = BindingMode.Default)
            {
                var path = new CompiledBindingPathBuilder()
                    .Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                    .Build();
                return new CompiledBindingExtension(path) { Mode = mode };
            }
        }
    }
}

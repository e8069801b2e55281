/*
 * Builds the element tree for a timeline template and returns its root grid. Only one row of that
 * grid holds children: a files list, a horizontally scrolled tracks list and a pair of stacked
 * buttons. The inner controls take almost all their properties from the templated
 * MediaPlayerTimelineControl through template bindings. The range, time, zoom and selection values
 * are bound two-way, so changes made inside the lists reach that control. The scroll viewer finds
 * the tracks list by its registered name "ItemsRepeater", and both lists build their item visuals
 * lazily, one item at a time.
 */
#pragma warning disable 1591
namespace CompiledAvaloniaXaml {
    public partial class dw {
        private partial class XamlClosure_49 {
            /// <summary>
            /// Each call returns a new tree. P_0 supplies both the name scope and the resource
            /// lookup, and it is passed on to the item template builders.
            /// </summary>
            public static object Build(global::System.IServiceProvider P_0) {
                // If P_0 is null or offers no INameScope, nameScope stays null. The Register calls
                // below are then skipped, and the two "#ItemsRepeater" bindings get a weak
                // reference to null, so they have no scope to search.
                var nameScope = P_0?.GetService(typeof(global::Avalonia.Controls.INameScope)) as global::Avalonia.Controls.INameScope;
                // Every SetValue below uses Template priority, so a local value set later on one
                // of these elements takes precedence over the value set here.
                var priority = global::Avalonia.Data.BindingPriority.Template;

                var root = new global::Avalonia.Controls.Grid();
                // The columns are star, auto, auto and a fixed 128 pixels, and only columns 0 and
                // 1 get children here. For example, with a 1000-pixel-wide root and a 40-pixel
                // button column, the empty auto column takes 0 and the 128-pixel column is kept
                // even though it is empty, so the timeline column gets 1000 - 40 - 128 = 832
                // pixels.
                root.ColumnDefinitions = new global::Avalonia.Controls.ColumnDefinitions {
                    new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(1.0, global::Avalonia.Controls.GridUnitType.Star)),
                    new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(0.0, global::Avalonia.Controls.GridUnitType.Auto)),
                    new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(0.0, global::Avalonia.Controls.GridUnitType.Auto)),
                    new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(128.0, global::Avalonia.Controls.GridUnitType.Pixel)),
                };
                // All three rows size to their content. Rows 0 and 2 have no children in this
                // tree, so they collapse to zero height and row 1 alone sets the height.
                root.RowDefinitions = new global::Avalonia.Controls.RowDefinitions {
                    new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(0.0, global::Avalonia.Controls.GridUnitType.Auto)),
                    new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(0.0, global::Avalonia.Controls.GridUnitType.Auto)),
                    new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(0.0, global::Avalonia.Controls.GridUnitType.Auto)),
                };

                // This grid fills the left part of row 1, with a fixed 128-pixel column for the
                // files list and a star column for the scrollable tracks.
                var timelineGrid = new global::Avalonia.Controls.Grid();
                root.Children.Add(timelineGrid);
                timelineGrid.SetValue(global::Avalonia.Controls.Grid.RowProperty, 1, priority);
                timelineGrid.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 0, priority);
                timelineGrid.ColumnDefinitions = new global::Avalonia.Controls.ColumnDefinitions {
                    new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(128.0, global::Avalonia.Controls.GridUnitType.Pixel)),
                    new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(1.0, global::Avalonia.Controls.GridUnitType.Star)),
                };

                // This panel shares its cell with the scroll viewer but is added earlier, so at
                // equal z-order the viewer is drawn over it. Its name is registered so that it can
                // be found through the name scope.
                var reservedArea = new global::Avalonia.Controls.Panel();
                timelineGrid.Children.Add(reservedArea);
                reservedArea.Name = "Panel_ReservedArea";
                nameScope?.Register("Panel_ReservedArea", reservedArea);
                reservedArea.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 1, priority);
                reservedArea.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0.0, 0.0, 0.0, 0.0), priority);

                // No column is set, so the files list sits in column 0. It shares its ItemsSource
                // with the tracks list, so both lists show the same FilesInformation items, each
                // rendered by a different template.
                var filesList = new global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl();
                timelineGrid.Children.Add(filesList);
                filesList.Bind(global::Avalonia.Controls.ItemsControl.ItemsSourceProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.FilesInformationProperty));
                // The 28-pixel top margin moves the files list down relative to the tracks list,
                // which has no top margin.
                filesList.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(0.0, 28.0, 0.0, 0.0), priority);
                var filesTemplate = new global::Avalonia.Markup.Xaml.Templates.DataTemplate();
                // The item template content is not built here. A factory calls
                // XamlClosure_50.Build with the same P_0 each time an item needs its visual.
                filesTemplate.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_50.Build, P_0);
                filesList.SetValue(global::Avalonia.Controls.ItemsControl.ItemTemplateProperty, filesTemplate, priority);

                var scrollViewer = new global::ZenbeTra.Controls.MediaPlayer.MediaPlayerScrollViewerControl();
                timelineGrid.Children.Add(scrollViewer);
                scrollViewer.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 1, priority);
                // CurrentTrackPosition and Vector are bound two-way to the tracks list by element
                // name, which keeps the viewer and the list in step. These bindings depend on the
                // "ItemsRepeater" name registered below being present in nameScope.
                scrollViewer.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerScrollViewerControl.CurrentTrackPositionProperty, new global::Avalonia.Data.Binding("#ItemsRepeater.CurrentTrackPosition", global::Avalonia.Data.BindingMode.TwoWay) { NameScope = new global::System.WeakReference<global::Avalonia.Controls.INameScope>(nameScope) });
                // Hidden still allows horizontal scrolling but shows no scroll bar.
                scrollViewer.SetValue(global::Avalonia.Controls.ScrollViewer.HorizontalScrollBarVisibilityProperty, global::Avalonia.Controls.Primitives.ScrollBarVisibility.Hidden, priority);
                scrollViewer.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerScrollViewerControl.VectorProperty, new global::Avalonia.Data.Binding("#ItemsRepeater.Vector", global::Avalonia.Data.BindingMode.TwoWay) { NameScope = new global::System.WeakReference<global::Avalonia.Controls.INameScope>(nameScope) });

                var tracksList = new global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl();
                // The tracks list is the viewer's only content, so its Width, taken from
                // WidthScrollViewer, sets how far the viewer can scroll horizontally. For example,
                // a list 3000 pixels wide in an 800-pixel viewport gives 2200 pixels of horizontal
                // travel.
                scrollViewer.Content = tracksList;
                tracksList.Name = "ItemsRepeater";
                nameScope?.Register("ItemsRepeater", tracksList);
                tracksList.Bind(global::Avalonia.Layout.Layoutable.WidthProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.WidthScrollViewerProperty));
                // IsEnabled follows the templated control, so disabling the timeline also disables
                // the tracks list.
                tracksList.Bind(global::Avalonia.Input.InputElement.IsEnabledProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Input.InputElement.IsEnabledProperty));
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.DecreaseButtonPressedCommandProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.DecreaseButtonPressedCommandProperty));
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.DecreaseButtonReleasedCommandProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.DecreaseButtonReleasedCommandProperty));
                // The two-way bindings write changes made in the list back to the templated
                // control: EndTime, IsVisibleTickbar, Maximum, SelectedIndex, Minimum, StartTime
                // and the three zoom values. The command bindings and FilesInformation only flow
                // into the list.
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.EndTimeProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.EndTimeProperty) { Mode = global::Avalonia.Data.BindingMode.TwoWay });
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.FilesInformationProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.FilesInformationProperty));
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.IncreaseButtonPressedCommandProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.IncreaseButtonPressedCommandProperty));
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.IncreaseButtonReleasedCommandProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.IncreaseButtonReleasedCommandProperty));
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.IsVisibleTickbarProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.IsVisibleTickbarProperty) { Mode = global::Avalonia.Data.BindingMode.TwoWay });
                // The list's ItemsSource and its FilesInformation both read FilesInformation from
                // the templated control, so replacing that collection updates the items and the
                // list property together.
                tracksList.Bind(global::Avalonia.Controls.ItemsControl.ItemsSourceProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.FilesInformationProperty));
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.MaximumProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.MaximumProperty) { Mode = global::Avalonia.Data.BindingMode.TwoWay });
                tracksList.Bind(global::Avalonia.Controls.Primitives.SelectingItemsControl.SelectedIndexProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.SelectedIndexProperty) { Mode = global::Avalonia.Data.BindingMode.TwoWay });
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.MinimumProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.MinimumProperty) { Mode = global::Avalonia.Data.BindingMode.TwoWay });
                // This turns off horizontal scrolling inside the list itself, which leaves
                // horizontal movement to the surrounding viewer.
                tracksList.SetValue(global::Avalonia.Controls.ScrollViewer.HorizontalScrollBarVisibilityProperty, global::Avalonia.Controls.Primitives.ScrollBarVisibility.Disabled, priority);
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.StartTimeProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.StartTimeProperty) { Mode = global::Avalonia.Data.BindingMode.TwoWay });
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.ThumbDragCompletedCommandProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.ThumbDragCompletedCommandProperty));
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.ThumbDragStartedCommandProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.ThumbDragStartedCommandProperty));
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.ZoomProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.ZoomProperty) { Mode = global::Avalonia.Data.BindingMode.TwoWay });
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.ZoomMaxProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.ZoomMaxProperty) { Mode = global::Avalonia.Data.BindingMode.TwoWay });
                tracksList.Bind(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerListBoxControl.ZoomMinProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.ZoomMinProperty) { Mode = global::Avalonia.Data.BindingMode.TwoWay });
                var tracksTemplate = new global::Avalonia.Markup.Xaml.Templates.DataTemplate();
                // Each track item is built on demand by XamlClosure_52.Build, in the same lazy way
                // as the files template.
                tracksTemplate.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_52.Build, P_0);
                tracksList.SetValue(global::Avalonia.Controls.ItemsControl.ItemTemplateProperty, tracksTemplate, priority);

                // This grid is the button column of row 1. It is centred vertically and shown only
                // while IsVisibleButtons is true, and its two star rows split its height equally
                // between the two buttons.
                var buttonsGrid = new global::Avalonia.Controls.Grid();
                root.Children.Add(buttonsGrid);
                buttonsGrid.SetValue(global::Avalonia.Controls.Grid.RowProperty, 1, priority);
                buttonsGrid.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 1, priority);
                buttonsGrid.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center, priority);
                buttonsGrid.Bind(global::Avalonia.Visual.IsVisibleProperty, new global::Avalonia.Data.TemplateBinding(global::ZenbeTra.Controls.MediaPlayer.MediaPlayerTimelineControl.IsVisibleButtonsProperty));
                buttonsGrid.RowDefinitions = new global::Avalonia.Controls.RowDefinitions {
                    new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(1.0, global::Avalonia.Controls.GridUnitType.Star)),
                    new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(1.0, global::Avalonia.Controls.GridUnitType.Star)),
                };

                var upperButton = new global::Avalonia.Controls.Button();
                buttonsGrid.Children.Add(upperButton);
                upperButton.SetValue(global::Avalonia.Controls.Grid.RowProperty, 0, priority);
                upperButton.SetValue(global::Avalonia.Layout.Layoutable.HeightProperty, 32.0, priority);
                // The -1 left margin shifts the button one pixel into the column to its left. The
                // border has no left edge, so only its top and right edges are drawn.
                upperButton.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(-1.0, 0.0, 0.0, 0.0), priority);
                upperButton.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Top, priority);
                // ThemeBorderMidBrush is looked up once through P_0 as a static resource when this
                // code runs. Replacing that resource later does not update these buttons.
                DynamicSetters_54.DynamicSetter_1(upperButton, priority, new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension((object)"ThemeBorderMidBrush").ProvideValue(P_0));
                upperButton.SetValue(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty, new global::Avalonia.Thickness(0.0, 1.0, 1.0, 0.0), priority);
                var upperText = new global::Avalonia.Controls.TextBlock();
                upperButton.Content = upperText;
                // Both labels have the font class and the same text. They differ only in their
                // rotation class, so their appearance depends on the styles that match those class
                // names.
                upperText.Classes.Add("FontButtonMediaPlayerTimeline");
                upperText.Classes.Add("Rotate270deg");
                upperText.SetValue(global::Avalonia.Controls.TextBlock.TextProperty, "t", priority);

                var lowerButton = new global::Avalonia.Controls.Button();
                buttonsGrid.Children.Add(lowerButton);
                lowerButton.SetValue(global::Avalonia.Controls.Grid.RowProperty, 1, priority);
                // This button is one pixel taller than the upper one and also has a bottom border
                // edge, so the pair is closed on the top, right and bottom. It sets no
                // VerticalAlignment, so with its fixed height it is centred in its row instead of
                // aligned to the top.
                lowerButton.SetValue(global::Avalonia.Layout.Layoutable.HeightProperty, 33.0, priority);
                lowerButton.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Thickness(-1.0, 0.0, 0.0, 0.0), priority);
                DynamicSetters_54.DynamicSetter_1(lowerButton, priority, new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension((object)"ThemeBorderMidBrush").ProvideValue(P_0));
                lowerButton.SetValue(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty, new global::Avalonia.Thickness(0.0, 1.0, 1.0, 1.0), priority);
                var lowerText = new global::Avalonia.Controls.TextBlock();
                lowerButton.Content = lowerText;
                lowerText.Classes.Add("FontButtonMediaPlayerTimeline");
                lowerText.Classes.Add("Rotate90deg");
                lowerText.SetValue(global::Avalonia.Controls.TextBlock.TextProperty, "t", priority);

                // The root grid is returned without a parent, because nothing above attaches it to
                // one.
                return root;
            }
        }
    }
}
#pragma warning restore 1591

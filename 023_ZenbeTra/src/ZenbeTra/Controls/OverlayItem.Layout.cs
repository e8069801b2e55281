/*
 * Builds the visual tree of one grid tile at runtime: a stream-quality toggle, drop and drag
 * surfaces, a pointer surface for digital zoom, a download overlay, two state borders and a
 * details strip chosen by view type, all stacked in one three-row grid. Almost every visual state
 * comes from bindings to the hosted component's CurrentVisualization and CurrentRecord and to the
 * parent grid's GridItemsCount, so the tile updates without extra code. Zoom gestures arrive as
 * object arrays, are scaled to fractions of the tile's Bounds, and are passed to the parent
 * together with Index. CreateComponent dereferences _component and reads _parent and _type, so
 * those must be set before it runs.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using ReactiveUI;
using ZenbeTra.Controls.Drawing;
using ZenbeTra.Converters;
using Avalonia.Input;
using ZenbeTra.Core.Input;
using ZenbeTra.Localization;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Message;
using System;
using ColorConstants = ZenbeTra.Core.Constants.Colors;

namespace ZenbeTra.Controls
{
    public partial class OverlayItem : TouchPanel, IMessageReceiver
    {
        /// <summary>
        /// Creates every child control and wires its bindings and handlers. It then installs the
        /// finished panel as this control's Child and sets up touch handling. If _type is not
        /// RealTime, Playback or Download, it returns before any child is added.
        /// </summary>
        private void CreateComponent()
        {
            // Font size is recomputed through IntRangeConverter whenever the parent's
            // GridItemsCount changes, so the label scales with the number of tiles.
            var hd = new TextBlock { Text = "SD" };
            hd.Bind(TextBlock.FontSizeProperty, new Binding
            {
                Path = nameof(_parent.GridItemsCount),
                Source = _parent,
                Converter = IntRangeConverter
            });
            // Visible only while CurrentVisualization.StreamType equals Extra; the Main-bound
            // label below occupies the same Panel slot.
            hd.Bind(IsVisibleProperty,
                new Binding
                {
                    Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.StreamType)}",
                    Source = _component,
                    Converter = EnumEqualsConverter,
                    ConverterParameter = "Extra",
                    Mode = BindingMode.OneWay
                });

            // Counterpart label, shown while StreamType equals Main; both labels overlap in one
            // Panel, so the visible text depends on the current stream type.
            var sd = new TextBlock { Text = "HD" };
            sd.Bind(TextBlock.FontSizeProperty, new Binding
            {
                Path = nameof(_parent.GridItemsCount),
                Source = _parent,
                Converter = IntRangeConverter
            });
            sd.Bind(IsVisibleProperty,
                new Binding
                {
                    Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.StreamType)}",
                    Source = _component,
                    Converter = EnumEqualsConverter,
                    ConverterParameter = "Main",
                    Mode = BindingMode.OneWay
                });

            var button = new ToggleButton
            {
                IsHitTestVisible = true,
                Content = new Panel
                {
                    Children =
                    {
                        sd,hd
                    }
                },
                Classes =
                {
                    "Stream"
                }
            };

            // Disabled while the visualization is recording, so the button takes no input during a
            // recording.
            button.Bind(InputElement.IsEnabledProperty,
                new Binding
                {
                    Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.IsRecording)}",
                    Source = _component,
                    Converter = InverseBoolConverter
                });

            // Shown only when all six inputs are true: no digital zoom, no active fisheye,
            // visualization active, pointer hovering this tile, view type LiveView, and a status
            // of Connected or SearchingVideo. For example, a connected live tile under the pointer
            // loses the button as soon as digital zoom turns on.
            button.Bind(IsVisibleProperty,
                new MultiBinding
                {
                    Bindings =
                    {
                        new Binding
                        {
                            Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.IsDigitalZoom)}",
                            Source = _component,
                            Converter = InverseBoolConverter
                        },
                        new Binding
                        {
                            Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.IsFisheyeActive)}",
                            Source = _component,
                            Converter = InverseBoolConverter
                        },
                        new Binding
                        {
                            Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.Active)}",
                            Source = _component
                        },
                        new Binding
                        {
                            Path = nameof(IsHovering),
                            Source = this
                        },
                        new Binding
                        {
                            Path = $"{nameof(_component.ViewType)}",
                            Source = _component,
                            Converter = EnumEqualsConverter,
                            ConverterParameter = "LiveView"
                        },
                        new MultiBinding
                        {
                            Bindings =
                            {
                                new Binding
                                {
                                    // This inner MultiBinding reduces the two status checks to one
                                    // boolean with Or before the outer And evaluates it.
                                    Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.Status)}",
                                    Source = _component,
                                    Converter = EnumEqualsConverter,
                                    ConverterParameter = "Connected"
                                },
                                new Binding
                                {
                                    Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.Status)}",
                                    Source = _component,
                                    Converter = EnumEqualsConverter,
                                    ConverterParameter = "SearchingVideo"
                                }
                            },
                            Converter = BoolConverters.Or
                        }
                    },
                    Converter = BoolConverters.And
                });

            // MarginConverter derives the margin from GridItemsCount, so spacing changes with the
            // grid's tile count.
            button.Bind(MarginProperty,
                new Binding
                {
                    Path = nameof(_parent.GridItemsCount),
                    Source = _parent,
                    Converter = MarginConverter
                });

            // One-way, so the checked state mirrors StreamType == Main and this binding never
            // writes a value back into the visualization.
            button.Bind(ToggleButton.IsCheckedProperty,
                new Binding
                {
                    Path =
                        $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.StreamType)}",
                    Source = _component,
                    Converter = EnumEqualsConverter,
                    ConverterParameter = "Main",
                    Mode = BindingMode.OneWay
                });

            // Tooltips sit on the inner labels, so hovering shows the tip that belongs to
            // whichever label is currently visible.
            ToolTip.SetTip(hd, Localizer.Instance["Common.SD"]);
            ToolTip.SetTip(sd, Localizer.Instance["Common.HD"]);
            // Registered for both tunnel and bubble routes, so one release can reach this handler
            // in each phase unless the event is marked handled first.
            button.AddHandler(PointerReleasedEvent, OnToggleButtonStreamPointerReleased, RoutingStrategies.Bubble | RoutingStrategies.Tunnel);

            // Root of the tile. Tag is assigned Index once here, not bound, so it does not follow
            // later changes to Index.
            _item = new Panel
            {
                Background = Brushes.Transparent,
                Tag = Index,
                Children =
                {
                    new Grid
                    {
                        // Top Auto row holds the stream button, the star row holds the video-area
                        // surfaces, and the bottom Auto row holds the details strip.
                        RowDefinitions =new RowDefinitions("Auto, *, Auto")
                    }
                }
            };
            CreateContextMenu(_item, _type);

            // Drop target in row 1. A drop forwards Index and the dropped data to the parent, and
            // the lambda reads Index at drop time, not when the command is built.
            var dropCanvas = new DropPanel
            {
                IsHitTestVisible = true,
                Background = Brushes.Transparent,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                ItemDroppedCommand = new Command<object>(data => _parent.OnItemDropped(Index, data))
            };
            // Drag source whose Data is the hosted component. It is added after the drop panel in
            // the same row, so it sits above it.
            var dragCanvas = new DragPanel
            {
                IsHitTestVisible = true,
                Background = Brushes.Transparent,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Data = _component
            };
            // ShowPTZ is read from the component's Parent, but PtzAndDragConverter also receives
            // this tile's component as its parameter, so the result can differ per tile.
            dragCanvas.Bind(DragPanel.DragEnabledProperty,
                new Binding
                {
                    Path = nameof(_component.ShowPTZ),
                    Source = _component.Parent,
                    Converter = PtzAndDragConverter,
                    ConverterParameter = _component
                });
            // Taps on the drag surface and on the component itself go to the same handler, so both
            // are treated alike.
            dragCanvas.Tapped += ContentTapped;
            _component.Tapped += ContentTapped;
            dragCanvas.DoubleTapped += ToggleExpand;
            dropCanvas.ItemDroppedCommand = new Command<object>(data => _parent.OnItemDropped(Index, data));

            // Fully opaque light green, used by the pointer canvas for its rectangle colour.
            var borderColor = new SolidColorBrush(Colors.LightGreen, 1);
            var p = new PointerCanvas();
            // The zoom surface accepts input only while CurrentVisualization.IsDigitalZoom is
            // true.
            p.Bind(InputElement.IsEnabledProperty,
                new Binding
                {
                    Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.IsDigitalZoom)}",
                    Source = _component
                });

            // Visible only while the visualization is active and not fisheye.
            p.Bind(IsVisibleProperty, new MultiBinding
            {
                Bindings =
                {
                    new Binding
                    {
                        Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.Active)}",
                        Source = _component
                    },
                    new Binding
                    {
                        Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.IsFisheye)}",
                        Source = _component,
                        Converter = InverseBoolConverter
                    }
                },
                Converter = BoolConverters.And
            });

            // Zoom follows CurrentZoomLevel, and 0 is used when the path cannot resolve or yields
            // null.
            p.Bind(PointerCanvas.ZoomProperty,
                new Binding
                {
                    Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.CurrentZoomLevel)}",
                    Source = _component,
                    FallbackValue = 0,
                    TargetNullValue = 0
                });
            p.ColorRect = borderColor;
            // Each gesture is relayed through a command taking an object; the handlers below
            // unpack it as an array of points and flags.
            p.PointerReleasedCommand = ReactiveCommand.Create<object>(PointerCanvasPointerReleased);
            p.PointerMovedCommand = ReactiveCommand.Create<object>(PointerCanvasPointerMoved);
            p.DoubleClickCommand = ReactiveCommand.Create<object>(PointerCanvasDoubleClick);
            p.PointerWheelChangedCommand = ReactiveCommand.Create<object>(PointerCanvasPointerWheelChanged);

            // Range 0 to 1, so DownloadProgress is treated as a fraction; for example, 0.4 fills
            // 40% of the bar.
            var downloadBar = new ProgressBar
            {
                Classes =
                {
                    "DownloadBar"
                },
                Minimum = 0,
                Maximum = 1,
                Height = 10
            };

            downloadBar.Bind(RangeBase.ValueProperty,
                new Binding
                {
                    Path = nameof(_component.CurrentRecord) + "." + nameof(_component.CurrentRecord.DownloadProgress),
                    Source = _component
                });

            // The glyph size follows the parent's GridButtonFontSize, and a click runs
            // OnStopDownload.
            var stopButton = new Button
            {
                Classes =
                {
                    "FontButton"
                },
                Content = new TextBlock { Text = "3", Classes = { "FontButton" }, [!TextBlock.FontSizeProperty] = new Binding(nameof(GridOverlay.GridButtonFontSize)) { Source = _parent }, Margin = new Thickness(-4, 0, 0, 0) },
                Margin = new Thickness(8, 0, 0, 0),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Command = new Command(OnStopDownload)
            };

            stopButton.Bind(IsVisibleProperty,
                new Binding
                {
                    Path = nameof(_component.CurrentRecord) + "." + nameof(_component.CurrentRecord.DownloadProgress),
                    Source = _component
                });

            // The bar takes the star column and the stop button the Auto column to its right, both
            // in the Auto row. The definitions below leave 10-pixel side gutters and a 20-pixel
            // bottom strip.
            Grid.SetRow(downloadBar, 1);
            Grid.SetColumn(downloadBar, 1);
            Grid.SetRow(stopButton, 1);
            Grid.SetColumn(stopButton, 2);
            // Black backdrop with alpha 204 of 255, about 80% opacity.
            var borderPanel = new Grid
            {
                Children =
                {
                    downloadBar, stopButton
                },
                RowDefinitions = new RowDefinitions("*,Auto, 20"),
                ColumnDefinitions = new ColumnDefinitions("10, *, Auto,10"),

                Background = new SolidColorBrush(Color.FromArgb(204, 0, 0, 0), 1)
            };
            // Shown only while CurrentRecord.IsDownloading is true. When CurrentRecord is null,
            // the path fails and FallbackValue keeps the overlay hidden.
            borderPanel.Bind(IsVisibleProperty, new Binding
            {
                Path = nameof(_component.CurrentRecord) + "." + nameof(_component.CurrentRecord.IsDownloading),
                Source = _component,
                FallbackValue = false
            });

            // Left in row 0 but spanning all three rows, so the overlay covers the whole tile.
            Grid.SetRowSpan(borderPanel, 3);

            Control detailsView = _type switch
            {
                ViewType.RealTime => CreateLiveDetailsContent(),
                ViewType.Playback => CreateRecordDetailsContent(),
                ViewType.Download => CreateFileDetailsContent(),
                _ => null,
            };

            // Unknown view type: nothing is added to the grid, Child stays unset and touch
            // handling is never set up.
            if (detailsView == null)
            {
                return;
            }

            // Visible only while the pointer canvas is not pressed and the pointer is over this
            // tile; for example, it hides during a press on the zoom surface. Both fallbacks are
            // false, so an unresolved binding hides it.
            detailsView.Bind(IsVisibleProperty, new MultiBinding
            {
                Bindings =
                {
                    new Binding
                    {
                        Path = $"{nameof(p.IsPressed)}",
                        Source = p,
                        Converter = InverseBoolConverter,
                        Mode = BindingMode.OneWay,
                        FallbackValue = false,
                        TargetNullValue = false
                    },
                    new Binding
                    {
                        Path = $"{nameof(IsHovering)}",
                        Source = this,
                        Mode= BindingMode.OneWay,
                        FallbackValue = false,
                        TargetNullValue = false
                    },
                },
                Converter = BoolConverters.And
            });

            // Red border, visible while IsRecording is true. Negative margins extend it 2 pixels
            // past the left, right and bottom edges and 1 pixel past the top.
            var selectedBorder = new Border
            {
                BorderBrush = new SolidColorBrush(Colors.Red),
                BorderThickness= new Thickness(2),
                Margin = new Thickness(-2, -1, -2, -2),
                HorizontalAlignment= HorizontalAlignment.Stretch, 
                VerticalAlignment= VerticalAlignment.Stretch, 
                [!IsVisibleProperty] = new Binding
                {
                    Path = $"{nameof(_component.CurrentVisualization)}.{nameof(_component.CurrentVisualization.IsRecording)}",
                    Source = _component
                }
            };

            Grid.SetRowSpan(selectedBorder, 3);

            // Main-colour border that mirrors the component's IsSelectedProperty through a direct
            // property binding.
            var isRecordingBorder = new Border
            {
                BorderBrush = new SolidColorBrush(ColorConstants.MainColor),
                BorderThickness = new Thickness(2),
                Margin = new Thickness(-2, -1, -2, -2),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                [!IsVisibleProperty] = _component[!VideoGridItem.IsSelectedProperty]
            };

            // The order of these Add calls sets z-order, and later children draw on top. The
            // details strip and both borders lie above the download overlay, which lies above the
            // zoom, drag and drop surfaces. When both borders show, the red one draws over the
            // main-colour one.
            Grid.SetRowSpan(isRecordingBorder, 3);
            ((Grid)_item.Children[0]).Children.Add(button);
            ((Grid)_item.Children[0]).Children.Add(dropCanvas);
            ((Grid)_item.Children[0]).Children.Add(dragCanvas);
            ((Grid)_item.Children[0]).Children.Add(p);
            ((Grid)_item.Children[0]).Children.Add(borderPanel);
            ((Grid)_item.Children[0]).Children.Add(isRecordingBorder);
            ((Grid)_item.Children[0]).Children.Add(selectedBorder);
            ((Grid)_item.Children[0]).Children.Add(detailsView);

            // Rows are assigned after insertion; attached properties are read at layout, so this
            // order is harmless. The zoom canvas spans rows 1 and 2, reaching under the details
            // strip.
            Grid.SetRow(button, 0);
            Grid.SetRow(dragCanvas, 1);
            Grid.SetRow(dropCanvas, 1);
            Grid.SetRow(p, 1);
            Grid.SetRow(detailsView, 2);
            Grid.SetRowSpan(p, 2);
            // A transparent, non-null background makes the whole control area hit-testable for
            // pointer input.
            Background = Brushes.Transparent;
            Child = _item;

            // Touch handling is set up last, once Child exists.
            this.SetupTouchEvents();
        }

        /// <summary>
        /// Turns a pointer drag into a digital-zoom pan and sends it to the parent with Index and
        /// SdkComponent.
        /// </summary>
        public void PointerCanvasPointerMoved(object obj)
        {
            // Expects exactly four elements: two Points, an int, and a bool that must be true. Any
            // other shape or a false flag is ignored silently.
            if (obj is object[] o && o.Length == 4 && o[0] is Point r && o[1] is Point e && o[2] is int i && o[3] is bool b && b )
            {
                // A zero in the int slot ends the call without panning.
                if (i == 0)
                {
                    return;
                }
                // Each delta is the first point minus the second, divided by the tile size. For
                // example, r.X 300 and e.X 200 on a 400-wide tile give DeltaX 0.25. A zero-size
                // Bounds yields infinite or NaN doubles rather than an exception.
                var parameters = new DigitalZoomEventParameters
                {
                    Type = DigitalZoomEventType.Pan,
                    DeltaX = (r.X - e.X) / Bounds.Width,
                    DeltaY = (r.Y - e.Y) / Bounds.Height,
                };

                _parent.OnDigitalZoom(Index, parameters, SdkComponent);
            }
        }

        /// <summary>
        /// Turns two corner points into a rectangle expressed as fractions of the tile and sends it
        /// to the parent with type Off.
        /// </summary>
        public void PointerCanvasDoubleClick(object obj)
        {
            // Expects three elements: two Points and an int. Any other shape is ignored.
            if (obj is object[] o && o.Length == 3 && o[0] is Point r && o[1] is Point e && o[2] is int i)
            {
                // Min and Max make the rectangle the same whichever corner came first. For
                // example, r = (300, 50) and e = (100, 250) give start (100, 50) and size 200 by
                // 200.
                var startX = Math.Min(r.X, e.X);
                var startY = Math.Min(r.Y, e.Y);
                var width = Math.Max(r.X, e.X) - startX;
                var height = Math.Max(r.Y, e.Y) - startY;

                // On a 400 by 400 tile, that example becomes X 0.25, Y 0.125, DeltaX 0.5 and
                // DeltaY 0.5.
                var parameters = new DigitalZoomEventParameters
                {
                    Type = DigitalZoomEventType.Off,
                    DeltaX = width / Bounds.Width,
                    DeltaY = height / Bounds.Height,
                    X = startX / Bounds.Width,
                    Y = startY / Bounds.Height
                };

                _parent.OnDigitalZoom(Index, parameters, SdkComponent);
            }
        }
    }
}

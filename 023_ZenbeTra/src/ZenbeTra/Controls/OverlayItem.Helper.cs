/*
 * Builds the right-click context menu of an overlay cell for one of three view types, Live,
 * Playback and File, and attaches it to a given control. CreateContextMenu first prepares several
 * MultiBinding objects that decide when items are enabled. It then appends MenuItem instances to
 * one list in display order, choosing blocks with if statements on the ViewType and on Features
 * flags. Headers, highlight colours, check marks, visibility and enabled states are bound to
 * properties reached through _component, so items follow CurrentVisualization and CurrentRecord as
 * those change. Clicks go to Command objects that call handler methods of the OverlayItem partial
 * class, and the finished menu is stored in _contextMenu as well as on the control.
 */
using System.Collections.Generic;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;

using ZenbeTra.Controls.MenuItems;
using ZenbeTra.Converters;
using static ZenbeTra.Core.Constants;
using ZenbeTra.Core.Input;
using ZenbeTra.Localization;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Message;


namespace ZenbeTra.Controls
{
    public partial class OverlayItem : TouchPanel, IMessageReceiver
    {
        /// <summary>
        /// Fills a list with menu items for the given ViewType and sets the resulting ContextMenu
        /// on control. The view type only chooses which blocks run, while the bindings read their
        /// values at run time. Each binding captures the _component reference held at this moment
        /// as its Source, so assigning a different _component later does not rewire a menu that was
        /// already built. Calling the method again builds a wholly new menu and replaces both
        /// control.ContextMenu and _contextMenu.
        /// </summary>
        private void CreateContextMenu(Control control, ViewType type)
        {
            // Items appear in the menu in the order they are added to this list, so moving an Add
            // call moves the item on screen. Separators are ordinary MenuItem entries whose Header
            // is "-", which Avalonia's menu template draws as a separator line.
            var contextMenus = new List<MenuItem>();

            // Enabled condition for the IVS item in Live view. Four inputs reach
            // AndMultiValueConverter in this order: the visualization's Active flag,
            // IsFisheyeActive through InverseBoolConverter, Status through
            // ComponentStatusIconDisableToReverseBoolConverter, and IsDigitalZoom through
            // InverseBoolConverter. The Status and IsDigitalZoom inputs carry false through
            // FallbackValue and TargetNullValue when their path cannot be resolved or yields null,
            // so a missing visualization or a null status feeds false into the combination.
            var binding = new MultiBinding
            {
                Bindings = new List<IBinding>
                {
                    new Binding
                    {
                        // Active opens every enabled condition in this method. It sets no
                        // converter, FallbackValue or mode, so it passes the raw Active value as
                        // the first element of the values the converter receives.
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    },
                    new Binding
                    {
                        Path = "CurrentVisualization.IsFisheyeActive",
                        Source = _component,
                        Converter = InverseBoolConverter
                    },
                    new Binding
                    {
                        Path = "CurrentVisualization.Status",
                        Source = _component,
                        Converter = ComponentStatusIconDisableToReverseBoolConverter,
                        Mode = BindingMode.OneWay,
                        FallbackValue = false,
                        TargetNullValue = false
                    },
                    new Binding
                    {
                        Path = "CurrentVisualization.IsDigitalZoom",
                        Source = _component,
                        Mode = BindingMode.OneWay,
                        FallbackValue = false,
                        TargetNullValue = false,
                        Converter = InverseBoolConverter
                    }
                },
                Converter = AndMultiValueConverter
            };

            // Enabled condition for the IVS item in File view, also fed to AndMultiValueConverter.
            // On top of the Live inputs it adds CurrentRecord.IsPlayBackReverse through
            // InverseBoolConverter and CurrentVisualization.IsDAV taken as is. The
            // reverse-playback input has true as FallbackValue and TargetNullValue, so when
            // CurrentRecord is null this input is true and does not by itself hold the item
            // disabled, while IsDAV falls back to false.
            var bindingEnableControlRecordStatusActive = new MultiBinding
            {
                Bindings = new List<IBinding>
                {
                    new Binding
                    {
                        // Same Active input as in the Live condition. The order of bindings here
                        // is the order of the values array AndMultiValueConverter receives, so
                        // inserting an input shifts the positions of all later ones.
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    },
                    new Binding
                    {
                        Path = "CurrentVisualization.IsFisheyeActive",
                        Source = _component,
                        Converter = InverseBoolConverter
                    },
                    new Binding
                    {
                        Path = "CurrentRecord.IsPlayBackReverse",
                        Source = _component,
                        Converter = InverseBoolConverter,
                        FallbackValue = true,
                        TargetNullValue = true
                    },
                    new Binding
                    {
                        Path = "CurrentVisualization.Status",
                        Source = _component,
                        Converter = ComponentStatusIconDisableToReverseBoolConverter,
                        Mode = BindingMode.OneWay,
                        FallbackValue = false,
                        TargetNullValue = false
                    },
                    new Binding
                    {
                        Path = "CurrentVisualization.IsDAV",
                        Source = _component,
                        Mode = BindingMode.OneWay,
                        FallbackValue = false,
                        TargetNullValue = false
                    },
                    new Binding
                    {
                        Path = "CurrentVisualization.IsDigitalZoom",
                        Source = _component,
                        Mode = BindingMode.OneWay,
                        FallbackValue = false,
                        TargetNullValue = false,
                        Converter = InverseBoolConverter
                    }
                },
                Converter = AndMultiValueConverter
            };


            // Enabled condition for the IVS item in Playback view. It joins Active with
            // CurrentRecord.IsDownloading and CurrentVisualization.IsDigitalZoom, the last two
            // each passed through InverseBoolConverter with false as both fallback and null value,
            // all combined by AndMultiValueConverter.
            var bindingRecord = new MultiBinding
            {
                Bindings = new List<IBinding>
                {
                    new Binding
                    {
                        // Active input for the Playback IVS condition; the status and fisheye
                        // inputs used by the Live and File conditions are absent here.
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    },
                    new Binding
                    {
                        Path = "CurrentRecord.IsDownloading",
                        Source = _component,
                        Mode = BindingMode.OneWay,
                        FallbackValue = false,
                        TargetNullValue = false,
                        Converter = InverseBoolConverter
                    },
                    new Binding
                    {
                        Path = "CurrentVisualization.IsDigitalZoom",
                        Source = _component,
                        Mode = BindingMode.OneWay,
                        FallbackValue = false,
                        TargetNullValue = false,
                        Converter = InverseBoolConverter
                    }
                },
                Converter = AndMultiValueConverter
            };

            // Condition of Active and the converted IsDownloading, without the zoom input of
            // bindingRecord. It enables Close channel and Close all channels in Playback view and
            // the Digital zoom item in File view, so those items do not depend on whether digital
            // zoom is currently on.
            var bindingRecordMenu = new MultiBinding
            {
                Bindings = new List<IBinding>
                {
                    new Binding
                    {
                        // Active input; the second input is CurrentRecord.IsDownloading, passed
                        // through InverseBoolConverter with false as fallback and null value, so a
                        // missing record feeds false.
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    },
                    new Binding
                    {
                        Path = "CurrentRecord.IsDownloading",
                        Source = _component,
                        Mode = BindingMode.OneWay,
                        FallbackValue = false,
                        TargetNullValue = false,
                        Converter = InverseBoolConverter
                    }
                },
                Converter = AndMultiValueConverter
            };

            // The most widely shared condition: Active plus Status through
            // ComponentStatusIconDisableToReverseBoolConverter, joined by a
            // MenuItemEnableConnectionConverter instance. Expand, AspectRatio, Color adjustments,
            // recording, playback, audio, picture, zoom, download, export and Playback speed items
            // all bind to this one object; each assignment through the indexer creates its own
            // subscription on the target item, so one MultiBinding object can serve many items.
            var bindingActive = new MultiBinding
            {
                Bindings = new List<IBinding>
                {
                    new Binding
                    {
                        // Active is the first value MenuItemEnableConnectionConverter receives and
                        // the converted status the second. The same converter type, with
                        // IsFisheyeActive in first place, enables the fisheye zoom item further
                        // down.
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    },
                    new Binding
                    {
                        Path = "CurrentVisualization.Status",
                        Source = _component,
                        Converter = ComponentStatusIconDisableToReverseBoolConverter,
                        Mode = BindingMode.OneWay,
                        FallbackValue = false,
                        TargetNullValue = false
                    }
                },
                Converter = new MenuItemEnableConnectionConverter()
            };

            // Enables the StreamType submenu in Live view. The inner MultiBinding uses Avalonia's
            // BoolConverters.Or over two Status checks made by EnumEqualsConverter with the
            // parameters "Connected" and "SearchingVideo", and the outer BoolConverters.And joins
            // that result with Active. Example: Active true and a status matching "SearchingVideo"
            // give Or true and then And true, so the submenu is enabled; Active true with a status
            // matching neither gives Or false and the submenu is disabled.
            var bindingConnection = new MultiBinding
            {
                Bindings = new List<IBinding>
                {
                    new Binding
                    {
                        // Active is the outer And's first input; BoolConverters.And yields true
                        // only when every one of its inputs is true.
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    },
                    new MultiBinding
                    {
                        Bindings = new List<IBinding>
                        {
                            new Binding
                            {
                                // Both inner bindings read the same Status path and differ only in
                                // ConverterParameter. FallbackValue and TargetNullValue of false
                                // keep a missing or null status from counting as a match in the
                                // Or.
                                Path = "CurrentVisualization.Status",
                                Source = _component,
                                Converter = EnumEqualsConverter,
                                ConverterParameter = "Connected",
                                FallbackValue = false,
                                TargetNullValue = false
                            },
                            new Binding
                            {
                                Path = "CurrentVisualization.Status",
                                Source = _component,
                                Converter = EnumEqualsConverter,
                                ConverterParameter = "SearchingVideo",
                                FallbackValue = false,
                                TargetNullValue = false
                            }
                        },
                        Converter = BoolConverters.Or
                    }
                },
                Converter = BoolConverters.And
            };

            // Enabled condition for the bidirectional audio item in Live view: raw Active and raw
            // Status, with no per-input converters or fallbacks, handed to a
            // BidirectionalMenuItemEnabledConverter that decides from both values.
            var bindingNetLoading = new MultiBinding
            {
                Bindings = new List<IBinding>
                {
                    new Binding
                    {
                        // Status is passed unconverted here, unlike in the other conditions, so
                        // the converter receives the status value itself as its second input.
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    },
                    new Binding
                    {
                        Path = "CurrentVisualization.Status",
                        Source = _component
                    }
                },
                Converter = new BidirectionalMenuItemEnabledConverter()
            };

            // Same inputs and converter type as bindingNetLoading, built as a separate object with
            // its own converter instance; it enables the start and stop audio toggle in Live view.
            // Editing one of these two conditions does not change the other.
            var bindingNetLoadingForFile = new MultiBinding
            {
                Bindings = new List<IBinding>
                {
                    new Binding
                    {
                        // Raw Active and raw Status again, in the same order as in
                        // bindingNetLoading.
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    },
                    new Binding
                    {
                        Path = "CurrentVisualization.Status",
                        Source = _component
                    }
                },
                Converter = new BidirectionalMenuItemEnabledConverter()
            };

            // Picks the enabled condition for the IVS item from the view type: Live uses binding,
            // Playback uses bindingRecord, File uses bindingEnableControlRecordStatusActive. Any
            // other ViewType value gets a new MultiBinding with no inputs and no converter.
            var analyticsEnabledBinding = type switch
            {
                ViewType.Live => binding,
                ViewType.Playback => bindingRecord,
                ViewType.File => bindingEnableControlRecordStatusActive,
                _ => new MultiBinding()
            };

            // The IVS submenu is added only when Features.IsIVS is set at the moment the menu is
            // built, so a later change of the flag shows only in menus built afterwards. The
            // parent item's colour comes from IsIVSEnable through
            // ForegroundHighlightColorConverter, it is enabled by analyticsEnabledBinding, and it
            // is followed by its own separator. Each child keeps a CheckBox icon bound to its own
            // flag and is enabled by IsDigitalZoom through InverseBoolConverter.
            if (Features.IsIVS)
            {
                // IVS
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["MenuIsIVSEnable"],
                    [!TemplatedControl.ForegroundProperty] = new Binding
                    {
                        Source = _component,
                        Path = "CurrentVisualization.IsIVSEnable",
                        Converter = new ForegroundHighlightColorConverter()
                    },
                    [!InputElement.IsEnabledProperty] = analyticsEnabledBinding,
                    ItemsSource = new MenuItem[]
                    {
                        // Rules
                        new MenuItem()
                        {
                            // StaysOpenOnClick lets several analytics layers be toggled in one
                            // visit. The checkbox icons only mirror state: IsHitTestVisible =
                            // false routes clicks to the menu item's command. The three items send
                            // IVS.TripwiresIntrusion, IVS.AlarmEvents and IVS.MotionDetection to the same handler, which
                            // tells them apart by that parameter.
                            StaysOpenOnClick = true,
                            Classes = { "WithCheckbox" },
                            Header = Localizer.Instance["Tooltip.Rules"],
                            [!InputElement.IsEnabledProperty] = new Binding
                            {
                                Source = this,
                                Path = "CurrentVisualization.IsDigitalZoom",
                                Converter = InverseBoolConverter
                            },
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Source = _component,
                                Path = "CurrentVisualization.IsIVSRuleEnable",
                                Converter = new ForegroundHighlightColorConverter()
                            },
                            Command = new Command<IVS>(OnIVSChanged),
                            CommandParameter = IVS.TripwiresIntrusion,
                            Icon = new CheckBox
                            {
                                Width = 20,
                                Height = 20,
                                Margin = Thickness.Parse("2"),
                                [!ToggleButton.IsCheckedProperty] = new Binding
                                {
                                    Path = "CurrentVisualization.IsIVSRuleEnable",
                                    Source = _component
                                },
                                IsHitTestVisible = false
                            }
                        },
                        // Alarms and events
                        new MenuItem
                        {
                            StaysOpenOnClick = true,
                            Classes = { "WithCheckbox" },
                            Header = Localizer.Instance["Tooltip.AlarmsEvents"],
                            [!InputElement.IsEnabledProperty] = new Binding
                            {
                                Source = _component,
                                Path = "CurrentVisualization.IsDigitalZoom",
                                Converter = InverseBoolConverter
                            },
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Source = _component,
                                Path = "CurrentVisualization.IsIVSAlarmEventEnable",
                                Converter = new ForegroundHighlightColorConverter()
                            },
                            Command = new Command<IVS>(OnIVSChanged),
                            CommandParameter = IVS.AlarmEvents,
                            Icon = new CheckBox
                            {
                                Width = 20,
                                Height = 20,
                                Margin = Thickness.Parse("2"),
                                [!ToggleButton.IsCheckedProperty] = new Binding
                                {
                                    Path = "CurrentVisualization.IsIVSAlarmEventEnable",
                                    Source = _component,
                                    Mode = BindingMode.TwoWay
                                },
                                IsHitTestVisible = false
                            }
                        },
                        // Motion Detection
                        new MenuItem
                        {
                            StaysOpenOnClick = true,
                            Classes = { "WithCheckbox" },
                            Header = Localizer.Instance["Tooltip.MotionDetection"],
                            [!InputElement.IsEnabledProperty] = new Binding
                            {
                                Source = _component,
                                Path = "CurrentVisualization.IsDigitalZoom",
                                Converter = InverseBoolConverter
                            },
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Source = _component,
                                Path = "CurrentVisualization.IsIVSMotionDetectionEnable",
                                Converter = new ForegroundHighlightColorConverter()
                            },
                            Command = new Command<IVS>(OnIVSChanged),
                            CommandParameter = IVS.MotionDetection,
                            Icon = new CheckBox
                            {
                                Width = 20,
                                Height = 20,
                                Margin = Thickness.Parse("2"),
                                [!ToggleButton.IsCheckedProperty] = new Binding
                                {
                                    Path = "CurrentVisualization.IsIVSMotionDetectionEnable",
                                    Source = _component,
                                    Mode = BindingMode.TwoWay
                                },
                                IsHitTestVisible = false
                            }
                        }
                    }
                });

                // -
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = "-"
                });
            }

            // Expand
            if (type == ViewType.Live)
            {
                // Live view expand toggle. Its header comes from IsExpanded through
                // BoolToExpandFontTooltipConverter rather than from a fixed string, so the text
                // follows the expanded state while the command stays OnToggleExpand in both
                // states. HeaderProperty is reached through HeaderedSelectingItemsControl, the
                // base type of MenuItem that defines it.
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    [!HeaderedSelectingItemsControl.HeaderProperty] = new Binding
                    {
                        Source = _component,
                        Path = "CurrentVisualization.IsExpanded",
                        Converter = new BoolToExpandFontTooltipConverter()
                    },
                    Command = new Command(OnToggleExpand),
                    [!InputElement.IsEnabledProperty] = bindingActive
                });
            }
            else if (type == ViewType.Playback)
            {
                // Playback view gets the same expand item as Live, built as a separate instance
                // with its own bindings; File view adds none.
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    [!HeaderedSelectingItemsControl.HeaderProperty] = new Binding
                    {
                        Source = _component,
                        Path = "CurrentVisualization.IsExpanded",
                        Converter = new BoolToExpandFontTooltipConverter()
                    },
                    Command = new Command(OnToggleExpand),
                    [!InputElement.IsEnabledProperty] = bindingActive
                });
            }

            // AspectRatio
            contextMenus.Add(new MenuItem
            {
                Classes = { "WithoutCheckbox" },
                Header = Localizer.Instance["MenuAspectRatio"],
                [!InputElement.IsEnabledProperty] = bindingActive,
                ItemsSource = new MenuItem[]
                {
                    // Original
                    new MenuItem
                    {
                        // The AspectRatio submenu has eleven entries, each sending its AspectRatio
                        // value to OnAspectRatioChange and staying open after a click, so another
                        // ratio can be picked at once. Check marks read _component.AspectRatio,
                        // not CurrentVisualization, through AspectRatioConverter with the entry's
                        // own value as parameter, OneWay so the checkbox never writes back.
                        // Example: choosing 16:9 sends Ratio16by9, and once AspectRatio changes
                        // every checkbox re-evaluates against its own parameter.
                        StaysOpenOnClick = true,
                        Header = Localizer.Instance["AspectRatioOriginal"],
                        Command = new Command<AspectRatio>(OnAspectRatioChange),
                        CommandParameter = AspectRatio.Original,
                        Classes = { "WithCheckbox" },
                        Icon = new CheckBox
                        {
                            Width = 20,
                            Height = 20,
                            Margin = Thickness.Parse("2"),
                            [!ToggleButton.IsCheckedProperty] = new Binding
                            {
                                Path = "AspectRatio",
                                Source = _component,
                                Converter = AspectRatioConverter,
                                ConverterParameter = AspectRatio.Original,
                                Mode = BindingMode.OneWay
                            },
                            IsHitTestVisible = false
                        }
                    },
                    // Fullscreen
                    new MenuItem
                    {
                        StaysOpenOnClick = true,
                        Classes = { "WithCheckbox" },
                        Header = Localizer.Instance["AspectRatioFullScreen"],
                        Command = new Command<AspectRatio>(OnAspectRatioChange),
                        CommandParameter = AspectRatio.FullScreen,
                        Icon = new CheckBox
                        {
                            Width = 20,
                            Height = 20,
                            Margin = Thickness.Parse("2"),
                            [!ToggleButton.IsCheckedProperty] = new Binding
                            {
                                Path = "AspectRatio",
                                Source = _component,
                                Converter = AspectRatioConverter,
                                ConverterParameter = AspectRatio.FullScreen,
                                Mode = BindingMode.OneWay
                            },
                            IsHitTestVisible = false
                        }
                    },
                    // 1:1
                    new MenuItem
                    {
                        StaysOpenOnClick = true,
                        Classes = { "WithCheckbox" },
                        Header = Localizer.Instance["AspectRatio1by1"],
                        Command = new Command<AspectRatio>(OnAspectRatioChange),
                        CommandParameter = AspectRatio.Ratio1by1,
                        Icon = new CheckBox
                        {
                            Width = 20,
                            Height = 20,
                            Margin = Thickness.Parse("2"),
                            [!ToggleButton.IsCheckedProperty] = new Binding
                            {
                                Path = "AspectRatio",
                                Source = _component,
                                Converter = AspectRatioConverter,
                                ConverterParameter = AspectRatio.Ratio1by1,
                                Mode = BindingMode.OneWay
                            },
                            IsHitTestVisible = false
                        }
                    },
                    // 4:3
                    new MenuItem
                    {
                        StaysOpenOnClick = true,
                        Classes = { "WithCheckbox" },
                        Header = Localizer.Instance["AspectRatio4by3"],
                        Command = new Command<AspectRatio>(OnAspectRatioChange),
                        CommandParameter = AspectRatio.Ratio4by3,
                        Icon = new CheckBox
                        {
                            Width = 20,
                            Height = 20,
                            Margin = Thickness.Parse("2"),
                            [!ToggleButton.IsCheckedProperty] = new Binding
                            {
                                Path = "AspectRatio",
                                Source = _component,
                                Converter = AspectRatioConverter,
                                ConverterParameter = AspectRatio.Ratio4by3,
                                Mode = BindingMode.OneWay
                            },
                            IsHitTestVisible = false
                        }
                    },
                    // 3:4
                    new MenuItem
                    {
                        StaysOpenOnClick = true,
                        Classes = { "WithCheckbox" },
                        Header = Localizer.Instance["AspectRatio3by4"],
                        Command = new Command<AspectRatio>(OnAspectRatioChange),
                        CommandParameter = AspectRatio.Ratio3by4,
                        Icon = new CheckBox
                        {
                            Width = 20,
                            Height = 20,
                            Margin = Thickness.Parse("2"),
                            [!ToggleButton.IsCheckedProperty] = new Binding
                            {
                                Path = "AspectRatio",
                                Source = _component,
                                Converter = AspectRatioConverter,
                                ConverterParameter = AspectRatio.Ratio3by4,
                                Mode = BindingMode.OneWay
                            },
                            IsHitTestVisible = false
                        }
                    },
                    // 5:4
                    new MenuItem
                    {
                        StaysOpenOnClick = true,
                        Classes = { "WithCheckbox" },
                        Header = Localizer.Instance["AspectRatio5by4"],
                        Command = new Command<AspectRatio>(OnAspectRatioChange),
                        CommandParameter = AspectRatio.Ratio5by4,
                        Icon = new CheckBox
                        {
                            Width = 20,
                            Height = 20,
                            Margin = Thickness.Parse("2"),
                            [!ToggleButton.IsCheckedProperty] = new Binding
                            {
                                Path = "AspectRatio",
                                Source = _component,
                                Converter = AspectRatioConverter,
                                ConverterParameter = AspectRatio.Ratio5by4,
                                Mode = BindingMode.OneWay
                            },
                            IsHitTestVisible = false
                        }
                    },
                    // 4:5
                    new MenuItem
                    {
                        StaysOpenOnClick = true,
                        Classes = { "WithCheckbox" },
                        Header = Localizer.Instance["AspectRatio4by5"],
                        Command = new Command<AspectRatio>(OnAspectRatioChange),
                        CommandParameter = AspectRatio.Ratio4by5,
                        Icon = new CheckBox
                        {
                            Width = 20,
                            Height = 20,
                            Margin = Thickness.Parse("2"),
                            [!ToggleButton.IsCheckedProperty] = new Binding
                            {
                                Path = "AspectRatio",
                                Source = _component,
                                Converter = AspectRatioConverter,
                                ConverterParameter = AspectRatio.Ratio4by5,
                                Mode = BindingMode.OneWay
                            },
                            IsHitTestVisible = false
                        }
                    },
                    // 16:9
                    new MenuItem
                    {
                        StaysOpenOnClick = true,
                        Classes = { "WithCheckbox" },
                        Header = Localizer.Instance["AspectRatio16by9"],
                        Command = new Command<AspectRatio>(OnAspectRatioChange),
                        CommandParameter = AspectRatio.Ratio16by9,
                        Icon = new CheckBox
                        {
                            Width = 20,
                            Height = 20,
                            Margin = Thickness.Parse("2"),
                            [!ToggleButton.IsCheckedProperty] = new Binding
                            {
                                Path = "AspectRatio",
                                Source = _component,
                                Converter = AspectRatioConverter,
                                ConverterParameter = AspectRatio.Ratio16by9,
                                Mode = BindingMode.OneWay
                            },
                            IsHitTestVisible = false
                        }
                    },
                    // 9:16
                    new MenuItem
                    {
                        StaysOpenOnClick = true,
                        Classes = { "WithCheckbox" },
                        Header = Localizer.Instance["AspectRatio9by16"],
                        Command = new Command<AspectRatio>(OnAspectRatioChange),
                        CommandParameter = AspectRatio.Ratio9by16,
                        Icon = new CheckBox
                        {
                            Width = 20,
                            Height = 20,
                            Margin = Thickness.Parse("2"),
                            [!ToggleButton.IsCheckedProperty] = new Binding
                            {
                                Path = "AspectRatio",
                                Source = _component,
                                Converter = AspectRatioConverter,
                                ConverterParameter = AspectRatio.Ratio9by16,
                                Mode = BindingMode.OneWay
                            },
                            IsHitTestVisible = false
                        }
                    },
                    // 64:9
                    new MenuItem
                    {
                        StaysOpenOnClick = true,
                        Classes = { "WithCheckbox" },
                        Header = Localizer.Instance["AspectRatio64by9"],
                        Command = new Command<AspectRatio>(OnAspectRatioChange),
                        CommandParameter = AspectRatio.Ratio64by9,
                        Icon = new CheckBox
                        {
                            Width = 20,
                            Height = 20,
                            Margin = Thickness.Parse("2"),
                            [!ToggleButton.IsCheckedProperty] = new Binding
                            {
                                Path = "AspectRatio",
                                Source = _component,
                                Converter = AspectRatioConverter,
                                ConverterParameter = AspectRatio.Ratio64by9,
                                Mode = BindingMode.OneWay
                            },
                            IsHitTestVisible = false
                        }
                    },
                    // 9:64
                    new MenuItem
                    {
                        StaysOpenOnClick = true,
                        Classes = { "WithCheckbox" },
                        Header = Localizer.Instance["AspectRatio9by64"],
                        Command = new Command<AspectRatio>(OnAspectRatioChange),
                        CommandParameter = AspectRatio.Ratio9by64,
                        Icon = new CheckBox
                        {
                            Width = 20,
                            Height = 20,
                            Margin = Thickness.Parse("2"),
                            [!ToggleButton.IsCheckedProperty] = new Binding
                            {
                                Path = "AspectRatio",
                                Source = _component,
                                Converter = AspectRatioConverter,
                                ConverterParameter = AspectRatio.Ratio9by64,
                                Mode = BindingMode.OneWay
                            },
                            IsHitTestVisible = false
                        }
                    }
                }
            });

            // Close channel and Close all channels are added only in Live and Playback views. Live
            // enables them from Active alone; Playback uses bindingRecordMenu, so they are
            // disabled while a download of the record is running. File view has neither item.
            if (type == ViewType.Live)
            {
                // Close channel
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["MenuCloseChannel"],
                    Command = new Command(OnCloseChannel),
                    [!InputElement.IsEnabledProperty] = new Binding
                    {
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    }
                });

                // Close all channels
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["MenuCloseAllChannels"],
                    Command = new Command(OnCloseAllChannels),
                    [!InputElement.IsEnabledProperty] = new Binding
                    {
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    }
                });
            }
            else if (type == ViewType.Playback)
            {
                // Close channel
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["MenuCloseChannel"],
                    Command = new Command(OnCloseChannel),
                    [!InputElement.IsEnabledProperty] = bindingRecordMenu
                });

                // Close all channels
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["MenuCloseAllChannels"],
                    Command = new Command(OnCloseAllChannels),
                    [!InputElement.IsEnabledProperty] = bindingRecordMenu
                });
            }

            // -
            contextMenus.Add(new MenuItem
            {
                Classes = { "WithoutCheckbox" },
                Header = "-"
            });

            // image setting
            contextMenus.Add(new MenuItem
            {
                Classes = { "WithoutCheckbox" },
                Header = Localizer.Instance["VideoSettings.ColorAdjustments"],
                Command = new Command(ColorAdjustments),
                [!InputElement.IsEnabledProperty] = bindingActive
            });


            // Playback-only block, opened by a separator: Play, Pause, reverse direction, audio
            // start and stop, picture and digital zoom. Play shows from CurrentRecord.IsPaused and
            // Pause from IsPaused through InverseBoolConverter; both fall back to false, so with
            // no record neither is visible. The direction item's header picks one of two localized
            // strings through ReturnsStringConverter, and the item exists on screen only if
            // Features.EnableReversePlayback was set when the menu was built.
            if (type == ViewType.Playback)
            {
                // -
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = "-"
                });

                // Play
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["Tooltip.Play"],
                    Command = new Command(OnPlay),
                    [!InputElement.IsEnabledProperty] = bindingActive,
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentRecord.IsPaused",
                        Source = _component,
                        FallbackValue = false
                    },
                });
                // Pause
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["Tooltip.Pause"],
                    Command = new Command(OnPause),
                    [!InputElement.IsEnabledProperty] = bindingActive,
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentRecord.IsPaused",
                        Source = _component,
                        Converter = InverseBoolConverter,
                        FallbackValue = false
                    },
                });
                // PlayBackDirection
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    [!HeaderedSelectingItemsControl.HeaderProperty] = new Binding
                    {
                        Path = "CurrentRecord.IsPlayBackReverse",
                        Source = _component,
                        FallbackValue = Localizer.Instance["Tooltip.ActivateReversePlayback"],
                        Converter = new ReturnsStringConverter(),
                        ConverterParameter = new object[] { Localizer.Instance["Tooltip.DisableReversePlayback"], Localizer.Instance["Tooltip.ActivateReversePlayback"] }
                    },
                    IsVisible = Features.EnableReversePlayback,
                    Command = new Command(OnPlayBackDirection),
                    [!InputElement.IsEnabledProperty] = bindingActive,
                    [!TemplatedControl.ForegroundProperty] = new Binding
                    {
                        Source = _component,
                        Path = "CurrentRecord.IsPlayBackReverse",
                        Converter = new ForegroundHighlightColorConverter(),
                        FallbackValue = "White"
                    },
                });
                // StartAudio
                var bindingStartAudio = new MultiBinding
                {
                    Bindings = new List<IBinding>
                    {
                        new Binding
                        {
                            // First input of the Playback Start audio visibility:
                            // CurrentRecord.Speed through HideAudioMenuItemSpeedConverter, with
                            // MinimumSpeedDisableAudio and MaximumSpeedDisableAudio as the
                            // parameter array. BoolConverters.And then also takes the
                            // InverseBoolConverter outputs of IsPlayBackReverse and
                            // IsPlayingAudio, so a false from any one of the three hides Start
                            // audio.
                            Path = "CurrentRecord.Speed",
                            Source = _component,
                            Converter = new HideAudioMenuItemSpeedConverter(),
                            ConverterParameter = new[] { MinimumSpeedDisableAudio, MaximumSpeedDisableAudio }
                        },
                        new Binding
                        {
                            Path = "CurrentRecord.IsPlayBackReverse",
                            Source = _component,
                            Converter = InverseBoolConverter
                        },
                        new Binding
                        {
                            Path = "CurrentVisualization.IsPlayingAudio",
                            Source = _component,
                            Converter = InverseBoolConverter,
                            Mode = BindingMode.OneWay
                        }
                    },
                    Converter = BoolConverters.And
                };
                // In Playback view the Start audio conditions govern visibility while
                // bindingActive governs enabling, so when the speed input converts to false the
                // item disappears instead of greying out. Stop audio, added next, is shown from
                // the raw IsPlayingAudio and is always drawn in _highlightColor.
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["MenuStartAudio"],
                    Command = new Command(OnStartAudio),
                    [!InputElement.IsVisibleProperty] = bindingStartAudio,
                    [!InputElement.IsEnabledProperty] = bindingActive
                });
                // StopAudio
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Foreground = _highlightColor,
                    Header = Localizer.Instance["MenuStopAudio"],
                    Command = new Command(OnStopAudio),
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsPlayingAudio",
                        Source = _component
                    },
                    [!InputElement.IsEnabledProperty] = bindingActive
                });
                // Picture
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["MenuPicture"],
                    Command = new Command(OnSnapshot),
                    CommandParameter = Index,
                    [!InputElement.IsEnabledProperty] = bindingActive
                });

                // Digital zoom
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    [!HeaderedSelectingItemsControl.HeaderProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsDigitalZoom",
                        Source = _component,
                        Converter = new ReturnsStringConverter(),
                        ConverterParameter = new object[] { Localizer.Instance["Tooltip.DisableDigitalZoom"], Localizer.Instance["Tooltip.ActivateDigitalZoom"] }
                    },
                    Command = new Command(OnZoom),
                    [!InputElement.IsEnabledProperty] = bindingActive,
                    [!TemplatedControl.ForegroundProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsDigitalZoom",
                        Source = _component,
                        Converter = new ForegroundHighlightColorConverter()
                    }
                });
            }

            // File-only block, opened by a separator: stop, continuous playback, direction, audio,
            // snapshot and digital zoom. Stop, continuous playback and direction are visible only
            // while CurrentRecord.IsPlaying is true and are enabled from Active alone. The
            // continuous playback and direction headers pick one of two localized strings with
            // ReturnsStringConverter, falling back to the Activate text when CurrentRecord is
            // missing, and their colour falls back to "White".
            if (type == ViewType.File)
            {
                // -
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = "-"
                });

                // Stop playback file
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["MenuStopPlaybackFile"],
                    Command = new Command(OnStopFile),
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentRecord.IsPlaying",
                        Source = _component
                    },
                    [!InputElement.IsEnabledProperty] = new Binding
                    {
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    }
                });

                // Continuous playback
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Command = new Command(OnPlayLoop),
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentRecord.IsPlaying",
                        Source = _component
                    },
                    [!InputElement.IsEnabledProperty] = new Binding
                    {
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    },
                    [!HeaderedSelectingItemsControl.HeaderProperty] = new Binding
                    {
                        Path = "CurrentRecord.IsPlayLoop",
                        Source = _component,
                        FallbackValue = Localizer.Instance["Menu.ActivateContinuousPlayback"],
                        Converter = new ReturnsStringConverter(),
                        ConverterParameter = new object[] { Localizer.Instance["Menu.DisableContinuousPlayback"], Localizer.Instance["Menu.ActivateContinuousPlayback"] }
                    },
                    [!TemplatedControl.ForegroundProperty] = new Binding
                    {
                        Source = _component,
                        Path = "CurrentRecord.IsPlayLoop",
                        Converter = new ForegroundHighlightColorConverter(),
                        FallbackValue = "White"
                    }
                });

                // PlayBackDirection
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Command = new Command(OnPlayBackDirection),
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentRecord.IsPlaying",
                        Source = _component
                    },
                    [!InputElement.IsEnabledProperty] = new Binding
                    {
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    },
                    [!HeaderedSelectingItemsControl.HeaderProperty] = new Binding
                    {
                        Path = "CurrentRecord.IsPlayBackReverse",
                        Source = _component,
                        FallbackValue = Localizer.Instance["Tooltip.ActivateReversePlayback"],
                        Converter = new ReturnsStringConverter(),
                        ConverterParameter = new object[] { Localizer.Instance["Tooltip.DisableReversePlayback"], Localizer.Instance["Tooltip.ActivateReversePlayback"] }
                    },
                    [!TemplatedControl.ForegroundProperty] = new Binding
                    {
                        Source = _component,
                        Path = "CurrentRecord.IsPlayBackReverse",
                        Converter = new ForegroundHighlightColorConverter(),
                        FallbackValue = "White"
                    }
                });

                // StartAudio
                var bindingStartAudioEnabled = new MultiBinding
                {
                    Bindings = new List<IBinding>
                    {
                        new Binding
                        {
                            // Enabling condition for File view's Start audio: the same speed check
                            // as Playback plus the InverseBoolConverter output of
                            // IsPlayBackReverse, joined by BoolConverters.And. Unlike the Playback
                            // version, the reverse input here has false as FallbackValue and
                            // TargetNullValue, so with no CurrentRecord the And is false and Start
                            // audio is disabled.
                            Path = "CurrentRecord.Speed",
                            Source = _component,
                            Converter = new HideAudioMenuItemSpeedConverter(),
                            ConverterParameter = new[] { MinimumSpeedDisableAudio, MaximumSpeedDisableAudio }
                        },
                        new Binding
                        {
                            Path = "CurrentRecord.IsPlayBackReverse",
                            Source = _component,
                            Converter = InverseBoolConverter,
                            TargetNullValue = false,
                            FallbackValue = false
                        }
                    },
                    Converter = BoolConverters.And
                };
                // Here the roles are swapped from Playback: visibility follows IsPlayingAudio
                // through InverseBoolConverter, while the speed and direction checks only enable
                // or disable the item. So in File view Start audio stays on screen and greys out
                // when bindingStartAudioEnabled is false, and Stop audio beside it is enabled from
                // Active alone.
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["MenuStartAudio"],
                    Command = new Command(OnStartAudio),
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsPlayingAudio",
                        Source = _component,
                        Converter = InverseBoolConverter,
                        Mode = BindingMode.OneWay
                    },
                    [!InputElement.IsEnabledProperty] = bindingStartAudioEnabled
                });

                // StopAudio
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Foreground = _highlightColor,
                    Header = Localizer.Instance["MenuStopAudio"],
                    Command = new Command(OnStopAudio),
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsPlayingAudio",
                        Source = _component
                    },
                    [!InputElement.IsEnabledProperty] = new Binding
                    {
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    }
                });

                // Snapshot
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["SnapShot"],
                    Command = new Command(OnSnapshot),
                    [!InputElement.IsEnabledProperty] = new Binding
                    {
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    }
                });

                // Digital zoom
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    [!HeaderedSelectingItemsControl.HeaderProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsDigitalZoom",
                        Source = _component,
                        Converter = new ReturnsStringConverter(),
                        ConverterParameter = new object[] { Localizer.Instance["Tooltip.DisableDigitalZoom"], Localizer.Instance["Tooltip.ActivateDigitalZoom"] }
                    },
                    Command = new Command(OnZoom),
                    [!InputElement.IsEnabledProperty] = bindingRecordMenu,
                    [!TemplatedControl.ForegroundProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsDigitalZoom",
                        Source = _component,
                        Converter = new ForegroundHighlightColorConverter()
                    }
                });
            }

            // -
            contextMenus.Add(new MenuItem
            {
                Classes = { "WithoutCheckbox" },
                Header = "-"
            });

            // Download items, Playback only, placed after the shared separator. Start download is
            // visible from IsDownloading through InverseBoolConverter and Stop download from the
            // raw IsDownloading; both have FallbackValue false, so with no CurrentRecord both are
            // hidden. Export between them has no visibility binding and is always listed, enabled
            // by bindingActive.
            if (type == ViewType.Playback)
            {
                // Start Download
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["Tooltip.Download"],
                    Command = new Command(OnDownload),
                    [!InputElement.IsEnabledProperty] = bindingActive,
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentRecord.IsDownloading",
                        Converter = InverseBoolConverter,
                        Source = _component,
                        FallbackValue = false
                    }
                });

                // Export
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["ExportRecording.Export"],
                    Command = new Command(OnExportPartRecording),
                    [!InputElement.IsEnabledProperty] = bindingActive
                });

                // Stop Download
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["Tooltip.StopDownload"],
                    Command = new Command(OnStopDownload),
                    [!InputElement.IsEnabledProperty] = bindingActive,
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentRecord.IsDownloading",
                        Source = _component,
                        FallbackValue = false
                    }
                });
            }

            // Live-only block: start and stop recording, the audio toggle, optional bidirectional
            // audio, picture, two digital zoom variants and PTZ, with separators. Start recording
            // is visible from IsRecording through InverseBoolConverter and Stop recording from the
            // raw IsRecording, both enabled by bindingActive.
            if (type == ViewType.Live)
            {
                // record
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["MenuStartRecording"],
                    Command = new Command(OnStartRecording),
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsRecording",
                        Source = _component,
                        Converter = InverseBoolConverter,
                        Mode = BindingMode.OneWay
                    },
                    [!InputElement.IsEnabledProperty] = bindingActive
                });

                // Stop the recording.
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["MenuStopRecording"],
                    Command = new Command(OnStopRecording),
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsRecording",
                        Source = _component
                    },
                    [!InputElement.IsEnabledProperty] = bindingActive
                });

                // Header source for the single Live audio toggle. The three inputs are
                // IsPlayingAudio and two constant strings, the nameof texts of the localizer
                // properties MenuStartAudio and MenuStopAudio; a Binding with a Source and no Path
                // yields the Source object itself. MenuItemAudioHeaderConverter, set just below,
                // receives these three values.
                var bindingStartAudio = new MultiBinding
                {
                    Bindings = new List<IBinding>
                    {
                        new Binding
                        {
                            // The playing flag comes first, so the state sits at index 0 of the
                            // values the converter gets and the two key names at indexes 1 and 2.
                            Path = "CurrentVisualization.IsPlayingAudio",
                            Source = _component
                        },
                        new Binding
                        {
                            Source = $"{nameof(Localizer.Instance.MenuStartAudio)}"
                        },
                        new Binding
                        {
                            Source = $"{nameof(Localizer.Instance.MenuStopAudio)}"
                        }
                    }
                };

                // The converter is assigned after the initializer rather than inside it; either
                // way it is in place before the binding is attached to the item.
                bindingStartAudio.Converter = new MenuItemAudioHeaderConverter();

                // A separate converter instance for the class binding of the audio toggle; the
                // bidirectional item below creates its own.
                var converterAudio = new StyleClassCheckBoolConverter();
                // Drives the "PlayingAudio" style class: IsPlayingAudio, converted by
                // StyleClassCheckBoolConverter, becomes the switch that BindClass reads.
                var classBindingAudio = new Binding
                {
                    Path = "CurrentVisualization.IsPlayingAudio",
                    Source = _component,
                    Converter = converterAudio
                };

                // In Live view one menu item serves as both start and stop audio, unlike Playback
                // and File, which add two items with opposite visibility. Its header comes from
                // bindingStartAudio and its enabled state from bindingNetLoadingForFile.
                var menuItemPlayAudio = new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    [!HeaderedSelectingItemsControl.HeaderProperty] = bindingStartAudio,
                    Command = new Command(() =>
                    {
                        // The command reads IsPlayingAudio at click time, so the choice between
                        // stopping and starting is made from the current flag on
                        // CurrentVisualization rather than from the header text.
                        if (_component.CurrentVisualization.IsPlayingAudio)
                        {
                            // Audio is already playing, so this click stops it.
                            OnStopAudio();
                            // Returning here keeps OnStartAudio from also running in the same
                            // click.
                            return;
                        }

                        // Reached only when audio was not playing at the moment of the click.
                        OnStartAudio();
                    }),
                    [!InputElement.IsEnabledProperty] = bindingNetLoadingForFile
                };

                // BindClass adds the "PlayingAudio" style class to the item while the converted
                // binding is true and removes it while it is false; null is passed as the anchor.
                menuItemPlayAudio.BindClass("PlayingAudio", classBindingAudio, null);

                // Added after the recording items, so the toggle appears right below them in Live
                // view.
                contextMenus.Add(menuItemPlayAudio);

                // Header source for the bidirectional audio item, built like bindingStartAudio:
                // IsPlayingBidirectional first, then the nameof texts MenuAudioBidirectional and
                // MenuAudioBidirectionalStop. This binding and the class binding below are built
                // before the Features check decides whether the item is created.
                var bindingStartAudioBidirectional = new MultiBinding
                {
                    Bindings = new List<IBinding>
                    {
                        new Binding
                        {
                            // The bidirectional state sits at index 0, as the audio state does in
                            // bindingStartAudio, because both headers go through
                            // MenuItemAudioHeaderConverter.
                            Path = "CurrentVisualization.IsPlayingBidirectional",
                            Source = _component
                        },
                        new Binding
                        {
                            Source = $"{nameof(Localizer.Instance.MenuAudioBidirectional)}"
                        },
                        new Binding
                        {
                            Source = $"{nameof(Localizer.Instance.MenuAudioBidirectionalStop)}"
                        }
                    }
                };

                // Same converter type as the single audio toggle, so both items choose their
                // header text from their inputs by the same rule.
                bindingStartAudioBidirectional.Converter = new MenuItemAudioHeaderConverter();

                // Own StyleClassCheckBoolConverter instance for the bidirectional item.
                var converterAudioBindirectional = new StyleClassCheckBoolConverter();
                // Class binding for the bidirectional item, reading IsPlayingBidirectional instead
                // of IsPlayingAudio.
                var classBindingAudioBidLirectional = new Binding
                {
                    Path = "CurrentVisualization.IsPlayingBidirectional",
                    Source = _component,
                    Converter = converterAudioBindirectional
                };

                // Features.AudioBidirectional is read while building, so menus built while it is
                // off have no bidirectional item at all.
                if (Features.AudioBidirectional)
                {
                    // Toggle for bidirectional audio, enabled by bindingNetLoading. Header,
                    // command and "PlayingAudio" class follow the same pattern as the Live audio
                    // toggle, keyed on IsPlayingBidirectional.
                    var menuItemPlayAudioBidirectional = new MenuItem
                    {
                        Classes = { "WithoutCheckbox" },
                        [!HeaderedSelectingItemsControl.HeaderProperty] = bindingStartAudioBidirectional,
                        Command = new Command(() =>
                        {
                            // Decides at click time from IsPlayingBidirectional whether this click
                            // stops or starts bidirectional audio.
                            if (_component.CurrentVisualization.IsPlayingBidirectional)
                            {
                                // Bidirectional audio is running, so this click stops it.
                                OnBidirectionalStop();
                                // Prevents OnBidirectionalAudio from also running after the stop.
                                return;
                            }

                            // Reached only when bidirectional audio was not running at the moment
                            // of the click.
                            OnBidirectionalAudio();
                        }),
                        [!InputElement.IsEnabledProperty] = bindingNetLoading
                    };

                    // Uses the same "PlayingAudio" class name as the audio toggle, so both items
                    // pick up the same styling while their audio is active.
                    menuItemPlayAudioBidirectional.BindClass("PlayingAudio", classBindingAudioBidLirectional, null);

                    // Placed right after the audio toggle; when the feature is off, the Picture
                    // item follows the audio toggle directly.
                    contextMenus.Add(menuItemPlayAudioBidirectional);
                }

                // Picture
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["MenuPicture"],
                    Command = new Command(OnSnapshot),
                    CommandParameter = Index,
                    [!InputElement.IsEnabledProperty] = bindingActive
                });

                // Digital zoom
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    [!HeaderedSelectingItemsControl.HeaderProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsDigitalZoom",
                        Source = _component,
                        Converter = new ReturnsStringConverter(),
                        ConverterParameter = new object[] { Localizer.Instance["Tooltip.DisableDigitalZoom"], Localizer.Instance["Tooltip.ActivateDigitalZoom"] }
                    },
                    Command = new Command(OnZoom),
                    [!InputElement.IsEnabledProperty] = bindingActive,
                    [!TemplatedControl.ForegroundProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsDigitalZoom",
                        Source = _component,
                        Converter = new ForegroundHighlightColorConverter()
                    },
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsFisheye",
                        Source = _component,
                        Converter = InverseBoolConverter
                    }
                });

                // Digital zoom for fisheye
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    [!HeaderedSelectingItemsControl.HeaderProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsDigitalZoom",
                        Source = _component,
                        Converter = new ReturnsStringConverter(),
                        ConverterParameter = new object[] { Localizer.Instance["Tooltip.DisableDigitalZoom"], Localizer.Instance["Tooltip.ActivateDigitalZoom"] }
                    },
                    [!TemplatedControl.ForegroundProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsDigitalZoom",
                        Source = _component,
                        Converter = new ForegroundHighlightColorConverter()
                    },
                    Command = new Command(OnZoom),
                    [!InputElement.IsEnabledProperty] = new MultiBinding
                    {
                        Bindings = new List<IBinding>
                        {
                            new Binding
                            {
                                // Enabled condition of the fisheye zoom item: IsFisheyeActive in
                                // place of Active, plus the converted Status, through
                                // MenuItemEnableConnectionConverter as in bindingActive. The two
                                // Live zoom items share header, colour and command; IsFisheye
                                // shows this one, and the plain zoom item reads the same flag
                                // through InverseBoolConverter.
                                Path = "CurrentVisualization.IsFisheyeActive",
                                Source = _component,
                                Mode = BindingMode.OneWay
                            },
                            new Binding
                            {
                                Path = "CurrentVisualization.Status",
                                Source = _component,
                                Converter = ComponentStatusIconDisableToReverseBoolConverter,
                                Mode = BindingMode.OneWay,
                                FallbackValue = false,
                                TargetNullValue = false
                            }
                        },
                        Converter = new MenuItemEnableConnectionConverter()
                    },
                    [!InputElement.IsVisibleProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsFisheye",
                        Source = _component
                    }
                });

                // -
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = "-"
                });

                // Enables the PTZ item: BoolConverters.And over Active, IsFisheye through
                // InverseBoolConverter, and the converted Status. A false from any of the three
                // disables PTZ, and a status path that cannot be resolved gives false through
                // FallbackValue and so disables it too.
                var bindingEnabled = new MultiBinding
                {
                    Bindings = new List<IBinding>
                    {
                        new Binding
                        {
                            // Active is the first of the three inputs; the And is true only when
                            // all three are true.
                            Path = "CurrentVisualization.Active",
                            Source = _component
                        },
                        new Binding
                        {
                            Path = "CurrentVisualization.IsFisheye",
                            Source = _component,
                            Converter = InverseBoolConverter
                        },
                        new Binding
                        {
                            Path = "CurrentVisualization.Status",
                            Source = _component,
                            Converter = ComponentStatusIconDisableToReverseBoolConverter,
                            Mode = BindingMode.OneWay,
                            FallbackValue = false,
                            TargetNullValue = false
                        }
                    },
                    Converter = BoolConverters.And
                };

                // PTZ
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["Tooltip.PTZ"],
                    Command = new Command(() => OnPTZ(true)),
                    [!InputElement.IsEnabledProperty] = bindingEnabled,
                    [!TemplatedControl.ForegroundProperty] = new Binding
                    {
                        Path = "CurrentVisualization.IsPTZActive",
                        Source = _component,
                        Converter = new ForegroundHighlightColorConverter()
                    },
                });

                // -
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = "-"
                });
            }

            // Playback speed submenu, after a separator. The seven entries send the integers 0 to
            // 6 to OnSpeedChange, and each entry's colour comes from CurrentRecord.Speed through
            // ForegroundHighlightColorConverter with that same integer as parameter. The parent
            // also uses the converter, with a parameter array holding 3, the value of the Normal
            // entry, and true, and falls back to "White" when no record is available.
            if (type == ViewType.Playback)
            {
                // -
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = "-"
                });

                // Speed
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    [!TemplatedControl.ForegroundProperty] = new Binding
                    {
                        Path = "CurrentRecord.Speed",
                        Source = _component,
                        Converter = new ForegroundHighlightColorConverter(),
                        ConverterParameter = new object[] { 3, true },
                        FallbackValue = "White"
                    },
                    Header = Localizer.Instance["Tooltip.Speed"],
                    [!InputElement.IsEnabledProperty] = bindingActive,
                    ItemsSource = new[]
                    {
                        // 1/8X
                        new MenuItem
                        {
                            // Speed entry values are positions in this list, not multipliers: 1/8X
                            // is 0 and 8X is 6, with Normal at 3. Example: choosing 2X calls
                            // OnSpeedChange with 4, and after CurrentRecord.Speed changes each
                            // entry re-evaluates its colour with its own parameter. These entries
                            // leave StaysOpenOnClick at its default, so a click closes the menu.
                            Classes = { "WithoutCheckbox" },
                            Header = "1/8X",
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 0,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 0
                            }
                        },
                        // 1/4X
                        new MenuItem
                        {
                            Classes = { "WithoutCheckbox" },
                            Header = "1/4X",
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 1,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 1
                            }
                        },
                        // 1/2X
                        new MenuItem
                        {
                            Classes = { "WithoutCheckbox" },
                            Header = "1/2X",
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 2,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 2
                            }
                        },
                        // Normal
                        new MenuItem
                        {
                            Classes = { "WithoutCheckbox" },
                            Header = Localizer.Instance["Tooltip.Normal"],
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 3,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 3
                            }
                        },
                        // 2X
                        new MenuItem
                        {
                            Classes = { "WithoutCheckbox" },
                            Header = "2X",
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 4,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 4
                            }
                        },
                        // 4X
                        new MenuItem
                        {
                            Classes = { "WithoutCheckbox" },
                            Header = "4X",
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 5,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 5
                            }
                        },
                        // 8X
                        new MenuItem
                        {
                            Classes = { "WithoutCheckbox" },
                            Header = "8X",
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 6,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 6
                            }
                        }
                    }
                });
            }

            // File view speed submenu, enabled from Active alone rather than bindingActive. It has
            // eight entries, adding 16X with value 7 to the Playback list, and every entry sets
            // StaysOpenOnClick, so the submenu stays open for another choice after a click.
            if (type == ViewType.File)
            {
                // Speed
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    [!TemplatedControl.ForegroundProperty] = new Binding
                    {
                        Path = "CurrentRecord.Speed",
                        Source = _component,
                        Converter = new ForegroundHighlightColorConverter(),
                        ConverterParameter = new object[] { 3, true },
                        FallbackValue = "White"
                    },
                    Header = Localizer.Instance["Tooltip.Speed"],
                    [!InputElement.IsEnabledProperty] = new Binding
                    {
                        Path = "CurrentVisualization.Active",
                        Source = _component
                    },
                    ItemsSource = new[]
                    {
                        // 1/8X
                        new MenuItem
                        {
                            // Same value scheme as Playback: 1/8X is 0, Normal is 3, 16X is 7. The
                            // parameters are written out by hand on each entry, so a new entry
                            // needs its own value, set both as CommandParameter and as the
                            // ConverterParameter of its colour binding.
                            Classes = { "WithoutCheckbox" },
                            Header = "1/8X",
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 0,
                            StaysOpenOnClick = true,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 0
                            }
                        },
                        // 1/4X
                        new MenuItem
                        {
                            StaysOpenOnClick = true,
                            Classes = { "WithoutCheckbox" },
                            Header = "1/4X",
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 1,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 1
                            }
                        },
                        // 1/2X
                        new MenuItem
                        {
                            StaysOpenOnClick = true,
                            Classes = { "WithoutCheckbox" },
                            Header = "1/2X",
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 2,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 2
                            }
                        },
                        // Normal
                        new MenuItem
                        {
                            StaysOpenOnClick = true,
                            Classes = { "WithoutCheckbox" },
                            Header = Localizer.Instance["Tooltip.Normal"],
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 3,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 3
                            }
                        },
                        // 2X
                        new MenuItem
                        {
                            StaysOpenOnClick = true,
                            Classes = { "WithoutCheckbox" },
                            Header = "2X",
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 4,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 4
                            }
                        },
                        // 4X
                        new MenuItem
                        {
                            StaysOpenOnClick = true,
                            Classes = { "WithoutCheckbox" },
                            Header = "4X",
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 5,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 5
                            }
                        },
                        // 8X
                        new MenuItem
                        {
                            StaysOpenOnClick = true,
                            Classes = { "WithoutCheckbox" },
                            Header = "8X",
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 6,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 6
                            }
                        },
                        // 16X
                        new MenuItem
                        {
                            StaysOpenOnClick = true,
                            Classes = { "WithoutCheckbox" },
                            Header = "16X",
                            Command = new Command<int>(OnSpeedChange),
                            CommandParameter = 7,
                            [!TemplatedControl.ForegroundProperty] = new Binding
                            {
                                Path = "CurrentRecord.Speed",
                                Source = _component,
                                Converter = new ForegroundHighlightColorConverter(),
                                ConverterParameter = 7
                            }
                        }
                    }
                });
            }

            // StreamType
            if (type == ViewType.Live)
            {
                // Live-only StreamType submenu, added last, enabled by bindingConnection so it is
                // usable only while Active is true and the status matches Connected or
                // SearchingVideo. Its entries are CustomMenuItem rather than MenuItem and show
                // their selection through CustomMenuItem.IsCheckedProperty instead of a CheckBox
                // icon.
                contextMenus.Add(new MenuItem
                {
                    Classes = { "WithoutCheckbox" },
                    Header = Localizer.Instance["MenuStreamType"],
                    [!InputElement.IsEnabledProperty] = bindingConnection,
                    ItemsSource = new[]
                    {
                        // HD
                        new CustomMenuItem
                        {
                            // Each entry sends its StreamType to OnStreamTypeChange, and its check
                            // state comes from CurrentVisualization.StreamType through
                            // StreamTypeConverter with the entry's own type as parameter, OneWay
                            // so the check never writes a value back. These entries do not set
                            // StaysOpenOnClick, so choosing one closes the menu.
                            Classes = { "WithoutCheckbox" },
                            Header = Localizer.Instance["Common.HD"],
                            Command = new Command<StreamType>(OnStreamTypeChange),
                            CommandParameter = StreamType.HD,
                            [!CustomMenuItem.IsCheckedProperty] = new Binding
                            {
                                Path = "CurrentVisualization.StreamType",
                                Source = _component,
                                Converter = StreamTypeConverter,
                                ConverterParameter = StreamType.HD,
                                Mode = BindingMode.OneWay
                            }
                        },
                        // SD
                        new CustomMenuItem
                        {
                            [!CustomMenuItem.IsCheckedProperty] = new Binding
                            {
                                Path = "CurrentVisualization.StreamType",
                                Source = _component,
                                Converter = StreamTypeConverter,
                                ConverterParameter = StreamType.SD,
                                Mode = BindingMode.OneWay
                            },
                            Classes = { "WithoutCheckbox" },
                            Header = Localizer.Instance["Common.SD"],
                            Command = new Command<StreamType>(OnStreamTypeChange),
                            CommandParameter = StreamType.SD
                        }
                    }
                });
            }

            // The finished list becomes the ItemsSource of a new ContextMenu on the control,
            // replacing any menu set before. A List does not raise change notifications, so items
            // added to it after this point would not show in the menu.
            control.ContextMenu = new ContextMenu()
            {
                ItemsSource = contextMenus
            };

            // Keeps a reference to the same ContextMenu in _contextMenu, so other members of
            // OverlayItem can reach it without going through control.
            _contextMenu = control.ContextMenu;
        }
    }
}

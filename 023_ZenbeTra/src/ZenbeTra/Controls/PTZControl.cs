/*
 * A templated control with bindable start, stop and center commands that take a PTZCommand value,
 * a speed selection, an icon URI and an expanded flag. Its static constructor hooks three
 * property-change handlers that keep related state in step. Changing the speed index copies the
 * matching SpeedList entry into SpeedTip. Setting StartPtzCommand wraps whatever StopPtzCommand
 * holds at that moment, so StopPtzCommand must be assigned first for its releases to be forwarded.
 * The icon URI's extension switches IsEnabled, so a Reset release disables the control until a
 * .png icon is assigned.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using ZenbeTra.Controls.Buttons;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using System;
using System.Collections.Generic;
using System.Reactive;
using static ReactiveUI.ReactiveCommand;
using System.Reactive.Linq;
using static ZenbeTra.Models.DownloadStatusChanged;
using ReactiveUI;

namespace ZenbeTra.Controls
{
    /// <summary>
    /// Declares the named parts, with their expected types, that a control template for this class
    /// is meant to provide.
    /// </summary>
    [TemplatePart(Name ="PTZBorder",Type = typeof(StackPanel))]
    [TemplatePart(Name ="PTZButton",Type = typeof(Ellipse))]
    [TemplatePart(Name ="PTZLeftUpButton", Type = typeof(CustomButton))]
    [TemplatePart(Name = "PTZUpButton", Type = typeof(CustomButton))]
    [TemplatePart(Name = "PTZRightUpButton", Type = typeof(CustomButton))]
    [TemplatePart(Name = "PTZLeftButton", Type = typeof(CustomButton))]
    [TemplatePart(Name = "PTZRightButton", Type = typeof(CustomButton))]
    [TemplatePart(Name = "PTZLeftDownButton", Type = typeof(CustomButton))]
    [TemplatePart(Name = "PTZDownButton", Type = typeof(CustomButton))]
    [TemplatePart(Name = "PTZRightDownButton", Type = typeof(CustomButton))]
    [TemplatePart(Name = "PTZFocusNegativeButton", Type = typeof(CustomButton))]
    [TemplatePart(Name = "PTZZoomNegativeButton", Type = typeof(CustomButton))]
    [TemplatePart(Name = "PTZFocusPositiveButton", Type = typeof(CustomButton))]
    [TemplatePart(Name = "PTZZoomPositiveButton", Type = typeof(CustomButton))]
    [TemplatePart(Name ="PTZIrisNegativeButton",Type = typeof(CustomButton))]
    [TemplatePart(Name ="PTZIrisPositiveButton", Type = typeof(CustomButton))]
    [TemplatePart(Name = "PTZSpeedSelectedIndexComboBox", Type = typeof(ComboBox))]
    [TemplatePart(Name = "PTZExpander", Type = typeof(Expander))]
    public class PTZControl : TemplatedControl
    {
        /// <summary>
        /// Styled properties, so the three commands can be set from bindings or styles as well as
        /// from code.
        /// </summary>
        public static readonly StyledProperty<ReactiveCommand<PTZCommand, Unit>> StartPtzCommandProperty =
            AvaloniaProperty.Register<PTZControl, ReactiveCommand<PTZCommand, Unit>>(nameof(StartPtzCommand));
        public static readonly StyledProperty<ReactiveCommand<PTZCommand, Unit>> StopPtzCommandProperty =
            AvaloniaProperty.Register<PTZControl, ReactiveCommand<PTZCommand, Unit>>(nameof(StopPtzCommand));
        public static readonly StyledProperty<ReactiveCommand<PTZCommand, Unit>> CenterPtzCommandProperty =
            AvaloniaProperty.Register<PTZControl, ReactiveCommand<PTZCommand, Unit>>(nameof(CenterPtzCommand));
        /// <summary>
        /// Direct property whose setter raises change notification through SetAndRaise, which is
        /// what lets the static SpeedSelectedIndexChanged handler run.
        /// </summary>
        public static readonly DirectProperty<PTZControl, int> SpeedSelectedIndexProperty =
            AvaloniaProperty.RegisterDirect<PTZControl, int>(nameof(SpeedSelectedIndex),
                                                             o => o.SpeedSelectedIndex,
                                                             (o, v) => o.SpeedSelectedIndex = v);
        public static readonly DirectProperty<PTZControl, Uri> PTZButtonIconProperty =
            AvaloniaProperty.RegisterDirect<PTZControl, Uri>(nameof(PTZButtonIcon),
                                                             o => o.PTZButtonIcon,
                                                             (o, v) => o.PTZButtonIcon = v);
        public static readonly DirectProperty<PTZControl, string> SpeedTipProperty =
            AvaloniaProperty.RegisterDirect<PTZControl, string>(nameof(SpeedTip),
                                                             o => o.SpeedTip,
                                                             (o, v) => o.SpeedTip = v);
        /// <summary>
        /// The getter and setter route to SpeedList, which is a plain auto-property, so assigning
        /// it raises no change notification and does not refresh SpeedTip; only a later index
        /// change reads the new list.
        /// </summary>
        public static readonly DirectProperty<PTZControl, List<string>> SpeedListProperty =
            AvaloniaProperty.RegisterDirect<PTZControl, List<string>>(nameof(SpeedList),
                                                             o => o.SpeedList,
                                                             (o, v) => o.SpeedList = v);
        public static readonly StyledProperty<DownloadResult<SpeedItemList>> ItemsSourceProperty =
            AvaloniaProperty.Register<PTZControl, DownloadResult<SpeedItemList>>(nameof(ItemsSource));
        public static readonly DirectProperty<PTZControl, int> RowSpanProperty =
            AvaloniaProperty.RegisterDirect<PTZControl, int>(nameof(RowSpan),
                                                             o => o.RowSpan,
                                                             (o, v) => o.RowSpan = v);
        public static readonly DirectProperty<PTZControl, int> ColumnSpanProperty =
            AvaloniaProperty.RegisterDirect<PTZControl, int>(nameof(ColumnSpan),
                                                             o => o.ColumnSpan,
                                                             (o, v) => o.ColumnSpan = v);
        public static readonly StyledProperty<bool> IsExpandedProperty =
            AvaloniaProperty.Register<PTZControl, bool>(nameof(IsExpanded));
        public static readonly DirectProperty<PTZControl, bool> ShowExpanderButtonProperty =
            AvaloniaProperty.RegisterDirect<PTZControl, bool>(nameof(ShowExpanderButton),
                                                               o => o.ShowExpanderButton,
                                                               (o, v) => o.ShowExpanderButton = v);
        /// <summary>
        /// Backing fields for the direct properties that use SetAndRaise; the property system reads
        /// and writes them through the accessors registered above.
        /// </summary>
        private int _speedSelectedIndex;
        private Uri _ptzButtonIcon;
        private string _speedTip;
        public ReactiveCommand<PTZCommand, System.Reactive.Unit> StartPtzCommand
        {
            get => GetValue(StartPtzCommandProperty);
            set => SetValue(StartPtzCommandProperty, value);
        }
        public ReactiveCommand<PTZCommand, System.Reactive.Unit> StopPtzCommand
        {
            get => GetValue(StopPtzCommandProperty);
            set => SetValue(StopPtzCommandProperty, value);
        }
        public ReactiveCommand<PTZCommand, System.Reactive.Unit> CenterPtzCommand
        {
            get => GetValue(CenterPtzCommandProperty);
            set => SetValue(CenterPtzCommandProperty, value);
        }
        public int SpeedSelectedIndex
        {
            get => _speedSelectedIndex;
            set => SetAndRaise(SpeedSelectedIndexProperty, ref _speedSelectedIndex, value);
        }
        public Uri PTZButtonIcon
        {
            get => _ptzButtonIcon;
            set => SetAndRaise(PTZButtonIconProperty, ref _ptzButtonIcon, value);
        }
        public string SpeedTip
        {
            get => _speedTip;
            set => SetAndRaise(SpeedTipProperty, ref _speedTip, value);
        }
        public List<string> SpeedList
        {
            get;set;
        }
        public DownloadResult<SpeedItemList> ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        public int RowSpan
        {
            get;set;
        }
        public int ColumnSpan
        {
            get;set;
        }
        public bool IsExpanded
        {
            get=>GetValue(IsExpandedProperty);
            set=>SetValue(IsExpandedProperty,value);
        }
        public bool ShowExpanderButton
        {
            get;set;
        }
        static PTZControl()
        {
            // Class-level subscriptions: each fires for every PTZControl instance, and every
            // handler casts the sender back to PTZControl.
            SpeedSelectedIndexProperty.Changed.Subscribe(SpeedSelectedIndexChanged);
            StartPtzCommandProperty.Changed.Subscribe(StartPtzCommandChanged);
            PTZButtonIconProperty.Changed.Subscribe(PTZButtonIconChanged);
        }

        private static void SpeedSelectedIndexChanged(AvaloniaPropertyChangedEventArgs<int> e)
        {
            var Cv = e.Sender as PTZControl;
            // Bounds check against the current list. With three entries, index 2 sets SpeedTip to
            // SpeedList[2], while -1 or 3 leaves SpeedTip at its old value. A null SpeedList is
            // skipped the same way.
            if (e.NewValue.HasValue && Cv != null && Cv.SpeedList != null
                && e.NewValue.Value >= 0 && e.NewValue.Value < Cv.SpeedList.Count)
            {
                Cv.SpeedTip= Cv.SpeedList[e.NewValue.Value];
            }
        }

        private static void StartPtzCommandChanged(AvaloniaPropertyChangedEventArgs<ReactiveCommand<PTZCommand, Unit>> e)
        {
            var Cv = e.Sender as PTZControl;
            if (e.NewValue.HasValue && Cv != null)
            {
                // Setting StartPtzCommand replaces StopPtzCommand with a wrapper that passes
                // non-Reset releases on to the StopPtzCommand that was set before it.
                var previousStop = Cv.StopPtzCommand;
                // Each new StartPtzCommand value causes a fresh wrapper. Setting StartPtzCommand
                // twice nests wrappers, because the second one captures the first wrapper as its
                // previousStop. Assigning StopPtzCommand directly after this point replaces the
                // wrapper entirely.
                Cv.StopPtzCommand= ReactiveCommand.Create<PTZCommand,Unit>((o) =>
                {
                    // While the control is disabled, every release is swallowed, including Reset,
                    // and nothing is forwarded.
                    if (!Cv.IsEnabled)
                    {
                        return System.Reactive.Unit.Default;
                    }
                    // A Reset release is handled here. Every other direction's release is passed
                    // to the previous stop command, if there is one.
                    if(o== PTZCommand.Reset)
                    {
                        // Disabling first means the loading-icon assignment below finds IsEnabled
                        // already false; PTZButtonIconChanged will also set it false because the
                        // URI ends in .gif.
                        Cv.IsEnabled = false;
                        Cv.PTZButtonIcon = new Uri("avares://ZenbeTra.Controls/Resources/PTZControl/Loading.gif");
                    }
                    else
                    {
                        // Execute returns an observable that only runs the command once
                        // subscribed, so the Subscribe call is what actually sends the release to
                        // the previous stop command.
                        previousStop?.Execute(o).Subscribe();
                    }
                    return System.Reactive.Unit.Default;
                },outputScheduler: RxApp.MainThreadScheduler);
            }
        }

        private static void PTZButtonIconChanged(AvaloniaPropertyChangedEventArgs<Uri> e)
        {
            var Cv = e.Sender as PTZControl;
            if (e.NewValue.HasValue && e.NewValue.Value != null && Cv != null)
            {
                // The decision uses the URI's AbsolutePath. For the loading URI set above, that is
                // the path ending in Loading.gif, so the control is disabled. A path ending in
                // .png re-enables it. Any other extension, or a different letter case, leaves
                // IsEnabled unchanged.
                if (e.NewValue.Value.AbsolutePath.EndsWith(".gif"))
                {
                    Cv.IsEnabled = false;
                }
                else if(e.NewValue.Value.AbsolutePath.EndsWith(".png"))
                {
                    Cv.IsEnabled = true;
                }
            }
        }
    }
}

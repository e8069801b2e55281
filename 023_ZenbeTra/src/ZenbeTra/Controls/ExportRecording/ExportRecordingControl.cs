/*
 * Lets the user pick a time window on a recording through two linked inputs: a range slider whose
 * lower and upper values are seconds counted from StartTime, and two text fields that hold the
 * same bounds as day/month/year time strings. Class handlers registered in the static constructor
 * keep the two in step. A slider change formats StartTime plus its offset into the matching text.
 * A typed edit is checked, parsed, limited by Minimum and Maximum and written back as an offset. A
 * pair of flags tells the text handlers that the text came from the slider, so it is not parsed
 * back, while Zoom steps set the slider width and the Part_Back and Part_Next template buttons run
 * the BackAction and NextAction delegates.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using ReactiveUI;
using RangeSlider.Avalonia;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device;

namespace ZenbeTra.Controls.ExportRecording
{
    public class ExportRecordingControl : TemplatedControl
    {
        /// <summary>
        /// Part names looked up in the applied template by OnApplyTemplate.
        /// </summary>
        const string ScrollViewer = "ScrollViewer";
        const string Panel = "Panel";

        /// <summary>
        /// Format for text written after slider moves. Typed text is parsed with the looser
        /// d/M/yyyy H:mm:ss, so both zero-padded and unpadded day, month and hour are read back.
        /// </summary>
        private const string Format = "dd/MM/yyyy HH:mm:ss";
        private static readonly int Delay_Preview = 500;

        private const string Part_Back = "Part_Back";
        private const string Part_Next = "Part_Next";

        public static readonly StyledProperty<ExportRecordPreviewStatus> PreviewStatusProperty =
        AvaloniaProperty.Register<ExportRecordingControl, ExportRecordPreviewStatus>(nameof(PreviewStatus));

        public static readonly StyledProperty<int> DelayPreviewProperty =
            AvaloniaProperty.Register<ExportRecordingControl, int>(nameof(DelayPreview), defaultValue: Delay_Preview, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

        public static readonly StyledProperty<IVideoGridItem> ComponentProperty =
                AvaloniaProperty.Register<ExportRecordingControl, IVideoGridItem>(nameof(Component));

        /// <summary>
        /// StartTime is the zero point for both slider values. Its DateTime.Now default is read
        /// once, when the static field is initialised, so every instance without a set value shares
        /// that same moment.
        /// </summary>
        public static readonly StyledProperty<DateTime> StartTimeProperty =
            AvaloniaProperty.Register<ExportRecordingControl, DateTime>(nameof(StartTime), DateTime.Now, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

        public static readonly StyledProperty<DateTime> EndTimeProperty =
            AvaloniaProperty.Register<ExportRecordingControl, DateTime>(nameof(EndTime), DateTime.Now, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

        public static readonly StyledProperty<string> StartTimeToStringProperty =
            AvaloniaProperty.Register<ExportRecordingControl, string>(nameof(StartTimeToString), string.Empty);

        public static readonly StyledProperty<string> EndTimeToStringProperty =
            AvaloniaProperty.Register<ExportRecordingControl, string>(nameof(EndTimeToString), string.Empty);

        public static readonly StyledProperty<double?> ZoomProperty =
            AvaloniaProperty.Register<ExportRecordingControl, double?>(nameof(Zoom));

        public static readonly StyledProperty<bool> IsZoomProperty =
            AvaloniaProperty.Register<ExportRecordingControl, bool>(nameof(IsZoom));

        public static readonly StyledProperty<double?> ZoomMinProperty =
            AvaloniaProperty.Register<ExportRecordingControl, double?>(nameof(ZoomMin));

        public static readonly StyledProperty<double?> ZoomMaxProperty =
           AvaloniaProperty.Register<ExportRecordingControl, double?>(nameof(ZoomMax));

        /// <summary>
        /// Maximum bounds both typed offsets: an end beyond it is clamped to it, and a start at or
        /// beyond it is reset to Minimum.
        /// </summary>
        public static readonly StyledProperty<double> MaximumProperty =
           AvaloniaProperty.Register<ExportRecordingControl, double>(nameof(Maximum), 100d);

        public static readonly StyledProperty<double> MinimumProperty =
           AvaloniaProperty.Register<ExportRecordingControl, double>(nameof(Minimum));

        /// <summary>
        /// Starts at 500, a width that no zoom step sets; the first Zoom change to a step from 0
        /// through 7 replaces it.
        /// </summary>
        public static readonly StyledProperty<double?> SliderWidthProperty =
            AvaloniaProperty.Register<ExportRecordingControl, double?>(nameof(SliderWidth), 500);

        /// <summary>
        /// Seconds from StartTime to the start of the window. With int.MinValue and int.MaxValue as
        /// defaults, assigning an ordinary offset such as 0 counts as a change and runs the changed
        /// handler.
        /// </summary>
        public static readonly StyledProperty<double> LowerSelectedValueProperty =
            AvaloniaProperty.Register<ExportRecordingControl, double>(nameof(LowerSelectedValue), int.MinValue);

        public static readonly StyledProperty<double> UpperSelectedValueProperty =
            AvaloniaProperty.Register<ExportRecordingControl, double>(nameof(UpperSelectedValue), int.MaxValue);

        /// <summary>
        /// Inheritable, so descendants in the visual tree that read this same property get the
        /// value set here unless they set their own.
        /// </summary>
        public static readonly StyledProperty<ICommand> UpperThumbMovedCommandProperty =
            AvaloniaProperty.Register<ExportRecordingControl, ICommand>(nameof(UpperThumbMovedCommand), inherits: true);

        public static readonly StyledProperty<ICommand> UpperThumbPressedCommandProperty =
            AvaloniaProperty.Register<ExportRecordingControl, ICommand>(nameof(UpperThumbPressedCommand), inherits: true);

        public static readonly StyledProperty<ICommand> LowerThumbMovedCommandProperty =
            AvaloniaProperty.Register<ExportRecordingControl, ICommand>(nameof(LowerThumbMovedCommand), inherits: true);

        public static readonly StyledProperty<ICommand> LowerThumbPressedCommandProperty =
            AvaloniaProperty.Register<ExportRecordingControl, ICommand>(nameof(LowerThumbPressedCommand), inherits: true);

        public static readonly StyledProperty<ICommand> LowerThumbExitedCommandProperty =
            AvaloniaProperty.Register<ExportRecordingControl, ICommand>(nameof(LowerThumbExitedCommand), inherits: true);

        public static readonly StyledProperty<ICommand> UpperThumbExitedCommandProperty =
            AvaloniaProperty.Register<ExportRecordingControl, ICommand>(nameof(UpperThumbExitedCommand), inherits: true);

        public static readonly StyledProperty<Bitmap> PreviewSourceProperty =
            AvaloniaProperty.Register<ExportRecordingControl, Bitmap>(nameof(PreviewSource), inherits: true);

        public static readonly StyledProperty<bool> IsPointerEnteredLowerThumbProperty =
            AvaloniaProperty.Register<ExportRecordingControl, bool>(nameof(IsPointerEnteredLowerThumb), inherits: true);

        public static readonly StyledProperty<bool> IsPointerEnteredUpperThumbProperty =
            AvaloniaProperty.Register<ExportRecordingControl, bool>(nameof(IsPointerEnteredUpperThumb), inherits: true);

        /// <summary>
        /// Written by the text handlers: true after slider-driven text or typed text that parses,
        /// false after text that fails the checks. Both start false, so the fields read as invalid
        /// until their text first changes.
        /// </summary>
        public static readonly StyledProperty<bool?> IsValidationStartTimeToStringProperty =
            AvaloniaProperty.Register<ExportRecordingControl, bool?>(nameof(IsValidationStartTimeToString), false, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

        public static readonly StyledProperty<bool?> IsValidationEndTimeToStringProperty =
            AvaloniaProperty.Register<ExportRecordingControl, bool?>(nameof(IsValidationEndTimeToString), false, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

        public static readonly StyledProperty<bool> IsPointerExitedRangeTrackProperty =
        AvaloniaProperty.Register<ExportPartRecordingSlider, bool>(nameof(IsPointerExitedRangeTrack), default, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

        public static readonly StyledProperty<Action> BackActionProperty =
           AvaloniaProperty.Register<ExportRecordingControl, Action>(nameof(BackAction));

        public static readonly StyledProperty<Action> NextActionProperty =
            AvaloniaProperty.Register<ExportRecordingControl, Action>(nameof(NextAction));

        public static readonly StyledProperty<bool> IsForegroundButtonPressedProperty =
            AvaloniaProperty.Register<ExportPartRecordingSlider, bool>(nameof(IsForegroundButtonPressed), default);

        private Panel _panel;
        private ScrollViewer _scrollViewer;

        private Button _backButtom;
        private Button _nextButtom;

        /// <summary>
        /// Each flag is set only while its slider handler runs. The text-changed handler that its
        /// SetCurrentValue call raises runs synchronously within that call, sees the flag and skips
        /// parsing the text it just received.
        /// </summary>
        private bool _isChangedUpperSelectedValue;
        private bool _isChangedLowerSelectedValue;

        private bool _isBusy;

        private Polygon _polygon;

        private DateTime _lastStartTime;
        private DateTime _lastEndTime;
        private Channel _lastChannel;

        public ExportRecordPreviewStatus PreviewStatus
        {
            get => GetValue(PreviewStatusProperty);
            set => SetValue(PreviewStatusProperty, value);
        }

        public int DelayPreview { get => GetValue(DelayPreviewProperty); set => SetValue(DelayPreviewProperty, value); }

        public IVideoGridItem Component
        {
            get { return GetValue(ComponentProperty); }
            set { SetValue(ComponentProperty, value); }
        }

        public DateTime StartTime
        {
            get { return GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        public DateTime EndTime
        {
            get { return GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        public string StartTimeToString
        {
            get { return GetValue(StartTimeToStringProperty); }
            set { SetValue(StartTimeToStringProperty, value); }
        }

        public string EndTimeToString
        {
            get { return GetValue(EndTimeToStringProperty); }
            set { SetValue(EndTimeToStringProperty, value); }
        }

        public double? Zoom
        {
            get { return GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public bool IsZoom
        {
            get { return GetValue(IsZoomProperty); }
            set { SetValue(IsZoomProperty, value); }
        }

        public double? ZoomMin
        {
            get { return GetValue(ZoomMinProperty); }
            set { SetValue(ZoomMinProperty, value); }
        }

        public double? ZoomMax
        {
            get { return GetValue(ZoomMaxProperty); }
            set { SetValue(ZoomMaxProperty, value); }
        }

        public double Maximum
        {
            get { return GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Minimum
        {
            get { return GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double? SliderWidth
        {
            get { return GetValue(SliderWidthProperty); }
            set { SetValue(SliderWidthProperty, value); }
        }

        public double LowerSelectedValue
        {
            get { return GetValue(LowerSelectedValueProperty); }
            set { SetValue(LowerSelectedValueProperty, value); }
        }

        public double UpperSelectedValue
        {
            get { return GetValue(UpperSelectedValueProperty); }
            set { SetValue(UpperSelectedValueProperty, value); }
        }

        public ICommand UpperThumbMovedCommand
        {
            get { return GetValue(UpperThumbMovedCommandProperty); }
            set { SetValue(UpperThumbMovedCommandProperty, value); }
        }

        public ICommand UpperThumbPressedCommand
        {
            get { return GetValue(UpperThumbPressedCommandProperty); }
            set { SetValue(UpperThumbPressedCommandProperty, value); }
        }

        public ICommand LowerThumbMovedCommand
        {
            get { return GetValue(LowerThumbMovedCommandProperty); }
            set { SetValue(LowerThumbMovedCommandProperty, value); }
        }

        public ICommand LowerThumbPressedCommand
        {
            get { return GetValue(LowerThumbPressedCommandProperty); }
            set { SetValue(LowerThumbPressedCommandProperty, value); }
        }

        public ICommand LowerThumbExitedCommand
        {
            get { return GetValue(LowerThumbExitedCommandProperty); }
            set { SetValue(LowerThumbExitedCommandProperty, value); }
        }

        public ICommand UpperThumbExitedCommand
        {
            get { return GetValue(UpperThumbExitedCommandProperty); }
            set { SetValue(UpperThumbExitedCommandProperty, value); }
        }

        public Bitmap PreviewSource
        {
            get { return GetValue(PreviewSourceProperty); }
            set { SetValue(PreviewSourceProperty, value); }
        }

        public bool IsPointerEnteredLowerThumb
        {
            get { return GetValue(IsPointerEnteredLowerThumbProperty); }
            set { SetValue(IsPointerEnteredLowerThumbProperty, value); }
        }

        public bool IsPointerEnteredUpperThumb
        {
            get { return GetValue(IsPointerEnteredUpperThumbProperty); }
            set { SetValue(IsPointerEnteredUpperThumbProperty, value); }
        }

        public bool? IsValidationStartTimeToString
        {
            get { return GetValue(IsValidationStartTimeToStringProperty); }
            set { SetValue(IsValidationStartTimeToStringProperty, value); }
        }

        public bool? IsValidationEndTimeToString
        {
            get { return GetValue(IsValidationEndTimeToStringProperty); }
            set { SetValue(IsValidationEndTimeToStringProperty, value); }
        }

        public bool IsPointerExitedRangeTrack
        {
            get { return GetValue(IsPointerExitedRangeTrackProperty); }
            set { SetValue(IsPointerExitedRangeTrackProperty, value); }
        }

        public Action BackAction
        {
            get { return GetValue(BackActionProperty); }
            set { SetValue(BackActionProperty, value); }
        }

        public Action NextAction
        {
            get { return GetValue(NextActionProperty); }
            set { SetValue(NextActionProperty, value); }
        }

        public bool IsForegroundButtonPressed
        {
            get { return GetValue(IsForegroundButtonPressedProperty); }
            set { SetValue(IsForegroundButtonPressedProperty, value); }
        }

        /// <summary>
        /// Find returns null for a part the template lacks, so that field stays null and the null
        /// checks below skip wiring that button.
        /// </summary>
        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);

            _panel = e.NameScope.Find<Panel>(Panel);
            _scrollViewer = e.NameScope.Find<ScrollViewer>(ScrollViewer);

            _backButtom = e.NameScope.Find<Button>(Part_Back);
            _nextButtom = e.NameScope.Find<Button>(Part_Next);

            // Disposing the previous subscriptions before attaching new ones keeps at most one
            // press handler per button, even when the template is applied more than once.
            _backButtomPressedDispose?.Dispose();
            _nextButtomPressedDispose?.Dispose();

            if (_backButtom != null)
            {
                // The last argument is true, so presses already marked handled, such as those a
                // Button takes for its own click, still reach this handler.
                _backButtomPressedDispose = _backButtom.AddDisposableHandler(InputElement.PointerPressedEvent, new System.EventHandler<PointerPressedEventArgs>(BackButtomPressed), RoutingStrategies.Bubble, true);
            }

            if (_nextButtom != null)
            {
                _nextButtomPressedDispose = _nextButtom.AddDisposableHandler(InputElement.PointerPressedEvent, new System.EventHandler<PointerPressedEventArgs>(NextButtomPressed), RoutingStrategies.Bubble, true);
            }
        }

        /// <summary>
        /// Runs NextAction when a pointer is pressed on the button, not on Click, so it fires
        /// before release; a null delegate does nothing.
        /// </summary>
        private void NextButtomPressed(object sender, PointerPressedEventArgs e)
        {
            NextAction?.Invoke();
        }

        /// <summary>
        /// Same as NextButtomPressed, for the back button and BackAction.
        /// </summary>
        private void BackButtomPressed(object sender, PointerPressedEventArgs e)
        {
            BackAction?.Invoke();
        }

        /// <summary>
        /// Class handlers run for each instance whenever one of these five properties changes,
        /// including changes made from inside the handlers themselves.
        /// </summary>
        static ExportRecordingControl()
        {
            StartTimeToStringProperty.Changed.AddClassHandler<ExportRecordingControl>((x, e) => x.OnStartTimeToStringChanged(e));
            EndTimeToStringProperty.Changed.AddClassHandler<ExportRecordingControl>((x, e) => x.OnEndTimeToStringChanged(e));
            ZoomProperty.Changed.AddClassHandler<ExportRecordingControl>((x, e) => x.OnZoomChanged(e));
            LowerSelectedValueProperty.Changed.AddClassHandler<ExportRecordingControl>((x, e) => x.OnLowerSelectedValueChanged(e));
            UpperSelectedValueProperty.Changed.AddClassHandler<ExportRecordingControl>((x, e) => x.OnUpperSelectedValueChanged(e));
        }

        /// <summary>
        /// Turns the slider offset into end text: with StartTime at 12:00:00 and UpperSelectedValue
        /// 90, the text shows 12:01:30 on the same day. SetCurrentValue leaves any binding on
        /// EndTimeToString in place. The flag around it makes OnEndTimeToStringChanged mark the
        /// text valid and return without parsing it.
        /// </summary>
        private void OnUpperSelectedValueChanged(AvaloniaPropertyChangedEventArgs e)
        {
            _isChangedUpperSelectedValue = true;

            var time = TimeSpan.FromSeconds(UpperSelectedValue);
            var dateTime = StartTime.Add(time);
            SetCurrentValue(EndTimeToStringProperty, dateTime.ToString(Format));

            _isChangedUpperSelectedValue = false;
        }

        /// <summary>
        /// Start-side counterpart of OnUpperSelectedValueChanged; for example, LowerSelectedValue 0
        /// shows StartTime itself.
        /// </summary>
        private void OnLowerSelectedValueChanged(AvaloniaPropertyChangedEventArgs e)
        {
            _isChangedLowerSelectedValue = true;

            var time = TimeSpan.FromSeconds(LowerSelectedValue);
            var dateTime = StartTime.Add(time);
            SetCurrentValue(StartTimeToStringProperty, dateTime.ToString(Format));

            _isChangedLowerSelectedValue = false;
        }

        /// <summary>
        /// Handles end text from either source. Text written from the slider is accepted as it is.
        /// Typed text becomes an offset from StartTime and is limited only from above: with Maximum
        /// 100 and StartTime 12:00:00, typing 12:05:00 gives 300, so UpperSelectedValue becomes 100
        /// and the text is rewritten to 12:01:40. An end before StartTime passes through as a
        /// negative offset.
        /// </summary>
        private void OnEndTimeToStringChanged(AvaloniaPropertyChangedEventArgs a)
        {
            if (_isChangedUpperSelectedValue)
            {
                IsValidationEndTimeToString = true;
                return;
            }

            // Text is accepted only when it is non-empty, matches the day/month/year pattern and
            // also parses in day/month/year order; any failure leaves UpperSelectedValue
            // unchanged and only flags the field invalid.
            if (!string.IsNullOrEmpty(EndTimeToString) && _pattern.IsMatch(EndTimeToString) && DateTime.TryParseExact(EndTimeToString, "d/M/yyyy H:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime current))
            {
                // Typed text carries whole seconds only, so any fraction of a second in StartTime
                // carries into this offset.
                var upper = (current - StartTime).TotalSeconds;

                if (upper > Maximum)
                {
                    // When this changes the value, OnUpperSelectedValueChanged already writes the
                    // clamped text under its flag, and the next line writes the same string. If
                    // UpperSelectedValue was already Maximum, no handler runs, and the next line
                    // is what replaces the typed text. That re-enters this method with the
                    // rewritten text, whose offset then equals Maximum.
                    UpperSelectedValue = Maximum;
                    EndTimeToString = StartTime.AddSeconds(Maximum).ToString(Format);
                }
                else
                {
                    UpperSelectedValue = upper;
                }

                IsValidationEndTimeToString = true;
            }
            else
            {
                IsValidationEndTimeToString = false;
            }
        }

        /// <summary>
        /// Start text follows a different rule from the end text: an offset below Minimum, or at or
        /// above Maximum, is not clamped to the nearest bound but reset to Minimum. With Minimum 0
        /// and Maximum 100, a time 30 seconds before StartTime and one 100 seconds after it both
        /// set LowerSelectedValue back to 0 and the text to StartTime, while 50 seconds after is
        /// kept as 50. The start is not compared with the end here.
        /// </summary>
        private void OnStartTimeToStringChanged(AvaloniaPropertyChangedEventArgs a)
        {
            if (_isChangedLowerSelectedValue)
            {
                IsValidationStartTimeToString = true;
                return;
            }

            // These are the same three checks as for the end text. The pattern alone admits a day
            // of 31 in any month, and it is TryParseExact that rejects a date such as 31/04.
            if (!string.IsNullOrEmpty(StartTimeToString) && _pattern.IsMatch(StartTimeToString) && DateTime.TryParseExact(StartTimeToString, "d/M/yyyy H:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime current))
            {
                var lower = (current - StartTime).TotalSeconds;

                // Maximum itself is excluded, so typed text cannot put the start on the right edge
                // of the slider range.
                if (lower < Minimum || lower >= Maximum)
                {
                    LowerSelectedValue = Minimum;
                    // Like the end case, setting LowerSelectedValue has its own handler write this
                    // text under the flag. This assignment only re-enters this method when the
                    // typed text differs from the reset text.
                    StartTimeToString = StartTime.AddSeconds(Minimum).ToString(Format);
                }
                else
                {
                    LowerSelectedValue = lower;
                }

                IsValidationStartTimeToString = true;
            }
            else
            {
                IsValidationStartTimeToString = false;
            }
        }

        /// <summary>
        /// IsZoom is true for any Zoom other than 0, including null. The value goes to the shared
        /// ExportRecordingControlService before the width is chosen.
        /// </summary>
        private void OnZoomChanged(AvaloniaPropertyChangedEventArgs a)
        {
            this.IsZoom = this.Zoom != 0;

            ExportRecordingControlService.Instance.SetZoom(this.Zoom);

            // Whole steps 0 to 7 map to a width of 600 plus 100 per step, so 3 gives 900. Null,
            // fractional or out-of-range values match no case and leave SliderWidth as it was.
            switch (this.Zoom)
            {
                case 0:
                    this.SliderWidth = 600;
                    break;
                case 1:
                    this.SliderWidth = 700;
                    break;
                case 2:
                    this.SliderWidth = 800;
                    break;
                case 3:
                    this.SliderWidth = 900;
                    break;
                case 4:
                    this.SliderWidth = 1000;
                    break;
                case 5:
                    this.SliderWidth = 1100;
                    break;
                case 6:
                    this.SliderWidth = 1200;
                    break;
                case 7:
                    this.SliderWidth = 1300;
                    break;
            }
        }

        /// <summary>
        /// Day 1-31, month 1-12 with an optional leading zero, four-digit year, then time. The hour
        /// alternative allows 0-19 and 20-23 only through its optional-digit forms. The text is
        /// then parsed in the same day/month order.
        /// </summary>
        private Regex _pattern = new Regex(@"^([1-9]|([012][0-9])|(3[01]))/([0]{0,1}[1-9]|1[012])/\d{4}\s([0-1]?[0-9]|2?[0-3]):([0-5][0-9]):([0-5][0-9])$");

        /// <summary>
        /// Subscriptions returned by AddDisposableHandler. Disposing one removes that button's
        /// press handler, which OnApplyTemplate does before wiring the parts of a new template.
        /// </summary>
        private IDisposable _backButtomPressedDispose;
        private IDisposable _nextButtomPressedDispose;
    }
}

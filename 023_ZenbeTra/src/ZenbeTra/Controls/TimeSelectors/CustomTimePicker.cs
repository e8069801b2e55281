/*
 * A templated Avalonia control for editing a time through three text boxes (hours, minutes,
 * seconds), each with decrement and increment buttons and with mouse-wheel and Up/Down-key
 * stepping. It works in two modes. In offset mode, SelectedValue and StartTime are set and all
 * three boxes exist; stepping moves SelectedValue by 3600, 60 or 1 seconds, kept between 0 and
 * MaxValue, and the SelectedValue change handler rewrites the boxes and SelectedDateTime.
 * Otherwise, stepping wraps the cached _hour, _minute and _second fields and writes SelectedTime
 * directly. OnApplyTemplate must run first to find the parts, seed the fields and wire the
 * handlers. Validate then commits typed text on pointer release, pointer exit and focus loss.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Input;
using System;
using System.Threading;

namespace ZenbeTra.Controls.TimeSelectors;

public class CustomTimePicker : TemplatedControl
{
    private const string PartHours = "Part_Hours";
    private const string PartMinutes = "Part_Minutes";
    private const string PartSeconds = "Part_Seconds";
    private const string PartHoursDecrement = "Part_Hours_Decrement";
    private const string PartHoursIncrement = "Part_Hours_Increment";
    private const string PartMinutesDecrement = "Part_Minutes_Decrement";
    private const string PartMinutesIncrement = "Part_Minutes_Increment";
    private const string PartSecondsDecrement = "Part_Seconds_Decrement";
    private const string PartSecondsIncrement = "Part_Seconds_Increment";
    private TextBox? _hours;
    private TextBox? _minutes;
    private TextBox? _seconds;
    /// <summary>
    /// Cached hour, minute and second components. Wrap-mode stepping edits them directly, and each
    /// Validate step rebuilds SelectedTime from all three, so they must stay in sync with the box
    /// text.
    /// </summary>
    private int _hour;
    private int _minute;
    private int _second;
    private Button? _hoursDecrement;
    private Button? _hoursIncrement;
    private Button? _minutesDecrement;
    private Button? _minutesIncrement;
    private Button? _secondsDecrement;
    private Button? _secondsIncrement;
    /// <summary>
    /// Subscription handles for the tunnel handlers. OnApplyTemplate disposes each one before
    /// subscribing again, so reapplying a template does not stack a second wheel or press handler
    /// on the parts.
    /// </summary>
    private IDisposable? _hoursDecrementPressedDispose;
    private IDisposable? _hoursIncrementPressedDispose;
    private IDisposable? _hoursPointerWheelChangedDispose;
    private IDisposable? _secondsPointerWheelChangedDispose;
    private IDisposable? _minutesPointerWheelChangedDispose;
    private IDisposable? _minutesDecrementPressedDispose;
    private IDisposable? _minutesIncrementPressedDispose;
    private IDisposable? _secondsDecrementPressedDispose;
    private IDisposable? _secondsIncrementPressedDispose;
    public static readonly StyledProperty<double> MinValueProperty = AvaloniaProperty.Register<CustomTimePicker, double>(nameof(MinValue), 0);
    /// <summary>
    /// Upper bound, in seconds after StartTime, for SelectedValue. The value 0 means no upper
    /// bound: stepping skips the cap and ClampSelectedTimeToRange returns early.
    /// </summary>
    public static readonly StyledProperty<double> MaxValueProperty = AvaloniaProperty.Register<CustomTimePicker, double>(nameof(MaxValue), 0);
    /// <summary>
    /// The default DateTime.Now is evaluated once, when the property is registered, so every
    /// instance without an explicit StartTime shares that same moment as its default.
    /// </summary>
    public static readonly StyledProperty<DateTime?> StartTimeProperty = AvaloniaProperty.Register<CustomTimePicker, DateTime?>(nameof(StartTime), DateTime.Now, defaultBindingMode:Avalonia.Data.BindingMode.TwoWay);
    /// <summary>
    /// Set to true when the pointer enters any of the three boxes and to false when it leaves one,
    /// so a style can react to hovering over the editing fields.
    /// </summary>
    public static readonly StyledProperty<bool> IsPointerEnteredProperty = AvaloniaProperty.Register<CustomTimePicker, bool>(nameof(IsPointerEntered));
    /// <summary>
    /// Offset of the selected moment from StartTime, in seconds. Every change runs
    /// SetSelectedDateTime through the class handler in the static constructor.
    /// </summary>
    public static readonly StyledProperty<double?> SelectedValueProperty = AvaloniaProperty.Register<CustomTimePicker, double?>(nameof(SelectedValue));
    /// <summary>
    /// Delay in milliseconds that wrap-mode stepping sleeps for on the calling thread before it
    /// updates the box text. The default is 50.
    /// </summary>
    public static readonly StyledProperty<int> MillisecondsTimeoutProperty = AvaloniaProperty.Register<CustomTimePicker, int>(nameof(MillisecondsTimeout), 50);
    /// <summary>
    /// Step sizes for wrap mode only; offset mode always steps by one hour, minute or second.
    /// </summary>
    public static readonly StyledProperty<int> HourIncrementProperty = AvaloniaProperty.Register<CustomTimePicker, int>(nameof(HourIncrement), 1);
    public static readonly StyledProperty<int> MinuteIncrementProperty = AvaloniaProperty.Register<CustomTimePicker, int>(nameof(MinuteIncrement), 1);
    public static readonly StyledProperty<int> SecondIncrementProperty = AvaloniaProperty.Register<CustomTimePicker, int>(nameof(SecondIncrement), 1);
    public static readonly StyledProperty<bool> IsValidationProperty = AvaloniaProperty.Register<CustomTimePicker, bool>(nameof(IsValidation));
    public static readonly StyledProperty<TimeSpan> MinTimeProperty = AvaloniaProperty.Register<CustomTimePicker, TimeSpan>(nameof(MinTime), TimeSpan.FromSeconds(1));
    /// <summary>
    /// Defaults to TimeSpan.Zero rather than null, so OnApplyTemplate normally seeds the boxes and
    /// wires their handlers. A null value at template time leaves the boxes without text and
    /// without handlers.
    /// </summary>
    public static readonly StyledProperty<TimeSpan?> SelectedTimeProperty = AvaloniaProperty.Register<CustomTimePicker, TimeSpan?>(nameof(SelectedTime), TimeSpan.Zero, enableDataValidation: true);
    /// <summary>
    /// Full date and time derived from StartTime plus SelectedValue. Validate keeps its date part
    /// and replaces only the time.
    /// </summary>
    public static readonly StyledProperty<DateTime?> SelectedDateTimeProperty = AvaloniaProperty.Register<CustomTimePicker, DateTime?>(nameof(SelectedDateTime), enableDataValidation: true);
    public static readonly StyledProperty<string> ClockIdentifierProperty = AvaloniaProperty.Register<CustomTimePicker, string>(nameof(ClockIdentifier), "24HourClock");

    public double MinValue
    {
        get => GetValue(MinValueProperty);
        set => SetValue(MinValueProperty, value);
    }

    public double MaxValue
    {
        get => GetValue(MaxValueProperty);
        set => SetValue(MaxValueProperty, value);
    }

    public DateTime? StartTime
    {
        get => GetValue(StartTimeProperty);
        set => SetValue(StartTimeProperty, value);
    }

    public bool IsPointerEntered
    {
        get => GetValue(IsPointerEnteredProperty);
        set => SetValue(IsPointerEnteredProperty, value);
    }

    public double? SelectedValue
    {
        get => GetValue(SelectedValueProperty);
        set => SetValue(SelectedValueProperty, value);
    }

    public int MillisecondsTimeout
    {
        get => GetValue(MillisecondsTimeoutProperty);
        set => SetValue(MillisecondsTimeoutProperty, value);
    }

    public int HourIncrement
    {
        get => GetValue(HourIncrementProperty);
        set => SetValue(HourIncrementProperty, value);
    }

    public int MinuteIncrement
    {
        get => GetValue(MinuteIncrementProperty);
        set => SetValue(MinuteIncrementProperty, value);
    }

    public int SecondIncrement
    {
        get => GetValue(SecondIncrementProperty);
        set => SetValue(SecondIncrementProperty, value);
    }

    public bool IsValidation
    {
        get => GetValue(IsValidationProperty);
        set => SetValue(IsValidationProperty, value);
    }

    public TimeSpan MinTime
    {
        get => GetValue(MinTimeProperty);
        set => SetValue(MinTimeProperty, value);
    }

    public TimeSpan? SelectedTime
    {
        get => GetValue(SelectedTimeProperty);
        set => SetValue(SelectedTimeProperty, value);
    }

    public DateTime? SelectedDateTime
    {
        get => GetValue(SelectedDateTimeProperty);
        set => SetValue(SelectedDateTimeProperty, value);
    }

    public string ClockIdentifier
    {
        get => GetValue(ClockIdentifierProperty);
        set => SetValue(ClockIdentifierProperty, value);
    }

    /// <summary>
    /// Validates whenever the pointer is released over the control or leaves it, so typed text is
    /// committed without waiting for a focus change.
    /// </summary>
    public CustomTimePicker()
    {
        PointerReleased += (_, _) => Validate();
        PointerExited += (_, _) => Validate();
    }

    static CustomTimePicker()
    {
        // A class handler, so every instance reacts to SelectedValue changes, including the
        // changes made by its own stepping methods and by Validate.
        SelectedValueProperty.Changed.AddClassHandler<CustomTimePicker>((x, e) => x.OnSelectedValuePropertyChanged(e));
    }

    /// <summary>
    /// Finds each named part and replaces old subscriptions before adding new ones. It ends with
    /// SetSelectedDateTime, so a set StartTime and SelectedValue override the values seeded from
    /// SelectedTime.
    /// </summary>
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        _hours = e.NameScope.Find<TextBox>(PartHours);
        _hoursPointerWheelChangedDispose?.Dispose();
        if (_hours is not null)
        {
            // Text-box handlers are attached only when SelectedTime has a value; otherwise the box
            // gets no wheel, key, focus or pointer handling.
            if (SelectedTime.HasValue)
            {
                _hours.Text = NormalizeText(SelectedTime.Value.Hours);
                _hour = SelectedTime.Value.Hours;
                _hoursPointerWheelChangedDispose = _hours.AddDisposableHandler(PointerWheelChangedEvent, OnHoursPointerWheelChanged, RoutingStrategies.Tunnel);
                _hours.LostFocus += TextLostFocus;
                _hours.PointerExited += TextPointerExited;
                _hours.PointerEntered += TextPointerEntered;
                _hours.PointerReleased += TextPointerExited;
                _hours.KeyUp += TextBoxKeyUp;
            }
        }

        _hoursDecrementPressedDispose?.Dispose();
        _hoursDecrement = e.NameScope.Find<Button>(PartHoursDecrement);
        if (_hoursDecrement is not null)
        {
            // Tunnel routing runs this handler on the way down to the button, before the button's
            // own pointer handling can mark the press as handled.
            _hoursDecrementPressedDispose = _hoursDecrement.AddDisposableHandler(PointerPressedEvent, OnDecrementPressed, RoutingStrategies.Tunnel);
        }

        _hoursIncrementPressedDispose?.Dispose();
        _hoursIncrement = e.NameScope.Find<Button>(PartHoursIncrement);
        if (_hoursIncrement is not null)
        {
            _hoursIncrementPressedDispose = _hoursIncrement.AddDisposableHandler(PointerPressedEvent, OnIncrementPressed, RoutingStrategies.Tunnel);
        }

        _minutes = e.NameScope.Find<TextBox>(PartMinutes);
        _minutesPointerWheelChangedDispose?.Dispose();
        if (_minutes is not null)
        {
            if (SelectedTime.HasValue)
            {
                _minutes.Text = NormalizeText(SelectedTime.Value.Minutes);
                _minute = SelectedTime.Value.Minutes;
                _minutesPointerWheelChangedDispose = _minutes.AddDisposableHandler(PointerWheelChangedEvent, OnMinutesPointerWheelChanged, RoutingStrategies.Tunnel);
                _minutes.LostFocus += TextLostFocus;
                _minutes.PointerExited += TextPointerExited;
                _minutes.PointerEntered += TextPointerEntered;
                _minutes.KeyUp += TextBoxKeyUp;
            }
        }

        _minutesDecrementPressedDispose?.Dispose();
        _minutesDecrement = e.NameScope.Find<Button>(PartMinutesDecrement);
        if (_minutesDecrement is not null)
        {
            _minutesDecrementPressedDispose = _minutesDecrement.AddDisposableHandler(PointerPressedEvent, OnDecrementPressed, RoutingStrategies.Tunnel);
        }

        _minutesIncrementPressedDispose?.Dispose();
        _minutesIncrement = e.NameScope.Find<Button>(PartMinutesIncrement);
        if (_minutesIncrement is not null)
        {
            _minutesIncrementPressedDispose = _minutesIncrement.AddDisposableHandler(PointerPressedEvent, OnIncrementPressed, RoutingStrategies.Tunnel);
        }

        _seconds = e.NameScope.Find<TextBox>(PartSeconds);
        _secondsPointerWheelChangedDispose?.Dispose();
        if (_seconds is not null)
        {
            if (SelectedTime.HasValue)
            {
                _seconds.Text = NormalizeText(SelectedTime.Value.Seconds);
                _second = SelectedTime.Value.Seconds;
                _secondsPointerWheelChangedDispose = _seconds.AddDisposableHandler(PointerWheelChangedEvent, OnSecondsPointerWheelChanged, RoutingStrategies.Tunnel);
                _seconds.LostFocus += TextLostFocus;
                _seconds.PointerExited += TextPointerExited;
                _seconds.PointerEntered += TextPointerEntered;
                _seconds.KeyUp += TextBoxKeyUp;
            }
        }

        _secondsDecrementPressedDispose?.Dispose();
        _secondsDecrement = e.NameScope.Find<Button>(PartSecondsDecrement);
        if (_secondsDecrement is not null)
        {
            _secondsDecrementPressedDispose = _secondsDecrement.AddDisposableHandler(PointerPressedEvent, OnDecrementPressed, RoutingStrategies.Tunnel);
        }

        _secondsIncrementPressedDispose?.Dispose();
        _secondsIncrement = e.NameScope.Find<Button>(PartSecondsIncrement);

        if (_secondsIncrement is not null)
        {
            _secondsIncrementPressedDispose = _secondsIncrement.AddDisposableHandler(PointerPressedEvent, OnIncrementPressed, RoutingStrategies.Tunnel);
        }

        // Runs after all three boxes are resolved, because SetSelectedDateTime does nothing while
        // any of them is null.
        SetSelectedDateTime();

        base.OnApplyTemplate(e);
    }

    private void OnSelectedValuePropertyChanged(AvaloniaPropertyChangedEventArgs e)
    {
        SetSelectedDateTime();
    }
    
    /// <summary>
    /// Turns StartTime plus SelectedValue into box text and cached fields. For example, StartTime
    /// 10:00:00 with SelectedValue 3725 gives 11:02:05, shown as "11", "02" and "05". A null or
    /// negative SelectedValue, a null StartTime or any missing box leaves everything unchanged.
    /// </summary>
    private void SetSelectedDateTime()
    {
        if (SelectedValue is not double seconds || seconds < 0)
        {
            return;
        }

        DateTime? selectedTime = StartTime?.AddSeconds(seconds);
        if (selectedTime is null || _hours is null || _minutes is null || _seconds is null)
        {
            return;
        }
        
        _hours.Text = NormalizeText(selectedTime.Value.Hour);
        _minutes.Text = NormalizeText(selectedTime.Value.Minute);
        _seconds.Text = NormalizeText(selectedTime.Value.Second);

        _hour = selectedTime.Value.Hour;
        _minute = selectedTime.Value.Minute;
        _second = selectedTime.Value.Second;

        // Rebuilt from whole components, so any fraction of a second is dropped: SelectedValue 1.5
        // yields seconds "01" with no milliseconds.
        SelectedDateTime = new DateTime(selectedTime.Value.Year, selectedTime.Value.Month, selectedTime.Value.Day, _hour, _minute, _second);
    }

    /// <summary>
    /// Commits the typed text before clearing the hover flag.
    /// </summary>
    private void TextPointerExited(object? sender, PointerEventArgs e)
    {
        Validate();
        IsPointerEntered = false;
    }

    private void TextPointerEntered(object? sender, PointerEventArgs e)
    {
        IsPointerEntered = true;
    }

    private void TextBoxKeyUp(object? sender, KeyEventArgs e)
    {
        if (sender is null)
        {
            return;
        }

        // The sender is compared with each box; at most one matches, and keys other than Up and
        // Down are ignored.
        if (sender.Equals(_hours))
        {
            switch (e.Key)
            {
                case Key.Up:
                    SetHours();
                    break;
                case Key.Down:
                    SetHours(false);
                    break;
            }
        }

        if (sender.Equals(_minutes))
        {
            switch (e.Key)
            {
                case Key.Up:
                    SetMinutes();
                    break;
                case Key.Down:
                    SetMinutes(false);
                    break;
            }
        }

        if (sender.Equals(_seconds))
        {
            switch (e.Key)
            {
                case Key.Up:
                    SetSeconds();
                    break;
                case Key.Down:
                    SetSeconds(false);
                    break;
            }
        }
    }

    private void TextLostFocus(object? sender, RoutedEventArgs e)
    {
        Validate();
    }

    /// <summary>
    /// A single handler serves all three increment buttons, and the sender identifies which field
    /// to step.
    /// </summary>
    private void OnIncrementPressed(object? sender, PointerPressedEventArgs e)
    {
        if (sender is null)
        {
            return;
        }

        if (sender.Equals(_hoursIncrement))
        {
            SetHours();
        }

        if (sender.Equals(_minutesIncrement))
        {
            SetMinutes();
        }

        if (sender.Equals(_secondsIncrement))
        {
            SetSeconds();
        }
    }

    private void OnDecrementPressed(object? sender, PointerPressedEventArgs e)
    {
        if (sender is null)
        {
            return;
        }

        if (sender.Equals(_hoursDecrement))
        {
            SetHours(false);
        }

        if (sender.Equals(_minutesDecrement))
        {
            SetMinutes(false);
        }

        if (sender.Equals(_secondsDecrement))
        {
            SetSeconds(false);
        }
    }

    private void OnHoursPointerWheelChanged(object? sender, PointerWheelEventArgs e)
    {
        // A positive vertical delta steps up. Zero or negative steps down, so a purely horizontal
        // wheel movement also decrements.
        if (e.Delta.Y > 0)
        {
            SetHours();
        }
        else
        {
            SetHours(false);
        }

        // Keeps focus on the box that was scrolled, with the caret at the end of its two digits.
        SetFocus(_hours);
    }

    private void OnMinutesPointerWheelChanged(object? sender, PointerWheelEventArgs e)
    {
        if (e.Delta.Y > 0)
        {
            SetMinutes();
        }
        else
        {
            SetMinutes(false);
        }

        SetFocus(_minutes);
    }

    private void OnSecondsPointerWheelChanged(object? sender, PointerWheelEventArgs e)
    {
        if (e.Delta.Y > 0)
        {
            SetSeconds();
        }
        else
        {
            SetSeconds(false);
        }

        SetFocus(_seconds);
    }
    
    /// <summary>
    /// Applies only in offset mode with a nonzero MaxValue. It limits the selected moment to the
    /// window from StartTime to StartTime plus MaxValue. For example, StartTime 10:00:00, MaxValue
    /// 600 and SelectedValue 900 give 10:15:00, which is past the 10:10:00 end, so SelectedTime and
    /// the boxes become 10:10:00. It writes only SelectedTime and the box text; the Validate*
    /// callers then parse that text back into the fields.
    /// </summary>
    private void ClampSelectedTimeToRange()
    {
        if (SelectedValue is not double)
        {
            return;
        }

        if (MaxValue == 0)
        {
            return;
        }
        
        if (StartTime is not DateTime startTime)
        {
            return;
        }

        if (_hours is null || _minutes is null || _seconds is null)
        {
            return;
        }

        DateTime endTime = startTime.AddSeconds(MaxValue);
        // The cast truncates any fraction, so 900.7 seconds is treated as 900. A result before
        // StartTime is possible only when SelectedValue is negative.
        DateTime selectedDateTime = startTime.AddSeconds((int)SelectedValue);

        if (selectedDateTime >= startTime && selectedDateTime <= endTime)
        {
            return;
        }

        if (selectedDateTime < startTime)
        {
            selectedDateTime = startTime;
        }
        else if (selectedDateTime > endTime)
        {
            selectedDateTime = endTime;
        }

        SelectedTime = new TimeSpan(selectedDateTime.Hour, selectedDateTime.Minute, selectedDateTime.Second);
        _hours.Text = NormalizeText(selectedDateTime.Hour);
        _minutes.Text = NormalizeText(selectedDateTime.Minute);
        _seconds.Text = NormalizeText(selectedDateTime.Second);
    }

    /// <summary>
    /// Parses the hours box into _hour. Text that is not a number, or is outside 0 to 23, leaves
    /// _hour unchanged, and rewriting the box then reverts the text. Typing "7" becomes "07";
    /// typing "25" restores the previous hour.
    /// </summary>
    private void ValidateHours()
    {
        ClampSelectedTimeToRange();

        // With no SelectedTime the box text is neither parsed nor normalized.
        if (SelectedTime is null)
        {
            return;
        }

        if (_hours is null)
        {
            return;
        }

        if (int.TryParse(_hours.Text, out var result))
        {
            if (result >= 0 && result <= 23)
            {
                _hour = result;
            }
        }

        _hours.Text = NormalizeText(_hour);

        // Built from all three cached fields, so the minutes and seconds are taken as they were
        // before ValidateMinutes and ValidateSeconds run.
        SelectedTime = new TimeSpan(_hour, _minute, _second);
    }

    /// <summary>
    /// Same steps as ValidateHours with the range 0 to 59; it clamps again first.
    /// </summary>
    private void ValidateMinutes()
    {
        ClampSelectedTimeToRange();

        if (SelectedTime is null)
        {
            return;
        }

        if (_minutes is null)
        {
            return;
        }

        if (int.TryParse(_minutes.Text, out var result))
        {
            if (result >= 0 && result <= 59)
            {
                _minute = result;
            }
        }

        _minutes.Text = NormalizeText(_minute);

        SelectedTime = new TimeSpan(_hour, _minute, _second);
    }

    /// <summary>
    /// Same steps as ValidateMinutes, applied to the seconds box.
    /// </summary>
    private void ValidateSeconds()
    {
        ClampSelectedTimeToRange();

        if (SelectedTime is null)
        {
            return;
        }

        if (_seconds is null)
        {
            return;
        }

        if (int.TryParse(_seconds.Text, out var result))
        {
            if (result >= 0 && result <= 59)
            {
                _second = result;
            }
        }

        _seconds.Text = NormalizeText(_second);

        SelectedTime = new TimeSpan(_hour, _minute, _second);
    }

    /// <summary>
    /// Commits all three boxes in order, then, in offset mode, recomputes SelectedValue from the
    /// committed fields. For example, StartTime 10:00:00 and committed fields 10:05:30 on the same
    /// date give SelectedValue 330. Setting it triggers SetSelectedDateTime, which rewrites the
    /// boxes from that result.
    /// </summary>
    private void Validate()
    {
        ValidateHours();
        ValidateMinutes();
        ValidateSeconds();

        if(SelectedDateTime is null)
        {
            return;
        }

        if (SelectedValue is null)
        {
            return;
        }

        if (StartTime is null)
        {
            return;
        }

        if(_hours is null || _minutes is null || _seconds is null)
        {
            return;
        }

        SelectedDateTime = new DateTime(SelectedDateTime.Value.Year, SelectedDateTime.Value.Month, SelectedDateTime.Value.Day, _hour, _minute, _second);
        // A time earlier in the day than StartTime on the same date gives a negative value, which
        // SetSelectedDateTime then ignores.
        SelectedValue = (SelectedDateTime - StartTime)?.TotalSeconds;
    }

    /// <summary>
    /// The "D2" format pads to at least two digits: 5 becomes "05", while 123 stays "123".
    /// </summary>
    private string NormalizeText(int time)
    {
        return time.ToString("D2");
    }

    /// <summary>
    /// Offset mode adds or removes one hour of seconds, capped to 0 and to MaxValue when MaxValue
    /// is nonzero. For example, 7000 plus 3600 with MaxValue 9000 becomes 9000, and 1000 minus 3600
    /// becomes 0. It then returns; the change handler updates the boxes. Wrap mode uses
    /// HourIncrement instead.
    /// </summary>
    private void SetHours(bool isIncrement = true)
    {
        if (SelectedValue is double && StartTime is not null && _hours is not null && _minutes is not null && _seconds is not null)
        {
            if (isIncrement)
            {
                var newSelectedValue = SelectedValue + 1 * 3600;
                SelectedValue = MaxValue != 0 && newSelectedValue > MaxValue ? MaxValue : SelectedValue + 1 * 3600;
            }
            else
            {
                var newSelectedValue = SelectedValue - 1 * 3600;
                SelectedValue = newSelectedValue < 0 ? 0 : SelectedValue - 1 * 3600;
            }

            return;
        }

        if (SelectedTime is null)
        {
            return;
        }

        if (_hours is null)
        {
            return;
        }

        // Out-of-range values jump to the opposite end instead of wrapping by remainder: 22 plus
        // an increment of 3 gives 25, which becomes 0 rather than 1.
        _hour = isIncrement ? _hour + HourIncrement : _hour - HourIncrement;

        if (_hour < 0)
        {
            _hour = 23;
        }

        if (_hour > 23)
        {
            _hour = 0;
        }

        SelectedTime = new TimeSpan(_hour, _minute, _second);

        // Sleeps on the thread that raised the event, here the UI thread, after SelectedTime is
        // updated but before the box text changes.
        Thread.Sleep(MillisecondsTimeout);

        _hours.Text = NormalizeText(_hour);
    }

    /// <summary>
    /// Same two modes as SetHours, with one minute (60 seconds) in offset mode and MinuteIncrement
    /// with a 0 to 59 range in wrap mode.
    /// </summary>
    private void SetMinutes(bool isIncrement = true)
    {
        if (SelectedValue is double && StartTime is not null && _hours is not null && _minutes is not null && _seconds is not null)
        {
            if (isIncrement)
            {
                var newSelectedValue = SelectedValue + 1 * 60;
                SelectedValue = MaxValue != 0 && newSelectedValue > MaxValue ? MaxValue : SelectedValue + 1 * 60;
            }
            else
            {
                var newSelectedValue = SelectedValue - 1 * 60;
                SelectedValue = newSelectedValue < 0 ? 0 : SelectedValue - 1 * 60;
            }

            return;
        }
        
        if (SelectedTime is null)
        {
            return;
        }

        if (_minutes is null)
        {
            return;
        }

        _minute = isIncrement ? _minute + MinuteIncrement : _minute - MinuteIncrement;

        if (_minute < 0)
        {
            _minute = 59;
        }

        if (_minute > 59)
        {
            _minute = 0;
        }

        SelectedTime = new TimeSpan(_hour, _minute, _second);

        Thread.Sleep(MillisecondsTimeout);

        _minutes.Text = NormalizeText(_minute);
    }

    /// <summary>
    /// Same two modes as SetHours, with one second in offset mode and SecondIncrement with a 0 to
    /// 59 range in wrap mode.
    /// </summary>
    private void SetSeconds(bool isIncrement = true)
    {
        if (SelectedValue is not null && StartTime is not null && _hours is not null && _minutes is not null && _seconds is not null)
        {
            if (isIncrement)
            {
                var newSelectedValue = SelectedValue + 1;
                SelectedValue = MaxValue != 0 && newSelectedValue > MaxValue ? MaxValue : SelectedValue + 1;
            }
            else
            {
                var newSelectedValue = SelectedValue - 1;
                SelectedValue = newSelectedValue < 0 ? 0 : SelectedValue - 1;
            }

            return;
        }

        if (SelectedTime is null)
        {
            return;
        }

        if (_seconds is null)
        {
            return;
        }

        _second = isIncrement ? _second + SecondIncrement : _second - SecondIncrement;

        if (_second < 0)
        {
            _second = 59;
        }

        if (_second > 59)
        {
            _second = 0;
        }

        SelectedTime = new TimeSpan(_hour, _minute, _second);

        Thread.Sleep(MillisecondsTimeout);

        _seconds.Text = NormalizeText(_second);
    }

    /// <summary>
    /// With no box, focus falls back to the control itself. Otherwise caret index 2 places the
    /// caret after the two-digit text.
    /// </summary>
    private void SetFocus(TextBox? textBox)
    {
        if (textBox is null)
        {
            Focus();
            return;
        }

        textBox.Focus();
        textBox.CaretIndex = 2;
    }
}

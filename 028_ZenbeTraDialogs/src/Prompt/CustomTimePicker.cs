/*
 * Edits a time of day as three two-digit text fields for hours, minutes and seconds, kept in step
 * with the SelectedTime styled property. OnApplyTemplate looks up the named template parts, copies
 * SelectedTime into the boxes and into the cached _hour, _minute and _second fields, and wires up
 * wheel, key, focus, pointer and button handlers. Every handler ends in SetHours, SetMinutes or
 * SetSeconds (step and wrap) or in ValidateHours, ValidateMinutes or ValidateSeconds (parse typed
 * text), and each of these rebuilds SelectedTime from the three cached fields. Each change of
 * SelectedTime runs Validate, which sets IsValidation by comparing the time against MinTime.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using System.Threading;
using Avalonia.Automation.Peers;
using Avalonia.Controls.Automation.Peers;

namespace ZenbeTra.Dialogs.Prompt;

/// <summary>
/// Represents a <see cref="CustomTimePicker"/> control
/// </summary>
public class CustomTimePicker : TemplatedControl
{
    #region Controls

    /// <summary>
    /// Template parts showing the two-digit hour, minute and second text; they stay null until
    /// OnApplyTemplate finds them, and the Set and Validate methods return early while the matching
    /// box is null.
    /// </summary>
    private TextBox? _hours;
    private TextBox? _minutes;
    private TextBox? _seconds;

    /// <summary>
    /// Last accepted component values, filled from SelectedTime only in OnApplyTemplate; the Set
    /// and Validate methods rebuild SelectedTime from all three, so they must stay within 0–23 and
    /// 0–59 for the TimeSpan to be a time of day.
    /// </summary>
    private int _hour = 0;
    private int _minute = 0;
    private int _second = 0;

    /// <summary>
    /// Step buttons; OnIncrementPressed and OnDecrementPressed work out which component to change
    /// by comparing the sender against these references.
    /// </summary>
    private Button? _hoursDecrement;
    private Button? _hoursIncrement;
    private Button? _minutesDecrement;
    private Button? _minutesIncrement;
    private Button? _secondsDecrement;
    private Button? _secondsIncrement;

    #region disposable handlers

    /// <summary>
    /// Subscriptions returned by AddDisposableHandler, disposed before OnApplyTemplate subscribes
    /// again so a re-applied template does not leave wheel and press handlers on the previous
    /// parts.
    /// </summary>
    private IDisposable? _hoursDecrementPressedDispose;
    private IDisposable? _hoursIncrementPressedDispose;
    private IDisposable? _hoursPointerWheelChangedDispose;
    private IDisposable? _hoursGotFocusEventChangedDispose;

    private IDisposable? _secondsPointerWheelChangedDispose;

    private TimeSpan? _selectedTimeOld;

    private IDisposable? _minutesPointerWheelChangedDispose;
    private IDisposable? _minutesDecrementPressedDispose;
    private IDisposable? _minutesIncrementPressedDispose;

    private IDisposable? _secondsDecrementPressedDispose;
    private IDisposable? _secondsIncrementPressedDispose;

    /// <summary>
    /// Names the control template must give its parts for OnApplyTemplate to find them; a missing
    /// part leaves its field null and the behavior tied to it inactive.
    /// </summary>
    private const string Part_Hours = "Part_Hours";
    private const string Part_Minutes = "Part_Minutes";
    private const string Part_Seconds = "Part_Seconds";

    private const string Part_Hours_Decrement = "Part_Hours_Decrement";
    private const string Part_Hours_Increment = "Part_Hours_Increment";
    private const string Part_Minutes_Decrement = "Part_Minutes_Decrement";
    private const string Part_Minutes_Increment = "Part_Minutes_Increment";
    private const string Part_Seconds_Decrement = "Part_Seconds_Decrement";
    private const string Part_Seconds_Increment = "Part_Seconds_Increment";

    #endregion

    #endregion

    #region Properties

    /// <summary>
    /// Milliseconds each step method blocks the thread between setting SelectedTime and refreshing
    /// the box text; 50 by default.
    /// </summary>
    public static readonly StyledProperty<int> MillisecondsTimeoutProperty =
        AvaloniaProperty.Register<CustomTimePicker, int>(nameof(MillisecondsTimeout),
            50,
            false);

    public int MillisecondsTimeout
    {
        get => GetValue(MillisecondsTimeoutProperty);
        set => SetValue(MillisecondsTimeoutProperty, value);
    }

    /// <summary>
    /// Amount SetHours adds or subtracts per step from a button, arrow key or wheel notch.
    /// </summary>
    public static readonly StyledProperty<int> HourIncrementProperty = AvaloniaProperty.Register<CustomTimePicker, int>(nameof(HourIncrement), 1);

    public int HourIncrement
    {
        get => GetValue(HourIncrementProperty);
        set => SetValue(HourIncrementProperty, value);
    }

    public static readonly StyledProperty<int> MinuteIncrementProperty = AvaloniaProperty.Register<CustomTimePicker, int>(nameof(MinuteIncrement), 1);

    public int MinuteIncrement
    {
        get => GetValue(MinuteIncrementProperty);
        set => SetValue(MinuteIncrementProperty, value);
    }

    /// <summary>
    /// Defaults to 0, so unless it is set, the seconds buttons, arrow keys and wheel add 0 and
    /// leave the seconds unchanged.
    /// </summary>
    public static readonly StyledProperty<int> SecondIncrementProperty = AvaloniaProperty.Register<CustomTimePicker, int>(nameof(SecondIncrement), 0);

    public int SecondIncrement
    {
        get => GetValue(SecondIncrementProperty);
        set => SetValue(SecondIncrementProperty, value);
    }

    /// <summary>
    /// Written by Validate: true when SelectedTime is at or below MinTime, for example 00:00:00
    /// against the default MinTime of 00:00:01.
    /// </summary>
    public static readonly StyledProperty<bool> IsValidationProperty =
        AvaloniaProperty.Register<CustomTimePicker, bool>(nameof(IsValidation), false);

    public bool IsValidation
    {
        get => GetValue(IsValidationProperty);
        set => SetValue(IsValidationProperty, value);
    }

    public static readonly StyledProperty<TimeSpan> MinTimeProperty = AvaloniaProperty.Register<CustomTimePicker, TimeSpan>(nameof(MinTime), new TimeSpan(0, 0, 1));

    public TimeSpan MinTime
    {
        get => GetValue(MinTimeProperty);
        set => SetValue(MinTimeProperty, value);
    }

    static CustomTimePicker()
    {
        // Registered once for the type, so every SelectedTime change on any instance, whether it
        // comes from the fields or from a binding, reruns Validate.
        SelectedTimeProperty.Changed.AddClassHandler<CustomTimePicker>((x, e) => x.OnSelectedTimeChanged(e));
    }

    private void OnSelectedTimeChanged(AvaloniaPropertyChangedEventArgs e)
    {
        Validate();
    }

    /// <summary>
    /// Nullable, with data validation enabled, and defaults to a zero TimeSpan; while it is null
    /// the Set and Validate methods return without effect.
    /// </summary>
    public static readonly StyledProperty<TimeSpan?> SelectedTimeProperty =
        AvaloniaProperty.Register<CustomTimePicker, TimeSpan?>(nameof(SelectedTime), new TimeSpan?(default(TimeSpan)), enableDataValidation: true);

    public TimeSpan? SelectedTime
    {
        get => GetValue(SelectedTimeProperty);
        set => SetValue(SelectedTimeProperty, value);
    }

    public static readonly StyledProperty<string> ClockIdentifierProperty =
        AvaloniaProperty.Register<CustomTimePicker, string>(
            nameof(ClockIdentifier), "24HourClock");

    public string ClockIdentifier
    {
        get => GetValue(ClockIdentifierProperty);
        set => SetValue(ClockIdentifierProperty, value);
    }

    #endregion

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        #region Hours

        _hours = e.NameScope.Find<TextBox>(Part_Hours);

        _hoursPointerWheelChangedDispose?.Dispose();
        if (_hours is not null)
        {
            // The box handlers are attached only when SelectedTime has a value at template time;
            // otherwise the box keeps its template text and gets no wheel, key or focus handling.
            if (SelectedTime is not null)
            {
                // NormalizeText pads to two digits, so 7 hours shows as "07".
                _hours.Text = NormalizeText(SelectedTime.Value.Hours);
                _hour = SelectedTime.Value.Hours;

                _hoursPointerWheelChangedDispose = _hours.AddDisposableHandler(InputElement.PointerWheelChangedEvent, OnHoursPointerWheelChanged, RoutingStrategies.Bubble);

                _hours.GotFocus += TextGotFocus;
                _hours.LostFocus += TextLostFocus;
                // Moving the pointer off the box also commits typed text, the same as losing
                // focus.
                _hours.PointerExited += TextLostFocus;
                _hours.KeyUp += TextBoxKeyUp;
            }
        }

        // Buttons react on PointerPressed rather than Click, so a step happens as soon as the
        // button is pressed.
        _hoursDecrementPressedDispose?.Dispose();
        _hoursDecrement = e.NameScope.Find<Button>(Part_Hours_Decrement);
        if (_hoursDecrement is not null)
        {
            _hoursDecrementPressedDispose = _hoursDecrement.AddDisposableHandler(InputElement.PointerPressedEvent, OnDecrementPressed, RoutingStrategies.Bubble);
        }

        _hoursIncrementPressedDispose?.Dispose();
        _hoursIncrement = e.NameScope.Find<Button>(Part_Hours_Increment);
        if (_hoursIncrement is not null)
        {
            _hoursIncrementPressedDispose = _hoursIncrement.AddDisposableHandler(InputElement.PointerPressedEvent, OnIncrementPressed, RoutingStrategies.Bubble);
        }

        #endregion

        #region Minutes

        _minutes = e.NameScope.Find<TextBox>(Part_Minutes);

        _minutesPointerWheelChangedDispose?.Dispose();
        if (_minutes is not null)
        {
            if (SelectedTime is not null)
            {
                _minutes.Text = NormalizeText(SelectedTime.Value.Minutes);
                _minute = SelectedTime.Value.Minutes;

                _minutesPointerWheelChangedDispose = _minutes.AddDisposableHandler(InputElement.PointerWheelChangedEvent, OnMinutesPointerWheelChanged, RoutingStrategies.Bubble);

                _minutes.GotFocus += TextGotFocus;
                _minutes.LostFocus += TextLostFocus;
                _minutes.PointerExited += TextLostFocus;
                _minutes.KeyUp += TextBoxKeyUp;
            }
        }

        _minutesDecrementPressedDispose?.Dispose();
        _minutesDecrement = e.NameScope.Find<Button>(Part_Minutes_Decrement);
        if (_minutesDecrement is not null)
        {
            _minutesDecrementPressedDispose = _minutesDecrement.AddDisposableHandler(InputElement.PointerPressedEvent, OnDecrementPressed, RoutingStrategies.Bubble);
        }

        _minutesIncrementPressedDispose?.Dispose();
        _minutesIncrement = e.NameScope.Find<Button>(Part_Minutes_Increment);
        if (_minutesIncrement is not null)
        {
            _minutesIncrementPressedDispose = _minutesIncrement.AddDisposableHandler(InputElement.PointerPressedEvent, OnIncrementPressed, RoutingStrategies.Bubble);
        }

        #endregion

        #region Seconds

        _seconds = e.NameScope.Find<TextBox>(Part_Seconds);

        _secondsPointerWheelChangedDispose?.Dispose();
        if (_seconds is not null)
        {
            if (SelectedTime is not null)
            {
                _seconds.Text = NormalizeText(SelectedTime.Value.Seconds);
                _second = SelectedTime.Value.Seconds;

                _secondsPointerWheelChangedDispose = _seconds.AddDisposableHandler(InputElement.PointerWheelChangedEvent, OnSecondsPointerWheelChanged, RoutingStrategies.Bubble);

                _seconds.GotFocus += TextGotFocus;
                _seconds.LostFocus += TextLostFocus;
                _seconds.PointerExited += TextLostFocus;
                _seconds.KeyUp += TextBoxKeyUp;
            }
        }

        _secondsDecrementPressedDispose?.Dispose();
        _secondsDecrement = e.NameScope.Find<Button>(Part_Seconds_Decrement);
        if (_secondsDecrement is not null)
        {
            _secondsDecrementPressedDispose = _secondsDecrement.AddDisposableHandler(InputElement.PointerPressedEvent, OnDecrementPressed, RoutingStrategies.Bubble);
        }

        _secondsIncrementPressedDispose?.Dispose();
        _secondsIncrement = e.NameScope.Find<Button>(Part_Seconds_Increment);
        if (_secondsIncrement is not null)
        {
            _secondsIncrementPressedDispose = _secondsIncrement.AddDisposableHandler(InputElement.PointerPressedEvent, OnIncrementPressed, RoutingStrategies.Bubble);
        }

        #endregion

        base.OnApplyTemplate(e);
    }

    /// <summary>
    /// Maps Up to an increment and Down to a decrement of whichever box raised the key; the three
    /// checks are independent, but a sender can match only one box.
    /// </summary>
    private void TextBoxKeyUp(object? sender, KeyEventArgs e)
    {
        if (sender is null)
        {
            return;
        }

        if (sender.Equals(_hours))
        {
            if (e.Key == Key.Up)
            {
                SetHours();
            }
            else if (e.Key == Key.Down)
            {
                SetHours(false);
            }
        }

        if (sender.Equals(_minutes))
        {
            if (e.Key == Key.Up)
            {
                SetMinutes();
            }
            else if (e.Key == Key.Down)
            {
                SetMinutes(false);
            }
        }

        if (sender.Equals(_seconds))
        {
            if (e.Key == Key.Up)
            {
                SetSeconds(true);
            }
            else if (e.Key == Key.Down)
            {
                SetSeconds(false);
            }
        }
    }

    /// <summary>
    /// Commits all three boxes, not only the sender, so leaving any box re-parses every field and
    /// sets SelectedTime up to three times.
    /// </summary>
    private void TextLostFocus(object? sender, RoutedEventArgs e)
    {
        ValidateHours();

        ValidateMinutes();

        ValidateSeconds();
    }

    private void TextGotFocus(object? sender, GotFocusEventArgs e)
    {
        _selectedTimeOld = SelectedTime;
    }

    private void OnIncrementPressed(object? sender, PointerPressedEventArgs e)
    {
        if (sender is null)
        {
            return;
        }

        // Compares by reference against the stored parts; a sender that matches no part changes
        // nothing.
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
            SetSeconds(true);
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
        // A positive vertical delta steps up; a zero or negative delta steps down.
        if (e.Delta.Y > 0)
        {
            SetHours();
        }
        else
        {
            SetHours(false);
        }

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
            SetSeconds(true);
        }
        else
        {
            SetSeconds(false);
        }

        SetFocus(_seconds);
    }

    private void ValidateHours()
    {
        if (SelectedTime is null || _hours is null)
        {
            return;
        }

        // Unparsable or out-of-range text keeps the previous _hour: with _hour at 14, typing "30"
        // or "ab" leaves 14 and rewrites the box to "14".
        if (int.TryParse(_hours.Text, out var newHour))
        {
            if (newHour >= 0 && newHour <= 23)
            {
                _hour = newHour;
            }
        }

        _hours.Text = NormalizeText(_hour);

        // Rebuilt from the cached fields, so minute and second text still being typed is not
        // picked up here; ValidateMinutes and ValidateSeconds handle those.
        SelectedTime = new TimeSpan(_hour, _minute, _second);
    }

    private void ValidateMinutes()
    {
        if (SelectedTime is null || _minutes is null)
        {
            return;
        }

        if (int.TryParse(_minutes.Text, out var newMinute))
        {
            // Same rule on 0–59: typing "75" keeps the previous minute and rewrites the box with
            // it.
            if (newMinute >= 0 && newMinute <= 59)
            {
                _minute = newMinute;
            }
        }

        _minutes.Text = NormalizeText(_minute);
        SelectedTime = new TimeSpan(_hour, _minute, _second);
    }

    private void ValidateSeconds()
    {
        if (SelectedTime is null || _seconds is null)
        {
            return;
        }

        if (int.TryParse(_seconds.Text, out var newSecond))
        {
            if (newSecond >= 0 && newSecond <= 59)
            {
                _second = newSecond;
            }
        }

        _seconds.Text = NormalizeText(_second);
        SelectedTime = new TimeSpan(_hour, _minute, _second);
    }

    private void Validate()
    {
        // Lifted nullable comparison, so a null SelectedTime yields false.
        IsValidation = SelectedTime <= MinTime;
    }

    private string NormalizeText(int time)
    {
        // Pads single digits: 5 gives "05" and 12 gives "12".
        return time < 10 ? "0" + time : time.ToString() ?? "";
    }

    private void SetHours(bool isIncrement = true)
    {
        if (SelectedTime is null || _hours is null)
        {
            return;
        }

        _hour = isIncrement ? _hour + HourIncrement : _hour - HourIncrement;

        // Wraps to the opposite end instead of carrying the remainder: with HourIncrement 1, 23
        // steps up to 24 and becomes 0, and 0 steps down to -1 and becomes 23; with HourIncrement
        // 5, 22 becomes 27 and then 0, not 3.
        if (_hour < 0)
        {
            _hour = 23;
        }
        else if (_hour > 23)
        {
            _hour = 0;
        }

        // Setting SelectedTime raises the class handler, so Validate runs before the box text is
        // updated.
        SelectedTime = new TimeSpan(_hour, _minute, _second);

        // Blocks the calling thread for MillisecondsTimeout milliseconds before the text changes.
        Thread.Sleep(MillisecondsTimeout);

        _hours.Text = NormalizeText(_hour);
    }

    private void SetMinutes(bool isIncrement = true)
    {
        if (SelectedTime is null || _minutes is null)
        {
            return;
        }

        _minute = isIncrement ? _minute + MinuteIncrement : _minute - MinuteIncrement;

        // Same wrap rule on 0–59: with MinuteIncrement 1, 59 steps up to 0 and 0 steps down to 59,
        // with no carry into the hour.
        if (_minute < 0)
        {
            _minute = 59;
        }
        else if (_minute > 59)
        {
            _minute = 0;
        }

        SelectedTime = new TimeSpan(_hour, _minute, _second);

        Thread.Sleep(MillisecondsTimeout);

        _minutes.Text = NormalizeText(_minute);
    }

    private void SetSeconds(bool isIncrement)
    {
        if (SelectedTime is null || _seconds is null)
        {
            return;
        }

        // With the default SecondIncrement of 0 this leaves _second as it is, so the wrap checks
        // below do not trigger.
        _second = isIncrement ? _second + SecondIncrement : _second - SecondIncrement;

        if (_second < 0)
        {
            _second = 59;
        }
        else if (_second > 59)
        {
            _second = 0;
        }

        SelectedTime = new TimeSpan(_hour, _minute, _second);

        Thread.Sleep(MillisecondsTimeout);

        _seconds.Text = NormalizeText(_second);
    }

    /// <summary>
    /// Used after a wheel step so the scrolled box holds focus and a later blur or pointer exit
    /// commits it through TextLostFocus.
    /// </summary>
    private void SetFocus(TextBox? textBox)
    {
        if (textBox is null)
        {
            return;
        }

        textBox.Focus(NavigationMethod.Unspecified);

        // Caret index 2 sits after both digits of the normalized text.
        textBox.CaretIndex = 2;
    }
}

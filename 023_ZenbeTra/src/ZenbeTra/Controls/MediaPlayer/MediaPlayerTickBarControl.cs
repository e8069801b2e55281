/*
 * Draws a horizontal or vertical time ruler for a media player timeline: edge marks at both ends,
 * tick marks whose spacing depends on the clip length and the current zoom, and HH:mm:ss labels
 * counted from StartTime. All drawing happens in Render. It reads the zoom from
 * MediaPlayerTimelineControlService, sizes the drawing run from Placement and ReservedSpace,
 * rebuilds Ticks as whole numbers from 0 up to Maximum, and maps each tick to a pixel through
 * Minimum, Maximum and the available length. Left and Right placements draw plain marks only and
 * return early. Top and Bottom placements add labels and pick tick steps from a table keyed by
 * EndTime minus StartTime and by three zoom tiers. Changes to EndTime and Maximum also run small
 * handlers that set IsVisible.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Utilities;
using System;
using System.Globalization;
using System.Linq;

namespace ZenbeTra.Controls.MediaPlayer;
/// <summary>
/// Derives from Control rather than TickBar, so every mark and label comes from the Render override
/// below; the styled properties only feed that method and the two change handlers.
/// </summary>
public class MediaPlayerTickBarControl : Control
{
    /// <summary>
    /// Zoom level fetched fresh at the start of each Render. It is only compared against 3, 5 and
    /// ZoomMax to choose a tick density, so nothing carries over between renders.
    /// </summary>
    private double _zoom;
    /// <summary>
    /// Shared by every label: 24-hour time of day only. The date part of StartTime and EndTime
    /// never appears, so a range that crosses midnight shows labels starting again from 00.
    /// </summary>
    private const string Format = "HH:mm:ss";
    /// <summary>
    /// Brush for tick lines and label text alike. Render converts it to an immutable brush for the
    /// pen and passes it unchanged to each FormattedText, so a null Fill reaches both as null.
    /// </summary>
    public static readonly StyledProperty<IBrush?> FillProperty =
        AvaloniaProperty.Register<TickBar, IBrush?>(nameof(Fill));

    /// <summary>
    /// Value placed at the start point. Tick positions are (tick − Minimum) × scale from there,
    /// while label times add the raw tick, not tick − Minimum, as seconds to StartTime.
    /// </summary>
    public static readonly StyledProperty<double> MinimumProperty =
        AvaloniaProperty.Register<TickBar, double>(nameof(Minimum), 0.0d);

    /// <summary>
    /// Upper bound of the densest zoom tier. When the service zoom is above it, each time bracket
    /// draws no intermediate ticks or tick labels, leaving only the start and end labels and the
    /// two edge marks.
    /// </summary>
    public static readonly StyledProperty<double> ZoomMaxProperty =
        AvaloniaProperty.Register<MediaPlayerListBoxControl, double>(nameof(ZoomMax), 10d);

    /// <summary>
    /// Sets both the scale and the tick count: Render makes one tick per whole unit from 0 to
    /// (int)Maximum − 1, and each tick is read as seconds after StartTime for its label.
    /// </summary>
    public static readonly StyledProperty<double> MaximumProperty =
        AvaloniaProperty.Register<TickBar, double>(nameof(Maximum), 0.0d);

    /// <summary>
    /// Used for drawing only on the Left/Right path, and only when Ticks comes out empty there.
    /// </summary>
    public static readonly StyledProperty<double> TickFrequencyProperty =
        AvaloniaProperty.Register<TickBar, double>(nameof(TickFrequency), 0.0d);

    /// <summary>
    /// Chooses only whether ReservedSpace.Width or ReservedSpace.Height is subtracted; the
    /// direction of the ruler and which side shrinks come from Placement.
    /// </summary>
    public static readonly StyledProperty<Orientation> OrientationProperty =
        AvaloniaProperty.Register<TickBar, Orientation>(nameof(Orientation), Orientation.Horizontal);

    /// <summary>
    /// Replaced with a fresh list on every Render, so a collection set or bound from outside is
    /// overwritten at the next redraw.
    /// </summary>
    public static readonly StyledProperty<AvaloniaList<double>?> TicksProperty =
        AvaloniaProperty.Register<TickBar, AvaloniaList<double>?>(nameof(Ticks));

    /// <summary>
    /// When true, Render negates scale and swaps the start and end points, so values are laid out
    /// from the far end back.
    /// </summary>
    public static readonly StyledProperty<bool> IsDirectionReversedProperty =
        AvaloniaProperty.Register<TickBar, bool>(nameof(IsDirectionReversed));

    /// <summary>
    /// Defaults to the clock time when the property is registered and binds two-way by default.
    /// Written as the left label, and the origin that every tick label adds its seconds to.
    /// </summary>
    public static readonly StyledProperty<DateTime> StartTimeProperty =
        AvaloniaProperty.Register<MediaPlayerTickBarControl, DateTime>(nameof(StartTime), DateTime.Now, defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// EndTime − StartTime in seconds selects the tick table in Render; it is also drawn as the
    /// right label and triggers OnStartTimeChanged when it changes.
    /// </summary>
    public static readonly StyledProperty<DateTime> EndTimeProperty =
        AvaloniaProperty.Register<MediaPlayerTickBarControl, DateTime>(nameof(EndTime), DateTime.Now, defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// Defaults to Left, so unless Top or Bottom is set the control takes the vertical path and
    /// draws no time labels.
    /// </summary>
    public static readonly StyledProperty<TickBarPlacement> PlacementProperty =
        AvaloniaProperty.Register<TickBar, TickBarPlacement>(nameof(Placement), TickBarPlacement.Left);

    /// <summary>
    /// The chosen dimension is removed from the drawing length, half at each end. If it is at least
    /// the full length, Render returns before drawing anything.
    /// </summary>
    public static readonly StyledProperty<Rect> ReservedSpaceProperty =
        AvaloniaProperty.Register<TickBar, Rect>(nameof(ReservedSpace));
    /// <summary>
    /// Runs once for the class: marks which property changes invalidate rendering and attaches the
    /// EndTime and Maximum change handlers for every instance.
    /// </summary>
    static MediaPlayerTickBarControl()
    {
        // Ticks is left out: Render rebuilds it, and a redraw asked for during Render throws.
        AffectsRender<MediaPlayerTickBarControl>(
            FillProperty,
            IsDirectionReversedProperty,
            ReservedSpaceProperty,
            MaximumProperty,
            MinimumProperty,
            OrientationProperty,
            PlacementProperty,
            TickFrequencyProperty,
            StartTimeProperty,
            EndTimeProperty);

        // An EndTime change, not a StartTime change, runs this handler; a StartTime change only
        // causes a redraw through AffectsRender.
        EndTimeProperty.Changed.AddClassHandler<MediaPlayerTickBarControl>((x, e) => x.OnStartTimeChanged(e));

        // Maximum is also in the AffectsRender list, so a change both redraws and runs
        // OnMaximumChanged.
        MaximumProperty.Changed.AddClassHandler<MediaPlayerTickBarControl>((x, e) => x.OnMaximumChanged(e));

    }
    /// <summary>
    /// Sets IsVisible to false and then to true, so after any Maximum change the control ends up
    /// visible, even if it had been hidden before.
    /// </summary>
    private void OnMaximumChanged(AvaloniaPropertyChangedEventArgs e)
    {
        IsVisible = false;
        IsVisible = true;
    }
    /// <summary>
    /// Shows the control when EndTime is anything other than DateTime.MinValue. It never hides it,
    /// so a control hidden elsewhere stays hidden while EndTime is MinValue.
    /// </summary>
    private void OnStartTimeChanged(AvaloniaPropertyChangedEventArgs e)
    {
        if (EndTime != DateTime.MinValue)
        {
            IsVisible = true;
        }

    }
    public IBrush? Fill
    {
        get => GetValue(FillProperty);
        set => SetValue(FillProperty, value);
    }

    public double ZoomMax
    {
        get => GetValue(ZoomMaxProperty);
        set => SetValue(ZoomMaxProperty, value);
    }

    public double Minimum
    {
        get => GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    /// <summary>
    /// Gets or sets the Maximum.
    /// </summary>
    public double Maximum
    {
        get => GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    /// <summary>
    /// Gets or sets the tick frequency.
    /// </summary>
    public double TickFrequency
    {
        get => GetValue(TickFrequencyProperty);
        set => SetValue(TickFrequencyProperty, value);
    }

    /// <summary>
    /// Gets or sets the orientation.
    /// </summary>
    public Orientation Orientation
    {
        get => GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    /// <summary>
    /// Gets the Ticks collection.
    /// </summary>
    public AvaloniaList<double>? Ticks
    {
        // The setter stays public so Ticks can take a binding, although Render replaces the list
        // each time it runs.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2227:Collection properties should be read only", Justification = "Binding support.")]
        get => GetValue(TicksProperty);
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2227:Collection properties should be read only", Justification = "Binding support.")]
        set => SetValue(TicksProperty, value);
    }

    public bool IsDirectionReversed
    {
        get => GetValue(IsDirectionReversedProperty);
        set => SetValue(IsDirectionReversedProperty, value);
    }
    public TickBarPlacement Placement
    {
        get => GetValue(PlacementProperty);
        set => SetValue(PlacementProperty, value);
    }

    public Rect ReservedSpace
    {
        get => GetValue(ReservedSpaceProperty);
        set => SetValue(ReservedSpaceProperty, value);
    }

    public DateTime StartTime
    {
        get => GetValue(StartTimeProperty);
        set => SetValue(StartTimeProperty, value);
    }

    public DateTime EndTime
    {
        get => GetValue(EndTimeProperty);
        set => SetValue(EndTimeProperty, value);
    }
    /// <summary>
    /// Sealed, so a subclass cannot replace the drawing. Layout math comes first. The method then
    /// takes either the vertical path, which draws marks only, or the horizontal path, with labels
    /// and table-driven ticks. Each call allocates a new Ticks list and a new FormattedText per
    /// label.
    /// </summary>
    public sealed override void Render(DrawingContext dc)
    {
        // Taken from the shared service each time Render runs; nothing in this class invalidates
        // on a zoom change, so a new zoom shows once some other change triggers a redraw.
        _zoom = MediaPlayerTimelineControlService.Instance.GetZoom();
        // Working copy of the size. Each placement case shrinks one side of it by the reserved
        // space before the scale is derived.
        var bounds = new Size(Bounds.Width, Bounds.Height);
        // Value span mapped onto the drawing length. When Maximum equals Minimum, the scale
        // becomes infinite, but no tick can pass the strict Minimum < tick < Maximum filter, so
        // only edge marks and labels are drawn.
        var range = Maximum - Minimum;
        // Signed width of the vertical ruler: negative for Left, so lines run leftwards from the
        // right edge, and positive for Right. Only the Left/Right path reads it.
        var pixels = 0.0;
        var auto = 0.0;
        // Pixels per value unit. The vertical placements make it negative because larger values
        // sit higher, at smaller y.
        var scale = 1.0;
        var start = new Point();
        var end = new Point();
        // Gap kept between a label and the end mark in the overlap checks. It is also added to the
        // start label's left shift.
        int labelMargin = 8;
        // Labels sit above the baseline, 24 pixels up or 22 on macOS, with a 10-point default
        // typeface set by fontSize.
        int labelOffsetY = OperatingSystem.IsMacOS() ? -22 : -24;
        // Moves each tick label 18 px left of its tick, so the text begins before the mark it
        // names.
        int labelOffsetX = -18;
        // All three tick lengths are negative, so every mark grows from the baseline toward
        // smaller y: minor marks are 2 px, major marks 4 px and edge marks 8 px.
        int minorTickLength = -2;
        int majorTickLength = -4;
        int edgeTickLength = -8;
        int fontSize = 10;
        // Orientation picks which ReservedSpace dimension is used. The switch below then subtracts
        // it from the width or the height according to Placement.
        var space = Orientation == Orientation.Horizontal ? ReservedSpace.Width : ReservedSpace.Height;
        // Half of the reserved space pads each end. For example, ReservedSpace.Width 20 on a 300
        // px Top bar gives a 280 px ruler from x = 10 to x = 290.
        var halfSpace = space * 0.5;
        // Each case first returns without drawing if the reserved space uses up the whole length,
        // then sets the baseline end points and the scale for that side.
        switch (Placement)
        {
            case TickBarPlacement.Top:
                // Also returns when space is within floating-point tolerance of the width, which
                // keeps the drawing length from being zero or negative.
                if (MathUtilities.GreaterThanOrClose(space, bounds.Width))
                {
                    return;
                }

                // Top and Bottom shrink only the width; the full height stays available.
                bounds = new(bounds.Width - space, bounds.Height);
                pixels = -bounds.Height;
                // Top: the baseline lies along the bottom edge (y = height) and runs left to
                // right.
                start = new Point(halfSpace, bounds.Height);
                end = new Point(halfSpace + bounds.Width, bounds.Height);
                // For example, a 280 px run over a range of 140 gives 2 px per second.
                scale = bounds.Width / range;
                break;
            case TickBarPlacement.Bottom:
                if (MathUtilities.GreaterThanOrClose(space, bounds.Width))
                {
                    return;
                }

                bounds = new(bounds.Width - space, bounds.Height);
                pixels = bounds.Height;
                // Bottom: the baseline lies along the top edge (y = 0). Marks and labels still use
                // negative offsets, so they are drawn above y = 0.
                start = new Point(halfSpace, 0);
                end = new Point(halfSpace + bounds.Width, 0);
                scale = bounds.Width / range;
                break;
            case TickBarPlacement.Left:
                if (MathUtilities.GreaterThanOrClose(space, bounds.Height))
                {
                    return;
                }

                bounds = new(bounds.Width, bounds.Height - space);
                pixels = -bounds.Width;
                // Left: the baseline runs up the right edge, from the bottom (height + halfSpace)
                // to the top (halfSpace).
                start = new Point(bounds.Width, bounds.Height + halfSpace);
                end = new Point(bounds.Width, halfSpace);
                // Negative so that larger values move up. With a height of 200 and a range of 100,
                // value 25 lands at start.Y − 50.
                scale = (bounds.Height / range) * -1;
                break;
            case TickBarPlacement.Right:
                if (MathUtilities.GreaterThanOrClose(space, bounds.Height))
                {
                    return;
                }

                bounds = new(bounds.Width, bounds.Height - space);
                pixels = bounds.Width;
                // Right: the same bottom-to-top run, placed along the left edge at x = 0.
                start = new Point(0, bounds.Height + halfSpace);
                end = new Point(0, halfSpace);
                scale = (bounds.Height / range) * -1;
                break;
        }

        // The vertical tick length is three quarters of the width, signed like pixels. A 20 px
        // wide Left bar gives marks 15 px long, drawn leftwards from x = 20.
        auto = pixels * 0.75;

        // Reversal negates the scale and swaps the end points, so distances are measured from the
        // old end. For Top with a 280 px run, value 0 then lands at x = 290 and larger values move
        // left.
        if (IsDirectionReversed)
        {
            scale *= -1;
            (start, end) = (end, start);
        }

        // One pen shared by every line in this render, with the default pen thickness; Fill is
        // converted to its immutable form first.
        var tickPen = new ImmutablePen(Fill?.ToImmutable());

        // Rebuilt on each render as 0, 1, …, (int)Maximum − 1. For example, Maximum 90.7 gives the
        // 90 values 0 through 89. Fractions are truncated toward zero, and a Maximum of −1 or
        // lower makes Enumerable.Range throw.
        Ticks = new AvaloniaList<double>();
        foreach (int i in Enumerable.Range(0, (int)Maximum).ToArray<int>())
            Ticks.Add(i);



        // Vertical path: two full-width end lines and plain marks, with no labels; it returns
        // before any of the time-based code.
        if (Placement is TickBarPlacement.Left or TickBarPlacement.Right)
        {
            var frequency = TickFrequency;
            if (frequency > 0.0d)
            {
                // Raises the step to at least one value per pixel. For example, a range of 100
                // over 50 px gives 2, so a TickFrequency of 1 becomes 2.
                var actualFrequency = range / bounds.Height;
                if (frequency < actualFrequency)
                {
                    frequency = actualFrequency;
                }
            }

            // Lines across the full width (pixels) at the start point, and on the next line at the
            // end point, bound the ruler.
            dc.DrawLine(tickPen, start, new Point(start.X + pixels, start.Y));
            dc.DrawLine(tickPen, new Point(start.X, end.Y), new Point(start.X + pixels, end.Y));

            // Ticks was just filled, so this branch runs whenever (int)Maximum is at least 1; the
            // TickFrequency branch below runs only when Ticks came out empty.
            if (Ticks?.Count > 0)
            {
                for (int i = 0; i < Ticks.Count; i++)
                {
                    // The bounds are strict: a tick equal or close to Minimum or Maximum is
                    // skipped. With Minimum 0, tick 0 gets no mark here, and the end lines drawn
                    // above cover both ends.
                    if (!MathUtilities.LessThanOrClose(Ticks[i], Minimum) &&
                        !MathUtilities.GreaterThanOrClose(Ticks[i], Maximum))
                    {
                        // For example, with Minimum 0, scale −2 and start.Y 200, tick 30 is drawn
                        // at y = 140.
                        var value = ((Ticks[i] - Minimum) * scale) + start.Y;
                        dc.DrawLine(tickPen, new Point(start.X, value), new Point(start.X + auto, value));
                    }
                }
            }
            else if (frequency > 0.0d)
            {
                // Starts one step past the start point and stops before range, so neither end is
                // drawn twice; x counts distance from the start point rather than a value offset
                // by Minimum.
                for (var x = frequency; x < range; x += frequency)
                {
                    var value = (x * scale) + start.Y;
                    dc.DrawLine(tickPen, new Point(start.X, value), new Point(start.X + auto, value));
                }
            }
            // Nothing below applies to the Left or Right placements.
            return;
        }
        var autoToPointsFrequency = TickFrequency;
        // One text object is reused for every label. After the end label it holds the end-time
        // text, and the first overlap check below reads that Width before any tick label replaces
        // it.
        FormattedText formattedTextPlay;
        if (autoToPointsFrequency > 0.0d)
        {
            var actualFrequency = range / bounds.Width;
            if (autoToPointsFrequency < actualFrequency)
            {
                autoToPointsFrequency = actualFrequency;
            }
        }

        // The left label shows StartTime itself, with Minimum not added.
        var labelTime = StartTime;
        formattedTextPlay =
                       new FormattedText(labelTime.ToString(Format),
                                        CultureInfo.CurrentCulture,
                                       FlowDirection.LeftToRight,
                            Typeface.Default,
                                   fontSize,
                             Fill);
        // The start label is shifted 10 pixels left (labelOffsetX + labelMargin) so that it starts near the
        // start mark.
        dc.DrawText(formattedTextPlay, new Point(start.X + labelOffsetX + labelMargin, start.Y + labelOffsetY));

        // The right label comes from EndTime, while the end point comes from the layout. Maximum
        // and EndTime are separate inputs, and only EndTime decides the text.
        labelTime = EndTime;

        formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                                       FlowDirection.LeftToRight,
                            Typeface.Default,
                                   fontSize,
                             Fill);
        // The end label is shifted 30 px left of the end mark (32 px on macOS), so the text starts
        // to the left of that mark.
        dc.DrawText(formattedTextPlay, new Point(end.X + labelOffsetX + (OperatingSystem.IsMacOS() ? -14 : -12), end.Y + labelOffsetY));

        // Edge marks 8 px tall at both ends. The second one uses start.Y, which equals end.Y on
        // Top and Bottom.
        dc.DrawLine(tickPen, start, new Point(start.X, start.Y + edgeTickLength));
        dc.DrawLine(tickPen, new Point(end.X, start.Y), new Point(end.X, start.Y + edgeTickLength));
        //Настройки в зависимости от таймлайна
        var seconds = (EndTime - StartTime).TotalSeconds;
        // The span in seconds picks one bracket, and inside it the zoom picks one of three tiers:
        // below 3, below 5, or up to ZoomMax. Above 86400 seconds, or with the zoom above ZoomMax,
        // no intermediate ticks are drawn. A negative span, with EndTime before StartTime, falls
        // into this first bracket.
        if (seconds <= 60) //Если таймкод меньше минуты
        {
            // Every bracket walks all of Ticks, even where most ticks get no mark. The divisor
            // tests rely on ticks being whole numbers, which keeps % on the doubles exact.
            for (int i = 0; i < Ticks.Count; i++)
            {
                // The same strict Minimum < tick < Maximum filter as the vertical path, so tick 0
                // with Minimum 0 is left to the start edge mark.
                if (!MathUtilities.LessThanOrClose(Ticks[i], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[i], Maximum))
                {
                    // For example, with Minimum 0, scale 2 and start.X 10, tick 15 lands at x =
                    // 40.
                    var value = ((Ticks[i] - Minimum) * scale) + start.X;

                    // Tier below 3 in the under-a-minute bracket: a labelled major mark every 5
                    // seconds and a minor mark on every other second.
                    if (_zoom < 3)
                    {
                        if (Ticks[i] % 5 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            // A label is drawn only if the tick position plus the text width plus
                            // 8 px stays at or left of end.X. For example, with end.X 290 and text
                            // 45 px wide, a tick at 230 gives 283 and is labelled, while a tick at
                            // 240 gives 293 and is not. The width is that of the previous label,
                            // which has the same format.
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                // The label time is StartTime plus the raw tick in seconds; unlike
                                // the position, Minimum is not subtracted.
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                // Drawn 18 px left of the tick and 24 px above the baseline (22 px
                                // on macOS).
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom < 5)
                    {
                        // Middle tier: a labelled major mark every 3 seconds and minor marks
                        // elsewhere.
                        if (Ticks[i] % 3 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom <= ZoomMax)
                    {
                        // Densest tier: a labelled major mark every 2 seconds and minor marks on
                        // odd seconds.
                        if (Ticks[i] % 2 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                }
            }
        }
        else if (seconds <= 300) //Если таймлайн меньше 5-ти минут
        {
            // Bracket for spans of up to 5 minutes; labels come every 30, 10 or 5 seconds,
            // depending on the tier.
            for (int i = 0; i < Ticks.Count; i++)
            {
                if (!MathUtilities.LessThanOrClose(Ticks[i], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[i], Maximum))
                {
                    var value = ((Ticks[i] - Minimum) * scale) + start.X;

                    if (_zoom < 3)
                    {
                        // Multiples of 30 get a label, other multiples of 15 get an unlabelled
                        // major mark, and the rest get minor marks; so ticks 15, 30 and 45 give
                        // major, labelled, major.
                        if (Ticks[i] % 30 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 15 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom < 5)
                    {
                        // A label every 10 seconds, unlabelled major marks at the other multiples
                        // of 5, and minor marks on every remaining second.
                        if (Ticks[i] % 10 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 5 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom <= ZoomMax)
                    {
                        // A label every 5 seconds and minor marks in between.
                        if (Ticks[i] % 5 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }

                }
            }
        }
        else if (seconds <= 600) // 600 sec
        {
            // Bracket for spans of up to 10 minutes.
            for (int i = 0; i < Ticks.Count; i++)
            {
                if (!MathUtilities.LessThanOrClose(Ticks[i], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[i], Maximum))
                {
                    var value = ((Ticks[i] - Minimum) * scale) + start.X;

                    if (_zoom < 3)
                    {
                        // A label every minute and minor marks at the other multiples of 10; the
                        // remaining seconds get no mark at all.
                        if (Ticks[i] % 60 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 10 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom < 5)
                    {
                        // A label every 20 seconds, major marks at the other multiples of 10, and
                        // minor marks on every remaining second.
                        if (Ticks[i] % 20 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 10 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom <= ZoomMax)
                    {
                        // A label every 10 seconds, unlabelled major marks at the other multiples
                        // of 5, and minor marks elsewhere.
                        if (Ticks[i] % 10 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 5 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                }
            }
        }
        else if (seconds <= 1800) // 1800 sec
        {
            // Bracket for spans of up to 30 minutes.
            for (int i = 0; i < Ticks.Count; i++)
            {
                if (!MathUtilities.LessThanOrClose(Ticks[i], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[i], Maximum))
                {
                    var value = ((Ticks[i] - Minimum) * scale) + start.X;
                    if (_zoom < 3)
                    {
                        // A label every 5 minutes and a major mark at each other minute; other
                        // seconds get nothing.
                        if (Ticks[i] % 300 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 60 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                    }
                    else if (_zoom < 5)
                    {
                        // A label every minute and major marks at the other multiples of 10
                        // seconds; other seconds get nothing.
                        if (Ticks[i] % 60 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 10 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                    }
                    else if (_zoom <= ZoomMax)
                    {
                        // A label every 30 seconds, major marks at the other multiples of 15, and
                        // minor marks on every remaining second.
                        if (Ticks[i] % 30 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 15 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                }
            }
        }
        else if (seconds <= 3600) // 3600 sec
        {
            // Bracket for spans of up to one hour.
            for (int i = 0; i < Ticks.Count; i++)
            {
                if (!MathUtilities.LessThanOrClose(Ticks[i], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[i], Maximum))
                {
                    var value = ((Ticks[i] - Minimum) * scale) + start.X;
                    if (_zoom < 3)
                    {
                        // A label every 10 minutes, a major mark at the other 5-minute points, and
                        // a minor mark at each remaining minute.
                        if (Ticks[i] % 600 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 300 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else if (Ticks[i] % 60 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom < 5)
                    {
                        // A label every 5 minutes, a major mark at each other minute, and minor
                        // marks every 10 seconds.
                        if (Ticks[i] % 300 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 60 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else if (Ticks[i] % 10 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom <= ZoomMax)
                    {
                        // A label every minute and minor marks every 10 seconds, with no
                        // unlabelled major marks in this tier.
                        if (Ticks[i] % 60 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 10 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                }
            }
        }
        else if (seconds <= 7200) // 7200 sec
        {
            // Bracket for spans of up to two hours; its first two tiers use the same steps as the
            // one-hour bracket.
            for (int i = 0; i < Ticks.Count; i++)
            {
                if (!MathUtilities.LessThanOrClose(Ticks[i], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[i], Maximum))
                {
                    var value = ((Ticks[i] - Minimum) * scale) + start.X;
                    if (_zoom < 3)
                    {
                        // A label every 10 minutes, a major mark at the other 5-minute points, and
                        // a minor mark at each remaining minute.
                        if (Ticks[i] % 600 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 300 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else if (Ticks[i] % 60 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom < 5)
                    {
                        // A label every 5 minutes, a major mark at each other minute, and minor
                        // marks every 10 seconds.
                        if (Ticks[i] % 300 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 60 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else if (Ticks[i] % 10 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom <= ZoomMax)
                    {
                        // A label every 150 seconds (2.5 minutes) and minor marks at the other
                        // multiples of 30 seconds.
                        if (Ticks[i] % 150 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 30 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                }
            }
        }
        else if (seconds <= 21600) // 21600 sec
        {
            // Bracket for spans of up to six hours.
            for (int i = 0; i < Ticks.Count; i++)
            {
                if (!MathUtilities.LessThanOrClose(Ticks[i], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[i], Maximum))
                {
                    var value = ((Ticks[i] - Minimum) * scale) + start.X;
                    if (_zoom < 3)
                    {
                        // A label every 30 minutes, a major mark at the other 15-minute points,
                        // and a minor mark at each remaining minute.
                        if (Ticks[i] % 1800 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 900 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else if (Ticks[i] % 60 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom < 5)
                    {
                        // A label every 10 minutes, a major mark at the other 5-minute points, and
                        // a minor mark at each remaining minute.
                        if (Ticks[i] % 600 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 300 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else if (Ticks[i] % 60 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom <= ZoomMax)
                    {
                        // A label every 5 minutes and a minor mark at each other minute.
                        if (Ticks[i] % 300 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 60 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                }
            }
        }
        else if (seconds <= 43200) // 43200 sec
        {
            // Bracket for spans of up to twelve hours.
            for (int i = 0; i < Ticks.Count; i++)
            {
                if (!MathUtilities.LessThanOrClose(Ticks[i], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[i], Maximum))
                {
                    var value = ((Ticks[i] - Minimum) * scale) + start.X;
                    if (_zoom < 3)
                    {
                        // A label every 2 hours, a major mark at the other whole hours, and a
                        // minor mark every 10 minutes.
                        if (Ticks[i] % 7200 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 3600 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else if (Ticks[i] % 600 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom < 5)
                    {
                        // A label every hour, a major mark every 10 minutes, and a minor mark at
                        // each remaining minute.
                        if (Ticks[i] % 3600 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 600 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else if (Ticks[i] % 60 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom <= ZoomMax)
                    {
                        // A label every 10 minutes, a major mark at the other 5-minute points, and
                        // a minor mark at each remaining minute.
                        if (Ticks[i] % 600 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 300 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else if (Ticks[i] % 60 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                }
            }
        }
        else if (seconds <= 86400)
        {
            // Bracket for spans of up to one day, the last one; longer spans draw no intermediate
            // ticks. Its first two tiers match the twelve-hour bracket.
            for (int i = 0; i < Ticks.Count; i++)
            {
                if (!MathUtilities.LessThanOrClose(Ticks[i], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[i], Maximum))
                {
                    var value = ((Ticks[i] - Minimum) * scale) + start.X;
                    if (_zoom < 3)
                    {
                        // A label every 2 hours, a major mark at the other whole hours, and a
                        // minor mark every 10 minutes.
                        if (Ticks[i] % 7200 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 3600 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else if (Ticks[i] % 600 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom < 5)
                    {
                        // A label every hour, a major mark every 10 minutes, and a minor mark at
                        // each remaining minute.
                        if (Ticks[i] % 3600 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 600 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else if (Ticks[i] % 60 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                    else if (_zoom <= ZoomMax)
                    {
                        // A label every 20 minutes, a major mark at the other 5-minute points, and
                        // a minor mark at each remaining minute.
                        if (Ticks[i] % 1200 == 0)
                        {
                            dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                            if (!(value + formattedTextPlay.Width + labelMargin > end.X))
                            {
                                labelTime = StartTime;
                                labelTime = labelTime.AddSeconds(Ticks[i]);
                                formattedTextPlay = new(labelTime.ToString(Format), CultureInfo.CurrentCulture,
                       FlowDirection.LeftToRight,
            Typeface.Default,
                   fontSize,
             Fill);
                                dc.DrawText(formattedTextPlay, new Point(value + labelOffsetX, start.Y + labelOffsetY));
                            }
                        }
                        else if (Ticks[i] % 300 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + majorTickLength));
                        else if (Ticks[i] % 60 == 0) dc.DrawLine(tickPen, new Point(value, start.Y), new Point(value, start.Y + minorTickLength));
                    }
                }
            }
        }
    }
}

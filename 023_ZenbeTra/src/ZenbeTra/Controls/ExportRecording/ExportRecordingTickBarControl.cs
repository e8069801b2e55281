/*
 * Draws a time ruler as an Avalonia control. Each Render reads a zoom value from
 * ExportRecordingControlService, maps the logical range Minimum..Maximum onto the control's length
 * minus ReservedSpace, rebuilds Ticks as the whole numbers from zero up to Maximum, and then draws
 * lines and text. Left and Right placements get plain tick lines only. Top and Bottom placements
 * write StartTime and EndTime at the two ends, then choose tick and label spacing from the span
 * EndTime − StartTime and a zoom tier, reading each tick value as a seconds offset from StartTime.
 * Label rectangles are kept for one pass so that a label overlapping an earlier one is skipped,
 * and setting EndTime to anything but DateTime.MinValue makes the control visible.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Utilities;

using ZenbeTra.Services;

namespace ZenbeTra.Controls.ExportRecording
{
	/// <summary> EnregistrementDeLExportationDuBarreDeGraduationControl </summary>
	public class ExportRecordingTickBarControl : Control
	{
		/// <summary>
		/// Holds the rectangles of the text drawn in the current Render pass. Render clears it
		/// first, then adds the start label, the end label and each tick label in drawing order.
		/// IsCollidingWithDrawnText checks new labels against it, so whichever label is drawn first
		/// wins any overlap.
		/// </summary>
		private readonly List<Rect> _drawTextRects = new();

		/// <summary>
		/// Render refreshes this on each pass from the service, and the horizontal branches compare
		/// it with 3, 5 and ZoomMax to pick a spacing tier. When it is null, every one of those
		/// comparisons is false, so no per-tick marks or labels are drawn and only the two end
		/// labels and edge ticks appear.
		/// </summary>
		public double? _zoom;
		/// <summary>
		/// Custom 24-hour hours:minutes:seconds pattern used for every label, with no date part.
		/// For example, 14:05:09 prints as "14:05:09", so times on different days can print the
		/// same text.
		/// </summary>
		private const string Format = "HH:mm:ss";

		/// <summary> Remplir la propriété </summary>
		public static readonly StyledProperty<IBrush?> FillProperty = AvaloniaProperty.Register<TickBar, IBrush?>(nameof(Fill));
		/// <summary> Propriété du minimum </summary>
		public static readonly StyledProperty<double> MinimumProperty = AvaloniaProperty.Register<TickBar, double>(nameof(Minimum));
		/// <summary> Propriété du maximum </summary>
		public static readonly StyledProperty<double> MaximumProperty = AvaloniaProperty.Register<TickBar, double>(nameof(Maximum));
		/// <summary> Propriété de la fréquence des ticks </summary>
		public static readonly StyledProperty<double> TickFrequencyProperty = AvaloniaProperty.Register<TickBar, double>(nameof(TickFrequency));
		/// <summary> Propriété de l'orientation </summary>
		public static readonly StyledProperty<Orientation> OrientationProperty = AvaloniaProperty.Register<TickBar, Orientation>(nameof(Orientation));
		/// <summary> Propriété des ticks </summary>
		public static readonly StyledProperty<AvaloniaList<double>?> TicksProperty = AvaloniaProperty.Register<TickBar, AvaloniaList<double>?>(nameof(Ticks));
		/// <summary> Propriété de la direction de lecture </summary>
		public static readonly StyledProperty<bool> IsDirectionReversedProperty = AvaloniaProperty.Register<TickBar, bool>(nameof(IsDirectionReversed));
		/// <summary> Propriété du placement </summary>
		public static readonly StyledProperty<TickBarPlacement> PlacementProperty = AvaloniaProperty.Register<TickBar, TickBarPlacement>(nameof(Placement));
		/// <summary> Propriété de l'espace réservé </summary>
		public static readonly StyledProperty<Rect> ReservedSpaceProperty = AvaloniaProperty.Register<TickBar, Rect>(nameof(ReservedSpace));

		#region Ajoutées

		/// <summary> Propriété de zoom max </summary>
		public static readonly StyledProperty<double> ZoomMaxProperty = AvaloniaProperty.Register<ExportRecordingTickBarControl, double>(nameof(ZoomMax));
		/// <summary> Propriété de l'heure de début </summary>
		public static readonly StyledProperty<DateTime> StartTimeProperty = AvaloniaProperty.Register<ExportRecordingControl, DateTime>(nameof(StartTime), DateTime.Now, defaultBindingMode: BindingMode.TwoWay);
		/// <summary> Propriété de l'heure de fin </summary>
		public static readonly StyledProperty<DateTime> EndTimeProperty = AvaloniaProperty.Register<ExportRecordingControl, DateTime>(nameof(EndTime), DateTime.Now, defaultBindingMode: BindingMode.TwoWay);

		#endregion

		/// <summary>
		/// Runs once for the type. It marks the listed properties as render-affecting, so changing
		/// any of them asks for a redraw, and it hooks one class-level change handler.
		/// </summary>
		static ExportRecordingTickBarControl()
		{
			// Ticks is left out: Render rebuilds it, and a redraw asked for during Render throws.
			Visual.AffectsRender<ExportRecordingTickBarControl>(FillProperty, IsDirectionReversedProperty, ReservedSpaceProperty, MaximumProperty, MinimumProperty, OrientationProperty, PlacementProperty, TickFrequencyProperty, StartTimeProperty, EndTimeProperty);
			// Every EndTime change on any instance is routed to that instance's
			// OnStartTimeChanged. StartTime changes have no handler and only trigger a redraw
			// through the AffectsRender call above.
			EndTimeProperty.Changed.AddClassHandler<ExportRecordingTickBarControl>((x, e) => x.OnStartTimeChanged(e));
		}

		/// <summary>
		/// Sets IsVisible to true once EndTime holds a real value, meaning anything other than
		/// DateTime.MinValue. Nothing here sets it back to false, and the event arguments are not
		/// read.
		/// </summary>
		private void OnStartTimeChanged(AvaloniaPropertyChangedEventArgs e)
		{
			if (EndTime != DateTime.MinValue)
			{
				IsVisible = true;
			}
		}

		/// <summary>
		/// Strict overlap test on both axes, so rectangles that only touch do not count. For
		/// example, a at X=0 with Width=40 and b at X=40: 0 &lt; 40+w holds but 0+40 &gt; 40 fails,
		/// so the result is false and two labels may sit edge to edge.
		/// </summary>
		private bool RectanglesIntersect(Rect a, Rect b) =>
			a.X < b.X + b.Width &&
				a.X + a.Width > b.X &&
				a.Y < b.Y + b.Height &&
				a.Y + a.Height > b.Y;

		/// <summary>
		/// Linear scan over every label rectangle already drawn in this pass. It returns true as
		/// soon as one overlaps, so the cost per check grows with the number of labels drawn.
		/// </summary>
		private bool IsCollidingWithDrawnText(Rect rect) => _drawTextRects.Any(existingRect => RectanglesIntersect(existingRect, rect));
		/// <summary>
		/// Returns true when text of formattedText's width, plus tolerance, placed at x would run
		/// past endPoint.X, or when startPoint.X plus that width and tolerance reaches beyond x.
		/// For example, with startPoint.X=10, width 40, tolerance 5 and x=50, 55 &gt; 50 gives
		/// true.
		/// </summary>
		private static bool CollisionValidator(Point startPoint, Point endPoint, int tolerance, FormattedText formattedText, double x) =>
			x + formattedText.Width + tolerance > endPoint.X || startPoint.X + formattedText.Width + tolerance > x;

		/// <summary> Remplir </summary>
		public IBrush? Fill
		{
			get => GetValue(FillProperty);
			set => SetValue(FillProperty, value);
		}

		/// <summary> Minimum </summary>
		public double Minimum
		{
			get => GetValue(MinimumProperty);
			set => SetValue(MinimumProperty, value);
		}

		/// <summary> Maximum </summary>
		public double Maximum
		{
			get => GetValue(MaximumProperty);
			set => SetValue(MaximumProperty, value);
		}

		/// <summary> Fréquence des ticks </summary>
		public double TickFrequency
		{
			get => GetValue(TickFrequencyProperty);
			set => SetValue(TickFrequencyProperty, value);
		}

		/// <summary> Orientation </summary>
		public Orientation Orientation
		{
			get => GetValue(OrientationProperty);
			set => SetValue(OrientationProperty, value);
		}

		/// <summary> Ticks </summary>
		[AllowNull] public AvaloniaList<double> Ticks
		{
			// Render replaces this list with a fresh one on every pass, so any list assigned from
			// outside is overwritten before anything is drawn.
			get => GetValue(TicksProperty);
			set => SetValue(TicksProperty, value);
		}

		/// <summary> Est la direction inversée </summary>
		public bool IsDirectionReversed
		{
			get => GetValue(IsDirectionReversedProperty);
			set => SetValue(IsDirectionReversedProperty, value);
		}

		/// <summary> Placement </summary>
		public TickBarPlacement Placement
		{
			get => GetValue(PlacementProperty);
			set => SetValue(PlacementProperty, value);
		}

		/// <summary> Espace réservé </summary>
		public Rect ReservedSpace
		{
			get => GetValue(ReservedSpaceProperty);
			set => SetValue(ReservedSpaceProperty, value);
		}

		#region Ajoutées

		/// <summary> Zoom maximum </summary>
		public double ZoomMax
		{
			// Upper bound of the last zoom tier. A zoom above it falls through all three tiers and
			// gets no per-tick marks. While this keeps its default of 0, any zoom of 5 or more
			// draws none.
			get => GetValue(ZoomMaxProperty);
			set => SetValue(ZoomMaxProperty, value);
		}

		/// <summary> Heure de début </summary>
		public DateTime StartTime
		{
			// Defaults to the clock time read when the property is registered and binds two-way by
			// default. Each tick label shows this value plus the tick value in seconds.
			get => GetValue(StartTimeProperty);
			set => SetValue(StartTimeProperty, value);
		}

		/// <summary> Heure de fin </summary>
		public DateTime EndTime
		{
			// Its distance from StartTime in seconds picks the spacing bucket in Render. A change
			// also fires the visibility handler hooked in the static constructor.
			get => GetValue(EndTimeProperty);
			set => SetValue(EndTimeProperty, value);
		}

		#endregion

		/// <summary> Rendu </summary>
		public sealed override void Render(DrawingContext dc)
		{
			// Clearing first makes collision checks see only labels from this pass. Without it,
			// rectangles from earlier frames would keep suppressing labels.
			_drawTextRects.Clear();
			// Read once per pass, so a zoom change shows up only on the next redraw.
			_zoom = ExportRecordingControlService.Instance.GetZoom();
			// Works on a local copy of the laid-out size. The placement cases below shrink it
			// along the axis without touching Bounds.
			var size = new Size(Bounds.Width, Bounds.Height);
			// Logical span that is spread over the drawable length. For example, Minimum=0 and
			// Maximum=60 give 60 units.
			var range = Maximum - Minimum;
			double tickLength = 0.0;
			double shortTickLength = 0.0;
			double logicalToPhysical = 1.0;
			Point startPoint = new Point();
			Point endPoint = new Point();
			// Labels sit above the tick baseline, so the Y offset is negative. On macOS they are
			// placed 2 units lower than elsewhere.
			int labelOffsetY = RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? -22 : -24;
			// Shifts each tick label left of its tick position so the text lands roughly around
			// the tick rather than starting at it.
			int labelOffsetX = -18;
			// Tick lengths are negative because the horizontal branches add them to startPoint.Y,
			// so the lines run toward smaller Y. Minor ticks are 4 units, major ticks 6 and the
			// two edge ticks 10.
			int minorTickLength = -4;
			int majorTickLength = -6;
			int edgeTickLength = -10;
			int fontSize = 10;
			// ReservedSpace is measured along the tick axis, and half of it is kept free at each
			// end. For example, a reserved width of 20 leaves 10 units before the first position
			// and 10 after the last.
			var reservedLength = Orientation == Orientation.Horizontal ? ReservedSpace.Width : ReservedSpace.Height;
			var halfReserved = reservedLength * 0.5;

			// Each case shrinks the axis by the reserved length and sets the two end points and
			// the scale from logical units to pixels. A placement that matches no case keeps the
			// defaults: scale 1 and both points at the origin.
			switch (Placement)
			{
				case TickBarPlacement.Top:
					// When the reserved space fills the whole width, or is within rounding of it,
					// Render returns at once. Nothing is drawn and base.Render is skipped.
					if (MathUtilities.GreaterThanOrClose(reservedLength, size.Width))
					{
						return;
					}

					size = new Size(size.Width - reservedLength, size.Height);
					tickLength = -size.Height;
					// Top placement runs along the bottom edge (Y = height), and the negative
					// tickLength points back up into the control.
					startPoint = new Point(halfReserved, size.Height);
					endPoint = new Point(halfReserved + size.Width, size.Height);
					// Pixels per logical unit. For example, Bounds width 400 with reserved 20
					// gives size width 380; with range 60 the scale is about 6.33, so tick 30
					// lands at 30 × 6.33 + 10 ≈ 200.
					logicalToPhysical = size.Width / range;
					break;
				case TickBarPlacement.Bottom:
					if (MathUtilities.GreaterThanOrClose(reservedLength, size.Width))
					{
						return;
					}

					size = new Size(size.Width - reservedLength, size.Height);
					tickLength = size.Height;
					// Bottom placement runs along the top edge (Y = 0), and the positive
					// tickLength is used only by the vertical branch.
					startPoint = new Point(halfReserved, 0.0);
					endPoint = new Point(halfReserved + size.Width, 0.0);
					logicalToPhysical = size.Width / range;
					break;
				case TickBarPlacement.Left:
					if (MathUtilities.GreaterThanOrClose(reservedLength, size.Height))
					{
						return;
					}

					size = new Size(size.Width, size.Height - reservedLength);
					tickLength = -size.Width;
					// Left placement starts at the bottom, so Minimum is drawn lowest and values
					// rise upward.
					startPoint = new Point(size.Width, size.Height + halfReserved);
					endPoint = new Point(size.Width, halfReserved);
					// Negative because Y grows downward. For example, height 200, reserved 0 and
					// range 100 give -2, so value 25 maps to 200 − 50 = 150.
					logicalToPhysical = size.Height / range * -1.0;
					break;
				case TickBarPlacement.Right:
					if (MathUtilities.GreaterThanOrClose(reservedLength, size.Height))
					{
						return;
					}

					size = new Size(size.Width, size.Height - reservedLength);
					tickLength = size.Width;
					// Right placement puts the vertical axis on the left edge (X = 0), mirroring
					// Left.
					startPoint = new Point(0.0, size.Height + halfReserved);
					endPoint = new Point(0.0, halfReserved);
					logicalToPhysical = size.Height / range * -1.0;
					break;
			}
			// Three quarters of the full length. Only the vertical branch uses it, for the ticks
			// between the two edges.
			shortTickLength = tickLength * 0.75;
			// Reversing negates the scale and swaps the ends, so Minimum maps to the opposite end.
			// Both must change together, or positions would run off the axis.
			if (IsDirectionReversed)
			{
				logicalToPhysical *= -1.0;
				(startPoint, endPoint) = (endPoint, startPoint);
			}
			// Fill is converted to immutable form once here and the same pen draws every line in
			// this pass.
			var pen = new ImmutablePen(Fill?.ToImmutable());
			// Rebuilt each pass as whole numbers 0 up to (int)Maximum − 1. For example, Maximum
			// 60.9 gives 0..59. A negative (int)Maximum makes Enumerable.Range throw
			// ArgumentOutOfRangeException, and the number of ticks walked below grows with
			// Maximum.
			Ticks = new();
			foreach (var item in Enumerable.Range(0, (int)Maximum))
			{
				Ticks.Add(item);
			}
			// Vertical placements draw only lines: two full-length edge lines and a shorter line
			// for each inner tick.
			if (Placement == TickBarPlacement.Left || Placement == TickBarPlacement.Right)
			{
				// Keeps the step at no less than one pixel's worth of logical units. For example,
				// range 100 over height 200 gives a minimum of 0.5, so a TickFrequency of 0.2
				// becomes 0.5.
				var interval = TickFrequency;
				if (interval > 0.0)
				{
					var minInterval = (Maximum - Minimum) / size.Height;
					if (interval < minInterval)
					{
						interval = minInterval;
					}
				}
				// Full-length lines at both ends of the axis, drawn regardless of Ticks.
				dc.DrawLine(pen, startPoint, new Point(startPoint.X + tickLength, startPoint.Y));
				dc.DrawLine(pen, new Point(startPoint.X, endPoint.Y), new Point(startPoint.X + tickLength, endPoint.Y));
				var ticks = Ticks;
				if (ticks != null && ticks.Count > 0)
				{
					for (int index = 0; index < ticks.Count; ++index)
					{
						// Only values strictly inside Minimum..Maximum are drawn, with near-equal
						// values treated as equal. The two ends are already covered by the edge
						// lines.
						if (!MathUtilities.LessThanOrClose(ticks[index], Minimum) && !MathUtilities.GreaterThanOrClose(ticks[index], Maximum))
						{
							// Maps the value onto the axis: the offset from Minimum times the
							// scale, added to the starting Y.
							var position = (ticks[index] - Minimum) * logicalToPhysical + startPoint.Y;
							dc.DrawLine(pen, new Point(startPoint.X, position), new Point(startPoint.X + shortTickLength, position));
						}
					}
				}
				else if (interval > 0.0)
				{
					// Given the rebuild above, this path runs only when Ticks is empty, that is
					// when (int)Maximum is 0. It steps from one interval up to, but not including,
					// range, positioning each step from zero rather than from Minimum.
					var tickValue = interval;
					while (tickValue < range)
					{
						var position = tickValue * logicalToPhysical + startPoint.Y;
						dc.DrawLine(pen, new Point(startPoint.X, position), new Point(startPoint.X + shortTickLength, position));
						tickValue += interval;
					}
				}
			}
			else
			{
				var interval = TickFrequency;
				if (interval > 0.0)
				{
					var minInterval = (Maximum - Minimum) / size.Width;
					if (interval < minInterval)
					{
						interval = minInterval;
					}
				}

				// The start label is always drawn and recorded first, so every later label that
				// overlaps it is dropped. Its X is startPoint.X − 10; with startPoint.X = 10 the
				// text starts at 0.
				var startText = new FormattedText(StartTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
				Point startTextPoint = new Point(startPoint.X + labelOffsetX + 8, startPoint.Y + labelOffsetY);
				var startTextRect = new Rect(startTextPoint, new Size(startText.Width, startText.Height));
				dc.DrawText(startText, startTextPoint);
				_drawTextRects.Add(startTextRect);

				var endText = new FormattedText(EndTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
				// The end label is shifted 30 units left of endPoint.X so it stays inside the bar.
				// For example, endPoint.X = 390 puts it at 360. It is recorded before any tick
				// label, so it also wins overlaps.
				Point endTextPoint = new Point(endPoint.X + labelOffsetX - 12, endPoint.Y + labelOffsetY);
				var endTextRect = new Rect(endTextPoint, new Size(endText.Width, endText.Height));
				dc.DrawText(endText, endTextPoint);
				_drawTextRects.Add(endTextRect);

				// 10-unit edge ticks at both ends. The second one takes its Y from startPoint,
				// which matches endPoint.Y for horizontal placements.
				dc.DrawLine(pen, startPoint, new Point(startPoint.X, startPoint.Y + edgeTickLength));
				dc.DrawLine(pen, new Point(endPoint.X, startPoint.Y), new Point(endPoint.X, startPoint.Y + edgeTickLength));

				// The span chooses one of nine buckets, up to one day. A negative span falls into
				// the first bucket, and a span over 86400 seconds matches none, so only the end
				// labels and edge ticks are drawn.
				double totalSeconds = (EndTime - StartTime).TotalSeconds;

				if (totalSeconds <= 60)
				{
					// Up to one minute. Every tick inside the range gets a line. Zoom below 3
					// labels every 5 s, 3 up to 5 labels every 3 s, and 5 up to ZoomMax labels
					// every 2 s; every other tick gets a minor line.
					for (int index = 0; index < Ticks?.Count; index++)
					{
						if (!MathUtilities.LessThanOrClose(Ticks[index], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[index], Maximum))
						{
							// Same mapping as the vertical branch but along X. Ticks at or near
							// Minimum and Maximum were filtered out above.
							var position = (Ticks[index] - Minimum) * logicalToPhysical + startPoint.X;

							// Within a bucket the zoom tiers are checked in order: below 3, then
							// below 5, then at most ZoomMax.
							if (_zoom < 3)
							{
								// Labeled ticks get a major line. For example, at zoom 2 tick 10
								// is labeled, and tick 7 gets only a minor line.
								if (Ticks[index] % 5 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									// Each label shows StartTime shifted by the tick value in
									// seconds. For example, StartTime 10:00:00 and tick 15 print
									// "10:00:15".
									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									// The rectangle uses the measured text size at the drawn
									// point, so the collision test matches what would be painted.
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									// An overlapping label is skipped while its major line stays
									// drawn, so dense zoom levels keep every tick line but thin
									// out the text.
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom < 5)
							{
								// Every third second is labeled. For example, tick 9 gets text and
								// tick 10 a minor line.
								if (Ticks[index] % 3 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom <= ZoomMax)
							{
								// Every second second is labeled, the densest labeling in this
								// bucket.
								if (Ticks[index] % 2 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
						}
					}
				}
				else if (totalSeconds <= 300)
				{
					// Up to five minutes. Zoom below 3 labels every 30 s, gives a major line every
					// 15 s and minor lines elsewhere. Below 5 it labels every 15 s with major
					// lines every 5 s. Up to ZoomMax it labels every 30 s and draws minor lines
					// for the rest.
					for (int index = 0; index < Ticks?.Count; index++)
					{
						if (!MathUtilities.LessThanOrClose(Ticks[index], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[index], Maximum))
						{
							var position = (Ticks[index] - Minimum) * logicalToPhysical + startPoint.X;

							if (_zoom < 3)
							{
								// The first matching test wins. For example, at zoom 2 tick 60
								// passes the 30-second test and is labeled, so it never reaches
								// the 15-second check.
								if (Ticks[index] % 30 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 15 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom < 5)
							{
								if (Ticks[index] % 15 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 5 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom <= ZoomMax)
							{
								if (Ticks[index] % 30 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
						}
					}
				}
				else if (totalSeconds <= 600)
				{
					// Up to ten minutes. Zoom below 3 labels each minute and draws minor lines
					// every 10 s only. Below 5 it labels every 20 s with major lines every 10 s.
					// Up to ZoomMax it labels every 10 s with major lines every 5 s. The remaining
					// ticks at the two higher tiers get minor lines.
					for (int index = 0; index < Ticks?.Count; index++)
					{
						if (!MathUtilities.LessThanOrClose(Ticks[index], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[index], Maximum))
						{
							var position = (Ticks[index] - Minimum) * logicalToPhysical + startPoint.X;

							if (_zoom < 3)
							{
								// At this tier a tick divisible by neither 60 nor 10 gets no line
								// at all. For example, tick 25 is skipped while tick 30 gets a
								// minor line.
								if (Ticks[index] % 60 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 10 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom < 5)
							{
								// Every 20 seconds is labeled. For example, tick 40 gets text,
								// tick 30 a major line and tick 31 a minor line.
								if (Ticks[index] % 20 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 10 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom <= ZoomMax)
							{
								// The densest tier for this bucket: a label every 10 seconds and a
								// major line every 5.
								if (Ticks[index] % 10 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 5 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
						}
					}
				}
				else if (totalSeconds <= 1800)
				{
					// Up to thirty minutes. Zoom below 3 labels every 5 min with major lines each
					// minute. Below 5 it labels every 2 min with major lines every 10 s. Up to
					// ZoomMax it labels every 2 min, draws major lines every 15 s and minor lines
					// every 5 s. No other tick gets a line.
					for (int index = 0; index < Ticks?.Count; index++)
					{
						if (!MathUtilities.LessThanOrClose(Ticks[index], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[index], Maximum))
						{
							var position = (Ticks[index] - Minimum) * logicalToPhysical + startPoint.X;

							if (_zoom < 3)
							{
								// For example, StartTime 09:00:00 and tick 600 print "09:10:00",
								// while tick 660 gets only a major line.
								if (Ticks[index] % 300 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 60 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
							}
							else if (_zoom < 5)
							{
								if (Ticks[index] % 120 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 10 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
							}
							else if (_zoom <= ZoomMax)
							{
								if (Ticks[index] % 120 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 15 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else if (Ticks[index] % 5 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
						}
					}
				}
				else if (totalSeconds <= 3600)
				{
					// Up to one hour. Zoom below 3 labels every 10 min, with major lines every 5
					// min and minor lines each minute. Below 5 it labels every 5 min, with major
					// lines each minute and minor lines every 10 s. Up to ZoomMax it labels every
					// 3 min with minor lines every 30 s.
					for (int index = 0; index < Ticks?.Count; index++)
					{
						if (!MathUtilities.LessThanOrClose(Ticks[index], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[index], Maximum))
						{
							var position = (Ticks[index] - Minimum) * logicalToPhysical + startPoint.X;

							if (_zoom < 3)
							{
								if (Ticks[index] % 600 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 300 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else if (Ticks[index] % 60 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom < 5)
							{
								if (Ticks[index] % 300 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 60 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else if (Ticks[index] % 10 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom <= ZoomMax)
							{
								// For example, tick 540 is labeled, while tick 570 gets only a
								// minor line because it is not a multiple of 180.
								if (Ticks[index] % 180 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 30 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
						}
					}
				}
				else if (totalSeconds <= 7200)
				{
					// Up to two hours. Zoom below 5 labels every 10 min, with major lines every 5
					// min and minor lines each minute. Up to ZoomMax it labels every 5 min with
					// minor lines every 30 s.
					for (int index = 0; index < Ticks?.Count; index++)
					{
						if (!MathUtilities.LessThanOrClose(Ticks[index], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[index], Maximum))
						{
							var position = (Ticks[index] - Minimum) * logicalToPhysical + startPoint.X;

							if (_zoom < 3)
							{
								if (Ticks[index] % 600 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 300 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else if (Ticks[index] % 60 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom < 5)
							{
								if (Ticks[index] % 600 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 300 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else if (Ticks[index] % 60 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom <= ZoomMax)
							{
								// For example, with StartTime 08:00:00, tick 900 prints "08:15:00"
								// and tick 930 gets a minor line.
								if (Ticks[index] % 300 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 30 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
						}
					}
				}
				else if (totalSeconds <= 21600)
				{
					// Up to six hours. Zoom below 3 labels every 30 min, with major lines every 15
					// min and minor lines each minute. Below 5 it labels every 20 min, with major
					// lines every 10 min and minor lines each minute. Up to ZoomMax it labels
					// every 15 min, with major lines every 5 min and minor lines each minute.
					for (int index = 0; index < Ticks?.Count; index++)
					{
						if (!MathUtilities.LessThanOrClose(Ticks[index], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[index], Maximum))
						{
							var position = (Ticks[index] - Minimum) * logicalToPhysical + startPoint.X;

							if (_zoom < 3)
							{
								if (Ticks[index] % 1800 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 900 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else if (Ticks[index] % 60 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom < 5)
							{
								// For example, tick 2400 is labeled, tick 3000 gets a major line
								// as a multiple of 600, and tick 3060 gets a minor line.
								if (Ticks[index] % 1200 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 600 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else if (Ticks[index] % 60 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom <= ZoomMax)
							{
								if (Ticks[index] % 900 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 300 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else if (Ticks[index] % 60 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
						}
					}
				}
				else if (totalSeconds <= 43200)
				{
					// Up to twelve hours. Zoom below 3 labels every 2 h, with major lines each
					// hour and minor lines every 10 min. Below 5 it labels each hour, with major
					// lines every 10 min and minor lines each minute. Up to ZoomMax it labels
					// every 30 min with minor lines each minute.
					for (int index = 0; index < Ticks?.Count; index++)
					{
						if (!MathUtilities.LessThanOrClose(Ticks[index], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[index], Maximum))
						{
							var position = (Ticks[index] - Minimum) * logicalToPhysical + startPoint.X;

							if (_zoom < 3)
							{
								// For example, StartTime 00:00:00 and tick 14400 print "04:00:00",
								// and tick 3600 gets only a major line.
								if (Ticks[index] % 7200 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 3600 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else if (Ticks[index] % 600 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom < 5)
							{
								if (Ticks[index] % 3600 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 600 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else if (Ticks[index] % 60 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom <= ZoomMax)
							{
								if (Ticks[index] % 1800 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 60 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
						}
					}
				}
				else if (totalSeconds <= 86400)
				{
					// Up to one day. Zoom below 3 labels every 2 h, with major lines each hour and
					// minor lines every 10 min. Below 5 it labels every 90 min with major lines
					// every 10 min. Up to ZoomMax it labels each hour, with major lines every 30
					// min and minor lines every 5 min.
					for (int index = 0; index < Ticks?.Count; index++)
					{
						if (!MathUtilities.LessThanOrClose(Ticks[index], Minimum) && !MathUtilities.GreaterThanOrClose(Ticks[index], Maximum))
						{
							var position = (Ticks[index] - Minimum) * logicalToPhysical + startPoint.X;

							if (_zoom < 3)
							{
								if (Ticks[index] % 7200 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 3600 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else if (Ticks[index] % 600 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
							else if (_zoom < 5)
							{
								// For example, tick 10800 is labeled as a multiple of 5400, tick
								// 11400 gets a major line and tick 11460 gets nothing.
								if (Ticks[index] % 5400 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 600 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
							}
							else if (_zoom <= ZoomMax)
							{
								if (Ticks[index] % 3600 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));

									var labelTime = StartTime;
									labelTime = labelTime.AddSeconds(Ticks[index]);
									var formattedText = new FormattedText(labelTime.ToString(Format), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, fontSize, Fill);
									Point point = new(position + labelOffsetX, startPoint.Y + labelOffsetY);
									var rect = new Rect(point, new Size(formattedText.Width, formattedText.Height));
									if (!IsCollidingWithDrawnText(rect))
									{
										dc.DrawText(formattedText, point);
										_drawTextRects.Add(rect);
									}
								}
								else if (Ticks[index] % 1800 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + majorTickLength));
								}
								else if (Ticks[index] % 300 == 0)
								{
									dc.DrawLine(pen, new Point(position, startPoint.Y), new Point(position, startPoint.Y + minorTickLength));
								}
							}
						}
					}
				}
			}
			// Called only after drawing. The early returns in the placement switch skip it.
			base.Render(dc);
		}
	}
}

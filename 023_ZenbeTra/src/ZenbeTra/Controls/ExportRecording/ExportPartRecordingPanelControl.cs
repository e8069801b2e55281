/*
 * Turns horizontal pointer drags into step offsets. A press records the point and captures the
 * pointer. Each move publishes the X change since the previous move through Vector. Release ends
 * the drag.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using System;
using System.Runtime.CompilerServices;

namespace ZenbeTra.Controls.ExportRecording;

public class ExportPartRecordingPanelControl : Panel
{
    public static readonly StyledProperty<Vector?> VectorProperty = AvaloniaProperty.Register<ExportRecordingScrollViewerControl, Vector?>(nameof(Vector));

    public Vector? Vector
    {
        get => GetValue(VectorProperty);
        set => SetValue(VectorProperty, value);
    }


    protected override Type StyleKeyOverride
    {
        get
        {
            return typeof(Panel);
        }
    }



    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        if (this.lastDragPoint is { } lastDragPointValue)
        {
            var position = e.GetPosition(this);
            var delta = position.X - lastDragPoint.Value.X;
            this.lastDragPoint = position;
            // Vector holds only the latest step, not a total: pressed at X=10, moves to 15 then 12
            // give (5,0) then (-3,0).
            Vector = new Vector(delta, 0);
        }
    }
    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        var position = e.GetPosition(this);
        lastDragPoint = position;
        // Capture keeps move and release events coming here if the pointer leaves the panel
        // mid-drag.
        e.Pointer.Capture(this);
    }
    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        this.lastDragPoint = default;
        e.Pointer.Capture(null);
    }
    /// <summary>
    /// Null means no drag, so moves without a press change nothing.
    /// </summary>
    private Point? lastDragPoint;


}

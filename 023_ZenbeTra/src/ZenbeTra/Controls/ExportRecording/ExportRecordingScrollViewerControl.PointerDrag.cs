using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;

namespace ZenbeTra.Controls.ExportRecording;

/// <summary>
/// 视频可拖动预览控件
/// </summary>
public partial class ExportRecordingScrollViewerControl: ScrollViewer
{
#if OTHER_COPY // these four properties stand in ExportRecordingScrollViewerControl.cs, which is built
    /// <summary>
    /// 滑动滑块的宽度
    /// </summary>
    public double SliderWidth
    {
        get => GetValue(SliderWidthProperty);
        set => SetValue(SliderWidthProperty, value);
    }
    public static readonly StyledProperty<double> SliderWidthProperty =
        AvaloniaProperty.Register<ExportRecordingScrollViewerControl, double>(nameof(SliderWidth));

    /// <summary>
    /// 绑定值 点击的控件
    /// </summary>
    public Control PressedControl
    {
        get => GetValue(PressedControlProperty);
        set => SetValue(PressedControlProperty, value);
    }
    public static readonly StyledProperty<Control> PressedControlProperty =
        AvaloniaProperty.Register<ExportRecordingScrollViewerControl, Control>(nameof(PressedControl));

    /// <summary>
    /// 绑定用于存值 鼠标在点击位置在缩放控件背景中的位置
    /// </summary>
    public Vector? Vector
    {
        get => GetValue(VectorProperty);
        set => SetValue(VectorProperty, value);
    }
    public static readonly StyledProperty<Vector?> VectorProperty =
        AvaloniaProperty.Register<ExportRecordingScrollViewerControl, Vector?>(nameof(Vector));

    /// <summary>
    /// 绑定用于存值 鼠标在点击位置在RepeatButton中的位置
    /// </summary>
    public Vector? MousePositionBackgroudRepeatButton
    {
        get => GetValue(MousePositionBackgroudRepeatButtonProperty);
        set => SetValue(MousePositionBackgroudRepeatButtonProperty, value);
    }
    public static readonly StyledProperty<Vector?> MousePositionBackgroudRepeatButtonProperty =
        AvaloniaProperty.Register<ExportRecordingScrollViewerControl, Vector?>(nameof(MousePositionBackgroudRepeatButton));

#endif

    /// <summary>Width of the template's vertical scroll bar (0 before the template is applied).</summary>
    private double VerticalScrollBarSize =>
        Avalonia.VisualTree.VisualExtensions.GetVisualDescendants(this).OfType<ScrollBar>().FirstOrDefault(b => b.Orientation == Avalonia.Layout.Orientation.Vertical)?.Bounds.Width ?? 0;

    protected override async void OnPointerMoved(PointerEventArgs e)
    {
        if (PressedControl?.Name != null)
        {
            // While a thumb is being dragged, the base scroll handling runs and no
            // pointer-following offset is applied.
            if (PressedControl.Name == "PART_LowerThumb" || PressedControl.Name == "PART_UpperThumb" || PressedControl.Name == "PART_RightThumb" || PressedControl.Name == "PART_LeftThumb")
            {
                base.OnPointerMoved(e);
                return;
            }
        }
        // Nothing to follow unless a press is in progress and the press position was stored; both
        // are cleared on release.
        if (PressedControl == null || Vector == null)
            return;
        // Left of the stored press offset, the view snaps to the start instead of going negative.
        if(e.GetCurrentPoint(null).Position.X < Vector.Value.X)
        {
            // 如果鼠标小于滑动范围 则滚动条设置最小值
            Offset = Offset.WithX(0);
            return;
        }
        // The right limit excludes the vertical scroll bar's width whenever that bar is Visible or
        // Auto.
        if (e.GetCurrentPoint(null).Position.X > Bounds.Right - ((VerticalScrollBarVisibility == ScrollBarVisibility.Visible || VerticalScrollBarVisibility == ScrollBarVisibility.Auto) ? VerticalScrollBarSize : 0))
        {
            // 如果鼠标大于滑动范围 则滚动条设置最大值
            Offset = Offset.WithX(SliderWidth);
            return;
        }
        // Offset follows the pointer minus the control's left edge and both stored press offsets.
        // Example: pointer 300, Left 8, offsets 40 and 12 give 240.
        // MousePositionBackgroudRepeatButton is read without a null check.
        Offset = Offset.WithX(e.GetCurrentPoint(null).Position.X - Bounds.Left - Vector.Value.X - MousePositionBackgroudRepeatButton.Value.X);
        base.OnPointerMoved(e);
    }


    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        // Clearing all three values ends the drag, so later moves do not scroll until the next
        // press.
        PressedControl = null;
        Vector = null;
        MousePositionBackgroudRepeatButton = null;
        base.OnPointerReleased(e);
    }

}

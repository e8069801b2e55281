// Stand-in for the Alba.Avalonia.FlexPanel package, which NuGet does not serve here. It lays its
// children out one after another along the main axis (Direction) and places each on the cross axis
// by its AlignSelf, the part of the flexbox layout QuataVik's views use.
using Avalonia;
using Avalonia.Controls;

namespace Alba.Avalonia.FlexPanel;

public enum FlexDirection { Row, RowReverse, Column, ColumnReverse }

public enum AlignItems { FlexStart, FlexEnd, Center, Stretch }

public enum AlignSelf { Auto, FlexStart, FlexEnd, Center, Stretch }

public class FlexPanel : Panel
{
    public static readonly StyledProperty<FlexDirection> DirectionProperty =
        AvaloniaProperty.Register<FlexPanel, FlexDirection>(nameof(Direction));

    public static readonly StyledProperty<AlignItems> AlignItemsProperty =
        AvaloniaProperty.Register<FlexPanel, AlignItems>(nameof(AlignItems), AlignItems.Stretch);

    public static readonly AttachedProperty<AlignSelf> AlignSelfProperty =
        AvaloniaProperty.RegisterAttached<FlexPanel, Control, AlignSelf>("AlignSelf");

    static FlexPanel()
    {
        AffectsMeasure<FlexPanel>(DirectionProperty);
        AffectsArrange<FlexPanel>(AlignItemsProperty);
        AffectsParentArrange<FlexPanel>(AlignSelfProperty);
    }

    public FlexDirection Direction
    {
        get => GetValue(DirectionProperty);
        set => SetValue(DirectionProperty, value);
    }

    public AlignItems AlignItems
    {
        get => GetValue(AlignItemsProperty);
        set => SetValue(AlignItemsProperty, value);
    }

    public static AlignSelf GetAlignSelf(Control control) => control.GetValue(AlignSelfProperty);

    public static void SetAlignSelf(Control control, AlignSelf value) => control.SetValue(AlignSelfProperty, value);

    private bool IsRow => Direction is FlexDirection.Row or FlexDirection.RowReverse;

    protected override Size MeasureOverride(Size availableSize)
    {
        double main = 0, cross = 0;
        var childAvailable = IsRow
            ? new Size(double.PositiveInfinity, availableSize.Height)
            : new Size(availableSize.Width, double.PositiveInfinity);
        foreach (var child in Children)
        {
            child.Measure(childAvailable);
            if (!child.IsVisible)
            {
                continue;
            }

            var size = child.DesiredSize;
            main += IsRow ? size.Width : size.Height;
            cross = Math.Max(cross, IsRow ? size.Height : size.Width);
        }

        return IsRow ? new Size(main, cross) : new Size(cross, main);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var visible = Children.Where(child => child.IsVisible).ToList();
        if (Direction is FlexDirection.RowReverse or FlexDirection.ColumnReverse)
        {
            visible.Reverse();
        }

        var crossSize = IsRow ? finalSize.Height : finalSize.Width;
        double offset = 0;
        foreach (var child in visible)
        {
            var size = child.DesiredSize;
            var childMain = IsRow ? size.Width : size.Height;
            var childCross = IsRow ? size.Height : size.Width;
            var align = GetAlignSelf(child) switch
            {
                AlignSelf.FlexStart => AlignItems.FlexStart,
                AlignSelf.FlexEnd => AlignItems.FlexEnd,
                AlignSelf.Center => AlignItems.Center,
                AlignSelf.Stretch => AlignItems.Stretch,
                _ => AlignItems,
            };
            double crossOffset = align switch
            {
                AlignItems.FlexEnd => crossSize - childCross,
                AlignItems.Center => (crossSize - childCross) / 2,
                _ => 0,
            };
            if (align == AlignItems.Stretch)
            {
                childCross = crossSize;
            }

            child.Arrange(IsRow
                ? new Rect(offset, crossOffset, childMain, childCross)
                : new Rect(crossOffset, offset, childCross, childMain));
            offset += childMain;
        }

        return finalSize;
    }
}

namespace ZenbeTra.Models.Enums;

/// <summary>
/// The side of a picture that keeps an aspect ratio (width over height), e.g. 16:9 at height 450
/// gives width 800. A fill mode (full screen, original, automatic, proportional, disabled) keeps none
/// and gives infinity, so the cell's own size is used.
/// </summary>
public static class AspectRatioExtensions
{
    public static double GetWidthForRatio(this double ratio, double height) => ratio * height;

    public static double GetHeightForRatio(this double ratio, double width) => width / ratio;

    public static double GetWidthForRatio(this AspectRatio ratio, double height) => ratio.Value().GetWidthForRatio(height);

    public static double GetHeightForRatio(this AspectRatio ratio, double width)
        => double.IsPositiveInfinity(ratio.Value()) ? double.PositiveInfinity : ratio.Value().GetHeightForRatio(width);

    private static double Value(this AspectRatio ratio) => ratio switch
    {
        AspectRatio.Nativo43 or AspectRatio.Ratio4by3 => 4.0 / 3,
        AspectRatio.Nativo169 or AspectRatio.Ratio16by9 => 16.0 / 9,
        AspectRatio.Ratio1by1 => 1,
        AspectRatio.Ratio3by4 => 3.0 / 4,
        AspectRatio.Ratio5by4 => 5.0 / 4,
        AspectRatio.Ratio4by5 => 4.0 / 5,
        AspectRatio.Ratio9by16 => 9.0 / 16,
        AspectRatio.Ratio64by9 => 64.0 / 9,
        AspectRatio.Ratio9by64 => 9.0 / 64,
        _ => double.PositiveInfinity
    };
}

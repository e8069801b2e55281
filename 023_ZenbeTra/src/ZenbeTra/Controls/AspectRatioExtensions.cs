using ZenbeTra.Models.Enums;

namespace ZenbeTra.Controls;

/// <summary>
/// Sizes for a width:height ratio (VideoGridItem fits the video into its cell with them). A ratio
/// without a fixed number (Fullscreen, Original, …) gives no bound, so the whole cell is taken.
/// </summary>
internal static class AspectRatioExtensions
{
    public static double GetWidthForRatio(this double ratio, double height) => ratio > 0 ? height * ratio : double.PositiveInfinity;

    public static double GetHeightForRatio(this double ratio, double width) => ratio > 0 ? width / ratio : double.PositiveInfinity;

    public static double GetWidthForRatio(this AspectRatio ratio, double height) => ratio.ToRatio().GetWidthForRatio(height);

    public static double GetHeightForRatio(this AspectRatio ratio, double width) => ratio.ToRatio().GetHeightForRatio(width);

    private static double ToRatio(this AspectRatio ratio) => ratio switch
    {
        AspectRatio.Ratio1by1 => 1d,
        AspectRatio.Ratio4by3 or AspectRatio.Nativo43 => 4d / 3,
        AspectRatio.Ratio3by4 => 3d / 4,
        AspectRatio.Ratio5by4 => 5d / 4,
        AspectRatio.Ratio4by5 => 4d / 5,
        AspectRatio.Ratio16by9 or AspectRatio.Nativo169 => 16d / 9,
        AspectRatio.Ratio9by16 => 9d / 16,
        AspectRatio.Ratio64by9 => 64d / 9,
        AspectRatio.Ratio9by64 => 9d / 64,
        _ => 0d
    };
}

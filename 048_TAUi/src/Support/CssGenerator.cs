/*
 * Looks up a theme colour resource, drops the alpha pair from an #AARRGGBB string, and applies the
 * result as an SVG stroke CSS rule to each given object.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Svg.Skia;

namespace TA.Ui.Support;

public static class CssGenerator
{
    public static void SetCssStroke(this Avalonia.Controls.Window control, object colorKey, params AvaloniaObject[] objects)
    {
        var color = control.FindResource(control.ActualThemeVariant, colorKey).ToString();

        // "#80FF0000" becomes "#FF0000"; other forms pass through unchanged.
        if (color.StartsWith('#') && color.Length == 9)
        {
            color = "#" + color.Substring(3, 6);
        }

        string css = "* { stroke: " + color + "; }";

        foreach (var obj in objects)
        {
            Avalonia.Svg.Skia.Svg.SetCss(obj, css);
        }
    }
}

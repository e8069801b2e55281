using System;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace TA.Ui.Support;

/// <summary>
/// Loads the program's pictures from its Avalonia resources.
/// </summary>
public static class ImageHelper
{
    /// <summary>
    /// path is the resource path in the program, e.g. "/Assets/Transparent.png"; an empty path gives null.
    /// </summary>
    public static Bitmap? LoadFromResource(string path)
    {
        if (string.IsNullOrEmpty(path))
            return null;

        Uri uri = path.StartsWith("avares://", StringComparison.Ordinal)
            ? new Uri(path)
            : new Uri($"avares://{typeof(ImageHelper).Assembly.GetName().Name}/{path.TrimStart('/')}");
        return new Bitmap(AssetLoader.Open(uri));
    }
}

using Avalonia;
using Avalonia.Media.Imaging;
using Microsoft.Maui.Graphics;
using IImage = Microsoft.Maui.Graphics.IImage;

namespace ZenbeTra.Services.Device;

/// <summary>
/// A device's snapshot as the snapshot callback hands it on. The platform-free PlatformImage of
/// Microsoft.Maui.Graphics (the one .NET on Linux gets) decodes no picture: it reads a PNG's
/// signature as its size, a JPEG's sides swapped and a BMP's not at all. The picture is decoded
/// here by Avalonia's Bitmap, which reads BMP, PNG and JPEG.
/// </summary>
internal sealed class SnapshotImage(Bitmap bitmap) : IImage
{
    public SnapshotImage(Stream stream) : this(new Bitmap(stream)) { }

    public float Width => bitmap.PixelSize.Width;

    public float Height => bitmap.PixelSize.Height;

    public IImage Downsize(float maxWidthOrHeight, bool disposeOriginal = false) =>
        Downsize(maxWidthOrHeight, maxWidthOrHeight, disposeOriginal);

    public IImage Downsize(float maxWidth, float maxHeight, bool disposeOriginal = false) =>
        Width <= maxWidth && Height <= maxHeight ? this : Resize(maxWidth, maxHeight, ResizeMode.Fit, disposeOriginal);

    public IImage Resize(float width, float height, ResizeMode resizeMode = ResizeMode.Fit, bool disposeOriginal = false)
    {
        // Fit keeps the sides' ratio inside the size, Bleed covers it, Stretch takes it as it is.
        var scale = resizeMode == ResizeMode.Fit ? Math.Min(width / Width, height / Height) : Math.Max(width / Width, height / Height);
        var size = resizeMode == ResizeMode.Stretch ? new PixelSize((int)width, (int)height)
            : new PixelSize(Math.Max(1, (int)(Width * scale)), Math.Max(1, (int)(Height * scale)));
        var resized = new SnapshotImage(bitmap.CreateScaledBitmap(size));
        if (disposeOriginal) Dispose();
        return resized;
    }

    /// <summary>Writes the picture as a PNG (the one format Avalonia's Bitmap writes).</summary>
    public void Save(Stream stream, ImageFormat format = ImageFormat.Png, float quality = 1) =>
        bitmap.Save(stream, (int)(quality * 100));

    public Task SaveAsync(Stream stream, ImageFormat format = ImageFormat.Png, float quality = 1) =>
        Task.Run(() => Save(stream, format, quality));

    public void Draw(ICanvas canvas, RectF dirtyRect) => canvas.DrawImage(this, dirtyRect.X, dirtyRect.Y, dirtyRect.Width, dirtyRect.Height);

    public IImage ToPlatformImage() => this;

    public void Dispose() => bitmap.Dispose();
}

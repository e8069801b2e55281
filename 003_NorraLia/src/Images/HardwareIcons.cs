using Eto.Drawing;

namespace NorraLia.Images
{
    /// <summary>
    /// Icons of printers, USB state and accounts. The images are blank placeholders of the size the
    /// views show them at.
    /// </summary>
    public static class HardwareIcons
    {
        private static Bitmap Blank(int size) => new Bitmap(size, size, PixelFormat.Format32bppRgba);

        public static Image Printer => Blank(48);
        public static Image UsbConnected => Blank(24);
        public static Image UsbDisconnected => Blank(24);
        public static Image AddAccount => Blank(32);
        public static Image Inventory => Blank(32);

        /// <summary>The picture of a printer model by its USB ids; every model shows the generic printer.</summary>
        public static Image PrinterImage(ushort vid, ushort pid) => Printer;
    }

    /// <summary>The application's own images (blank placeholders).</summary>
    public static class AppIcons
    {
        public static Image Background => new Bitmap(480, 320, PixelFormat.Format32bppRgba);
    }
}

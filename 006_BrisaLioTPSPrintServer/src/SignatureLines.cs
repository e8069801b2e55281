/*
 * Turns a text encoding of a handwritten signature into a one-bit-per-pixel bitmap. Strokes are
 * separated by ":#,#:", the points within a stroke by ':', and the two coordinates of a point by
 * ','. The constructor does all the work: it parses the strokes, sizes the bitmap from their
 * bounds, joins each pair of neighbouring points with a raster line, then draws a baseline. After
 * that, GetPoint reads pixels and Width and Height report the padded size.
 */
using System;

namespace BrisaLio.TPS.PrintServer
{
    public class SignatureLines
    {
        private readonly SignatureLine[] lines;
        private readonly int WIDTH;
        private readonly int HEIGHT;
        private readonly int WidthBytes;
        private readonly byte[] bitmap;
        public SignatureLines(string data)
        {
            // RemoveEmptyEntries drops empty segments, such as those left by a leading, trailing
            // or doubled separator. A null data value throws NullReferenceException here.
            var lns = data.Split(new string[] { ":#,#:" }, StringSplitOptions.RemoveEmptyEntries);
            int i = 0;
            this.lines = new SignatureLine[lns.Length];
            foreach(var ln in lns)
            {
                // The implicit string conversion parses the stroke and records its bounds. A
                // non-numeric coordinate throws FormatException, and a point with one coordinate
                // throws IndexOutOfRangeException.
                this.lines[i++] = ln;
            }
            int bottom = int.MinValue;
            int left = int.MaxValue;
            int top = int.MaxValue;
            int right = int.MinValue;
            foreach(var line in lines)
            {
                bottom = line.Bottom > bottom ? line.Bottom : bottom;
                right = line.Right > right ? line.Right : right;
                top = line.Top < top ? line.Top : top;
                left = line.Left > left ? line.Left : left;
            }
            // Width is rounded up to whole bytes. For example, right 100 gives 8 * (107 / 8) = 104
            // pixels, and then WidthBytes = 13.
            WIDTH = 8 * ((right + 7) / 8);
            // Height is rounded up to a multiple of 24. For example, bottom 50 gives (73 / 24) *
            // 24 = 72 rows.
            HEIGHT = ((bottom + 23) / 24) * 24;
            WidthBytes = (WIDTH + 7) / 8;
            // Rows are stored top to bottom, each WidthBytes long, so pixel (x, y) sits in byte y
            // * WidthBytes + x / 8.
            this.bitmap = new byte[WidthBytes * HEIGHT];
            foreach (var line in lines)
            {
                Draw(line);
            }
            // After the strokes, a horizontal baseline is drawn on row bottom from x = 0 to right
            // - 1.
            Draw((SignaturePoint)new string[] { "0", bottom.ToString() }, (SignaturePoint)new string[] { (right - 1).ToString(), bottom.ToString() });

        }
        public int Width
        {
            get
            {
                return this.WIDTH;
            }
        }
        public int Height
        {
            get
            {
                return this.HEIGHT;
            }
        }
        private void Draw(SignatureLine line)
        {
            // Connects neighbouring points only, so a stroke with a single point draws nothing.
            for (int index = 0; index < line.points.Length - 1; index++)
            {
                Draw(line.points[index], line.points[index + 1]);
            }
        }
        private void Draw(SignaturePoint pt1, SignaturePoint pt2)
        {
            var dx = Math.Abs(pt2.X - pt1.X);
            var sx = pt1.X < pt2.X ? 1 : -1;
            var dy = Math.Abs(pt2.Y - pt1.Y);
            var sy = pt1.Y < pt2.Y ? 1 : -1;
            // Integer Bresenham line. For (0,0) to (4,2): dx 4, dy 2, err 2, and the pixels set
            // are (0,0), (1,0), (2,1), (3,1), (4,2).
            var err = (dx > dy ? dx : -dy) / 2;
            for (var p = new SignaturePoint { X = pt1.X, Y = pt1.Y }; ; )
            {
                SetPoint(p.X, p.Y);
                // The endpoint is plotted before this check, so both ends of every segment are
                // drawn.
                if (p.X == pt2.X && p.Y == pt2.Y) break;
                var e2 = err;
                if (e2 > -dx)
                {
                    err -= dy;
                    p.X += sx;
                }
                if (e2 < dy)
                {
                    err += dx;
                    p.Y += sy;
                }
            }

        }
        private void SetPoint(int x, int y)
        {
            // Points outside the bitmap are silently skipped, which clips negative coordinates and
            // anything past the padded size.
            if (x >= WIDTH || y >= HEIGHT || x < 0 || y < 0) return;
            int widthByte = x / 8;
            int offsetInWidthByte = x % 8;
            int pos = y * WidthBytes + widthByte;
            // Bit x % 8 marks the pixel, so the leftmost pixel of each byte is the least
            // significant bit. For example, x = 10 sets bit 2 of byte 1.
            this.bitmap[pos] |= (byte)(1 << offsetInWidthByte);
        }
        public bool GetPoint(int x, int y)
        {
            // Coordinates outside the bitmap read as unset instead of throwing.
            if (x >= WIDTH || y >= HEIGHT || x < 0 || y < 0) return false;
            int widthByte = x / 8;
            int offsetInWidthByte = x % 8;
            int pos = y * WidthBytes + widthByte;
            return (this.bitmap[pos] & (byte)(1 << offsetInWidthByte)) != 0;
        }
        public struct SignatureLine
        {
            public static implicit operator SignatureLine(string value)
            {
                // Bounds start at the opposite extremes so the first point sets them all. For
                // example, "3,4:10,2" gives Left 3, Right 10, Top 2, Bottom 4.
                var line = new SignatureLine()
                {
                    _xmin = int.MaxValue,
                    _xmax = int.MinValue,
                    _ymin = int.MaxValue,
                    _ymax = int.MinValue
                };
                var pts = value.Split(new char[] { ':' });
                line.points = new SignaturePoint[pts.Length];
                int i = 0;
                foreach (var pt in pts)
                {
                    var coords = pt.Split(new char[] { ',' });
                    var spt = (SignaturePoint)coords;
                    line.points[i++] = spt;
                    line._xmin = spt.X < line._xmin ? spt.X : line._xmin;
                    line._ymin = spt.Y < line._ymin ? spt.Y : line._ymin;
                    line._xmax = spt.X > line._xmax ? spt.X : line._xmax;
                    line._ymax = spt.Y > line._ymax ? spt.Y : line._ymax;
                }
                return line;
            }
            public SignaturePoint[] points;
            private int _xmin;
            private int _xmax;
            private int _ymin;
            private int _ymax;
            public int Left
            {
                get { return _xmin; }
            }
            public int Right
            {
                get { return _xmax; }
            }
            public int Top
            {
                get { return _ymin; }
            }
            public int Bottom
            {
                get { return _ymax; }
            }
        }
        public struct SignaturePoint
        {
            public static implicit operator SignaturePoint(string[] value)
            {
                // Reads only the first two entries as X and Y, and ignores any extra entries.
                return new SignaturePoint
                {
                    X = int.Parse(value[0]),
                    Y = int.Parse(value[1])
                };
            }
            public int X;
            public int Y;

        }
    }
}

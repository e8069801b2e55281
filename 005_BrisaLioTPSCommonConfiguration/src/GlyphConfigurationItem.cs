using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Glyph up to 32 pixels wide.
    /// Widths of 64 and 128 pixels wide are possible but not implemented.
    /// </summary>
	[Serializable]
    public class GlyphConfigurationItem
		: XConfigurationItem
	{
        /// <summary>
        /// Create a glyph configuration item for the given font. This defines the character value and the character width.
        /// </summary>
        public static GlyphConfigurationItem CreateDefaultGlyph(string fontName)
        {
            // An unknown font name leaves the width at 0.
            var item = new GlyphConfigurationItem();

            switch (fontName)
            {
                case "1":
                    item._widthDots = 8;
                    break;
                case "2":
                    item._widthDots = 10;
                    break;
                case "3":
                    item._widthDots = 12;
                    break;
                case "4":
                    item._widthDots = 14;
                    break;
                case "5":
                    item._widthDots = 32;
                    break;
            }

            return item;
        }

        /// <summary>
        /// The character value. Must be an ASCII value without control characters.
        /// </summary>
        [XConfigurationProperty("", true)]
        public byte CharacterValue { get { return _characterValue; } }
        private byte _characterValue = 0;

        /// <summary>
        /// The width in dots. Up to 32.
        /// </summary>
        [XConfigurationProperty("", true)]
        public byte WidthDots { get { return _widthDots; } }
        private byte _widthDots = 0;

        /// <summary>
        /// The width in bytes.
        /// </summary>
        public byte WidthByte { get { return (byte)((WidthDots+_spacingBetweenCharacters+7)/8); } }

		/// <summary>
		/// The data collected from the configuration transform XML files. Bitwise.
		/// </summary>
		[XConfigurationProperty("", true)]
        public XConfigurationList<string> DataLines { get { return _dataLines; } }
		private XConfigurationList<string> _dataLines = null;

        /// <summary>
        /// Process the raw data to generate the optimized data. If done earlier running concurrently, then this function will complete immediately.
        /// </summary>
        /// <param name="spacingBetweenCharacters">The spacing between characters.</param>
        public void Process(int spacingBetweenCharacters)
        {
            // Once compressed data exists, later calls return here and keep the first spacing
            // value, even if a different one is passed.
            if (this._dataCompressed != null)
            {
                // already processed, therefore return
                return;
            }

            // The spacing must be stored before the width is computed, because WidthByte depends
            // on it.
            _spacingBetweenCharacters = spacingBetweenCharacters;

            // Add padding.
            var lines = new List<byte[]>();
            // Bytes per padded row: the glyph width plus spacing, rounded up to whole bytes. For
            // example, 10 dots plus 2 spacing gives (12+7)/8 = 2 bytes.
            var width = (WidthDots + _spacingBetweenCharacters + 7) / 8;

            foreach (var line in this._dataLines)
            {
                var lineDataRaw = Convert.FromBase64String(line);
                var lineData = new byte[width];
                // Each decoded row is cut or zero-padded to exactly that width, so every row in
                // the stream has the same length and can be split again by WidthByte.
                Array.Copy(lineDataRaw, 0, lineData, 0, Math.Min(lineDataRaw.Length, lineData.Length));
                lines.Add(lineData);
            }

            // The raw data.
            var dataRaw = lines.SelectMany(a => a).ToArray();

            // de-flate
            var dataStream = new MemoryStream();
            // The deflate stream must be disposed before ToArray, or its final block is not
            // flushed into the memory stream.
            using (var deflateStream = new DeflateStream(dataStream, CompressionLevel.Optimal))
            {
                deflateStream.Write(dataRaw, 0, dataRaw.Length);
            }

            // now keep the compressed data
            _dataCompressed = dataStream.ToArray();

            // get rid of the data lines
            _dataLines = null;
            
        }


        /// <summary>
        /// The character.
        /// </summary>
        public char Character { get { return (char)CharacterValue; } }

        /// <summary>
        /// The data in multiple byte[] format.
        /// 1. The data is processed before returned into compressed form.
        /// 2. The compressed data is decompressed before returning.
        /// </summary>
        public IEnumerable<byte[]> Data
        {
            get
            {
                // Process runs with the stored spacing, so the row width matches the one used when
                // the data was compressed.
                Process(_spacingBetweenCharacters);
                var data = Decompress(_dataCompressed);

                // The row count is the decompressed length divided by the padded row width. For
                // example, 32 bytes at 2 bytes per row gives 16 rows.
                var depth = data.Count() / WidthByte;
                var list = new List<byte[]>();
                for (int i = 0; i < depth; ++i)
                {
                    var line = new byte[WidthByte];
                    Array.Copy(data, i * WidthByte, line, 0, WidthByte);
                    list.Add(line);
                }

                return list.AsEnumerable();
            }
        }

        /// <summary>
        /// The raw data. Does not include the character width. This is only the data lines, concatenated into a single byte array.
        /// </summary>
        public byte[] DataRaw
        {
            get
            {
                // This does not call Process first, so the glyph must already be processed.
                return Decompress(_dataCompressed);
            }
        }

        /// <summary>
        /// The rotated data width in bytes.
        /// </summary>
        public byte Width90Byte { get { return (byte)((Data.Count() + 7)/8); } }

        /// <summary>
        /// The rotated data in multiple byte[] format.
        /// </summary>
        public IEnumerable<byte[]> Data90
        {
            get
            {
                // Already Rendered?
                if (_data90 != null)
                {
                    return _data90;
                }

                // Do it.
                _data90 = new List<byte[]>();
                var lbyteWidth = WidthByte;
                var lheight = Data.Count();
                var lrawData = new byte[lbyteWidth * lheight];
                var lindex = 0;
                foreach (var line in Data)
                {
                    Array.Copy(line, 0, lrawData, lindex++ * lbyteWidth, lbyteWidth);
                }

                // Each rotated row holds one bit per source row, rounded up to whole bytes. For
                // example, 16 rows give 2 bytes.
                var ldataWidth90 = 1 + (lheight-1) / 8;
                // Only the glyph's own dot columns are rotated, so the spacing padding is left out
                // of the result.
                for (var x = 0; x < WidthDots; ++x)
                {
                    var sLine90 = new byte[ldataWidth90];
                    for (var i = 0; i < sLine90.Length; ++i)
                    {
                        sLine90[i] = 0;
                    }

                    // Copy rotated data to the appropriate line.
                    for (var y = 0; y < lheight; ++y)
                    {
                        var lx = x;
                        // Source rows are read bottom first, so the first bit of a rotated row
                        // comes from the last source row.
                        var ly = -y + lheight - 1;

                        var loffByte = ly * lbyteWidth + lx / 8;
                        // Bits are most significant first: dot 0 is bit 7 of its byte.
                        var loffBit = 7 - (lx % 8);
                        var lisBitSet = (lrawData[loffByte] & (1 << loffBit)) != 0;
                        if (!lisBitSet)
                        {
                            continue;
                        }

                        var lrotLineIndex = y / 8;
                        var lrotLineBit = 7 - (y % 8);
                        // A cleared byte is set with XOR, and each bit is touched at most once, so
                        // this acts the same as OR.
                        sLine90[lrotLineIndex] = (byte)(sLine90[lrotLineIndex] ^ (byte)(1 << lrotLineBit));
                    }

                    _data90.Add(sLine90);
                }

                return _data90.AsEnumerable();
            }
        }

        /// <summary>
        /// Extract
        /// </summary>
        public byte[] GlyphHeaderEPL(int spacingBetweenCharacters)
        {
            // The header bytes are the character, the advance (width plus spacing, truncated to a
            // byte) and the row width in bytes.
            return new[]{CharacterValue, ((byte)(WidthDots+spacingBetweenCharacters)), WidthByte};
        }

        public byte[] GlyphHeaderZPL(int spacingBetweenCharacters)
        {
            var header = new MemoryStream();
            header.Append("#");
            // The character code, the row count and the widths are written as hexadecimal, except
            // the row count, which is written as decimal.
            header.Append(((int)Character).ToString("X4"));
            header.Append(".");
            header.Append(Data.Count().ToString());
            header.Append(".");
            header.Append(WidthDots.ToString("X4"));
            header.Append(".0.0.");
            header.Append((WidthDots + spacingBetweenCharacters).ToString("X4")+".");

            return header.ToArray();
        }

        public byte[] GlyphDataZPL()
        {
            var payload = new MemoryStream();
            // This reads DataLines, which Process sets to null; after processing, the lines are
            // rebuilt from the processed rows.
            foreach (var line in (IEnumerable<string>)this.DataLines ?? Data.Select(row => Convert.ToBase64String(row)))
            {
                payload.Append(line);
            }

            return payload.ToArray();
        }

    	public byte[] GlyphHeaderSlcs()
    	{
    		return new[] {CharacterValue, WidthDots};
    	}

        /// <summary>
        /// Extract
        /// </summary>
        public byte[] Glyph90HeaderEPL(int spacingBetweenCharacters)
        {
            // Reading Data90 here builds and caches the rotated rows before the header is
            // returned.
            var data = this.Data90;
            return new[] { CharacterValue, ((byte)(WidthDots + spacingBetweenCharacters)), WidthDots };
        }

        /// <summary>
        /// Decompress the data.
        /// </summary>
        public static byte[] Decompress(byte[] data)
        {
            var ldataStream = new MemoryStream(data);
            var lresultStream = new MemoryStream();
            using (var lcompressor = new DeflateStream(ldataStream, CompressionMode.Decompress))
            {
                // The result has no fixed size; the caller splits it into rows.
                lcompressor.CopyTo(lresultStream);
            }

            return lresultStream.ToArray();
        }

        /// <summary>
		/// Render the glyph up to a width of 32.
		/// </summary>
        public override string ToString()
        {
            var data = "";
            var width = 0;
            foreach (var line in this.Data)
            {
                data += " ";
                width = 0;
                foreach (var b in line)
                {
                    for (int i = 7; i >= 0; --i)
                    {
                        // Dots past WidthDots in the padded bytes are drawn as blanks.
                        if (width++ >= this.WidthDots)
                        {
                            data += " ";
                        }
                        else
                        {
                            // A set bit is drawn as a blank and a clear bit as a block, so the
                            // rendering shows the glyph inverted.
                            data += ((b & (1 << i)) != 0) ? " " : "█";
                        }
                    }
                }
                data += "\n";
            }

            return data;
        }

        // the spacing between characters in dots.
        private int _spacingBetweenCharacters = 0;

        // compressed data, null until processed.
        private byte[] _dataCompressed = null;

        // rotated uncompressed data.
        private List<byte[]> _data90 = null;

    }
}

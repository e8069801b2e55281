/*
 * Turns tag, media and font configuration into EPL2 command bytes for label printers and decodes
 * the status replies those printers send back. A label is built in three steps: BuildHeader writes
 * width, length, gap and orientation, BuildBody writes the commands for each configured text or
 * Code 39 item, and BuildFooter writes the print count. Text layout runs CalculateBlockXY, then
 * TranslateBlock and its variants, then GetFragmentXY for each line, all in printer dots. Status
 * needs GetStatusWrite to send a manufacturer-specific query before GetStatusResult reads and
 * parses the reply. Font commands delete soft fonts and store them again from glyph bitmaps.
 */
using BrisaLio.TPS.Cross;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.PrintServer.Connections;
using BrisaLio.TPS.PrintServer.Fonts;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Text.RegularExpressions;

namespace BrisaLio.TPS.PrintServer.TagPrinters
{
    /// <summary>
    /// Takes the job flow from TagPrinter and supplies EPL text for each step; every text command
    /// line it writes passes through _AppendCommand, which ends it with CR LF, and positions are
    /// whole dots at PrinterDpi.
    /// </summary>
    public class EplTagPrinter : TagPrinter
    {
        #region Character Constants

        /// <summary>
        /// Single control bytes; CR and LF end each EPL command line and also start the composed
        /// commands below, so those begin on a fresh line.
        /// </summary>
        private const byte ACK = 0x06;
        private const byte NACK = 0x15;
        private const byte ESC = 0x1B;
        private const byte CR = 13;
        private const byte LF = 10;

        #endregion

        #region Error Return Constants

        private const int NO_ERROR = -1;
        #endregion

        #region Composed Commands

        /// <summary>
        /// Prefix-only fragments: each starts with CR LF and a two-letter command, and the caller
        /// appends the quoted font name or other arguments. UN turns off printer error reporting,
        /// EK deletes a soft font and ES stores one.
        /// </summary>
        private readonly byte[] DisableErrorReporting = { CR, LF, (byte)'U', (byte)'N' };
        private readonly byte[] DeleteFont = { CR, LF, (byte)'E', (byte)'K' };
        private readonly byte[] StoreFont = { CR, LF, (byte)'E', (byte)'S' };

        #endregion

        #region Raw Commands
        /// <summary>
        /// Status queries: TSC printers take the ESC ! S sequence, while Zebra and Citizen printers
        /// take ^ee followed by CR LF; GetStatusWrite picks one by manufacturer.
        /// </summary>
        private readonly byte[] TscStatus = { ESC, (byte)'!', (byte)'S' };
        private readonly byte[] EplStatus = { (byte)'^', (byte)'e', (byte)'e', CR, LF };
        #endregion

        #region Speed/Density Commands
        /// <summary>
        /// Fixed S-command variants for two to five inches per second; BuildSelectSpeedCommand
        /// produces the same CR LF S n shape for any clamped speed.
        /// </summary>
        private readonly byte[] SetSpeed2IPS = { CR, LF, (byte)'S', (byte)'2' };
        private readonly byte[] SetSpeed3IPS = { CR, LF, (byte)'S', (byte)'3' };
        private readonly byte[] SetSpeed4IPS = { CR, LF, (byte)'S', (byte)'4' };
        private readonly byte[] SetSpeed5IPS = { CR, LF, (byte)'S', (byte)'5' };
        #endregion

        #region EPL2 Escape Commands
        /// <summary>
        /// The two verbatim pieces join into a regex alternation that matches either a double quote
        /// or a single backslash.
        /// </summary>
        private string eplEscapePattern = @""""+@"|\\";
        /// <summary>
        /// Replacement for each match of eplEscapePattern, so a value like a"b\c becomes a\"b\\c
        /// and can sit inside the quoted data field of an A or B command without ending it early.
        /// </summary>
        private Dictionary<string, string> eplEscape = new Dictionary<string, string>
        {
            { "\"", "\\\"" },
            { "\\", "\\\\" }
        };
        #endregion
        #region Status Functions

        // Retrieves the status of the printer
        public override PrintResult GetStatusWrite()
        {
            // Without a connection nothing is sent and the caller gets NotConnected instead of an
            // exception.
            if (Connection == null)
            {
                return PrintResult.NotConnected;
            }

            byte[] statusCommand;

            // The manufacturer decides which query bytes are sent; GetStatusResult later decodes
            // the reply with the parser for the same manufacturer.
            switch (ModelConfigurationItem.Manufacturer)
            {
                case "TSC":
                    statusCommand = TscStatus;
                    break;

                case "Zebra":
                    statusCommand = EplStatus;
                    break;

                case "Citizen":
                    statusCommand = EplStatus;
                    break;
                // Unlisted manufacturers get no query at all and are reported as Success;
                // GetStatusResult also skips parsing for them.
                default:
                    return PrintResult.Success;
            }
            string error;
            // The error text from Write is discarded; only the PrintResult reaches the caller.
            return Write(statusCommand, out error);
        }

        // Attempts to read the status of the printer
        public override PrintResult GetStatusResult(out InternalPrinterStatus status)
        {
            // Status starts empty, so every return path, including the early NotConnected one,
            // hands back a usable object.
            status = new InternalPrinterStatus();

            if (Connection == null)
            {
                return PrintResult.NotConnected;
            }

            string error;
            // The reply lands in a 1024-byte buffer; byteCount, filled by the read, tells the
            // parsers how much of it holds real data.
            var readBuffer = new Byte[1024];
            Int32 byteCount;
            var readResult = Connection.Read(readBuffer, 0, 10000, out byteCount, out error);
            // Logs each read outcome together with the calling thread's name to the console.
            System.Console.WriteLine("Read: " + readResult.ToString() + " - "
             + Thread.CurrentThread.Name);
            // Only TimeOut and Success are mapped here; any other read result falls through to
            // Unknown at the end.
            switch (readResult)
            {
                case Connection.Result.TimeOut:
                    return PrintResult.TimeOut;

                case Connection.Result.Success:
                    switch (ModelConfigurationItem.Manufacturer)
                    {
                        case "TSC":
                            // Both branches call the same TSC parser, so every TSC model decodes
                            // its reply identically.
                            switch (ModelConfigurationItem.Model)
                            {
                                case "TDP-225":
                                    _TranslateStatusTSC(readBuffer, byteCount, ref status);
                                    break;

                                default:
                                    _TranslateStatusTSC(readBuffer, byteCount, ref status);
                                    break;
                            }
                            return PrintResult.Success;

                        case "Citizen":
                        case "Zebra":
                            _TranslateStatusEE(readBuffer, byteCount, ref status);
                            return PrintResult.Success;
                    }
                    // A successful read from a manufacturer with no parser still reports Success
                    // and leaves status empty.
                    return PrintResult.Success;
            }

            // Last chance, return unknown    
            return PrintResult.Unknown;
        }

        // If we can get a status back, we need to parse it
        private void _TranslateStatusEE(Byte[] readBuffer, int byteCount, ref InternalPrinterStatus internalStatus)
        {
            // A valid reply needs at least two digits plus CR LF, so a reply shorter than four
            // bytes leaves the status untouched.
            if (byteCount < 4)
            {
                return;
            }

            var statusCode = 0;

            // Scans every four-byte window ending at i for digit, digit, CR, LF. A later match
            // overwrites an earlier one, so for a buffer holding 00 CR LF 05 CR LF the final code
            // is 5.
            for (var i = 3; i < byteCount; i++)
            {
                if (char.IsNumber((char)readBuffer[i - 3]) && char.IsNumber((char)readBuffer[i - 2]) && readBuffer[i - 1] == CR && readBuffer[i] == LF)
                {
                    // Subtracting 48, the ASCII code of the digit zero, turns each digit byte into
                    // its value: the bytes for 8 and 1 give 8 * 10 + 1 = 81.
                    statusCode = ((readBuffer[i - 3] - 48) * 10) + (readBuffer[i - 2] - 48);
                }
            }

            // If no digit pair was found, statusCode keeps its initial 0 and the Ready case
            // applies. C# has no octal literals, so 08 and 09 are plain eight and nine. Several
            // distinct codes collapse into PauseError, and codes with no case add nothing.
            switch (statusCode)
            {
                case 00:
                    internalStatus += InternalPrinterStatus.StatusType.Ready;
                    break;

                case 01:   // Pause
                    internalStatus += InternalPrinterStatus.StatusType.PauseError;
                    break;

                case 02:   // Label Error
                    internalStatus += InternalPrinterStatus.StatusType.PauseError;
                    break;

                case 03:   // Ribbon Error
                    internalStatus += InternalPrinterStatus.StatusType.PauseError;
                    break;

                case 04:   // Head Up
                    internalStatus += InternalPrinterStatus.StatusType.HeadUp;
                    break;

                case 05:   // Label Empty
                    internalStatus += InternalPrinterStatus.StatusType.LabelEmpty;
                    break;

                case 06:   // Partial Printer Complete
                    internalStatus += InternalPrinterStatus.StatusType.PauseError;
                    break;

                case 07:   // Power Up
                    internalStatus += InternalPrinterStatus.StatusType.PowerUp;
                    break;

                case 08:   // Cutter Error
                    internalStatus += InternalPrinterStatus.StatusType.CutterError;
                    break;

                case 09:   // Printer Overheat
                    internalStatus += InternalPrinterStatus.StatusType.PrinterOverHeat;
                    break;

                case 10:
                    internalStatus += InternalPrinterStatus.StatusType.PauseError;
                    break;

                case 11:   // Insert Label
                    internalStatus += InternalPrinterStatus.StatusType.InsertLabel;
                    break;

                case 12:  // Low Battery 
                    internalStatus += InternalPrinterStatus.StatusType.LowBattery;
                    break;

                case 50:
                    internalStatus += InternalPrinterStatus.StatusType.Busy;
                    break;

                case 80:
                    internalStatus += InternalPrinterStatus.StatusType.PauseError;
                    break;

                case 81:   // Waiting to Cut
                    internalStatus += InternalPrinterStatus.StatusType.WaitingToCut;
                    break;

                case 82:   // Waiting to Peel
                    internalStatus += InternalPrinterStatus.StatusType.WaitingToPeel;
                    break;

                case 83:
                    internalStatus += InternalPrinterStatus.StatusType.PauseError;
                    break;

                case 84:    // Slow Printing
                    internalStatus += InternalPrinterStatus.StatusType.SlowPrinting;
                    break;
            }
        }

        // If we can get a status back, we need to parse it
        private void _TranslateStatusTSC(Byte[] readBuffer, int byteCount, ref InternalPrinterStatus internalStatus)
        {
            // Holds the four bytes that follow the first 0x02 byte in the reply.
            var statusBytes = new Byte[4];
            var found = false;
            for (var i = 0; i < byteCount; i++)
            {
                // The guard i + 4 < byteCount demands that all four status bytes lie inside the
                // received data; with 0x02 at index 0, a reply of 5 bytes is enough.
                if (readBuffer[i] == 0x02 && (i + 4) < byteCount)
                {
                    found = true;
                    // Pre-increments move i onto each status byte in turn; the break stops at the
                    // first 0x02, so any later 0x02 is ignored.
                    statusBytes[0] = readBuffer[++i];
                    statusBytes[1] = readBuffer[++i];
                    statusBytes[2] = readBuffer[++i];
                    statusBytes[3] = readBuffer[++i];
                    break;
                }
            }

            // With no 0x02 followed by four bytes, the status stays empty.
            if (!found)
            {
                return;
            }

            // Four '@' bytes mean no condition is set at all, which maps to Ready alone.
            if (statusBytes[0] == '@' && statusBytes[1] == '@' && statusBytes[2] == '@' && statusBytes[3] == '@')
            {
                internalStatus += InternalPrinterStatus.StatusType.Ready;
                return;
            }

            // The first byte carries one condition letter rather than bit flags; '@' means no
            // condition, and letters not listed add nothing.
            if (statusBytes[0] != '@')
            {
                switch ((char)statusBytes[0])
                {
                    case 'B':
                        internalStatus += InternalPrinterStatus.StatusType.NeedToCalibratePrinter;
                        break;

                    case 'C':
                        internalStatus += InternalPrinterStatus.StatusType.Cutting;
                        break;

                    case 'F':
                        internalStatus += InternalPrinterStatus.StatusType.CarriageError;
                        break;

                    case 'K':
                        internalStatus += InternalPrinterStatus.StatusType.JobSuspended;
                        break;

                    case 'L':
                        internalStatus += InternalPrinterStatus.StatusType.Label;
                        break;

                    case 'P':
                        internalStatus += InternalPrinterStatus.StatusType.Busy;
                        break;

                    case 'W':  //Printer waiting for amount of labels to be peeled off to be inserted
                        internalStatus += InternalPrinterStatus.StatusType.WaitingToRemoveLabel;
                        break;

                    case '`':
                        internalStatus += InternalPrinterStatus.StatusType.LowBattery;
                        break;
                }
            }

            // The third byte is a bit field laid over '@' (0x40); each set low bit adds its own
            // status, so 0x51, which is '@' plus bits 0x01 and 0x10, adds both PartialPrintDone
            // and HeadUp. The second byte is not examined.
            if (statusBytes[2] != '@')
            {
                var flags = statusBytes[2];

                if ((flags & 0x01) != 0)
                {
                    internalStatus += InternalPrinterStatus.StatusType.PartialPrintDone;
                }

                if ((flags & 0x02) != 0)
                {
                    internalStatus += InternalPrinterStatus.StatusType.USBFull;
                }

                if ((flags & 0x04) != 0)
                {
                    internalStatus += InternalPrinterStatus.StatusType.Suspended;
                }

                if ((flags & 0x08) != 0)
                {
                    internalStatus += InternalPrinterStatus.StatusType.WaitingToCut;
                }

                if ((flags & 0x10) != 0)
                {
                    internalStatus += InternalPrinterStatus.StatusType.HeadUp;
                }
            }

            // The fourth byte is also a bit field; bits 0x01, 0x02, 0x04, 0x08 and 0x20 are
            // mapped, and the '@' base bit 0x40 is never tested.
            if (statusBytes[3] != '@')
            {
                var flags = statusBytes[3];

                if ((flags & 0x01) != 0)
                {
                    internalStatus += InternalPrinterStatus.StatusType.PowerUp;
                }

                if ((flags & 0x02) != 0)
                {
                    internalStatus += InternalPrinterStatus.StatusType.BufferFull;
                }

                if ((flags & 0x04) != 0)
                {
                    internalStatus += InternalPrinterStatus.StatusType.Ribbon;
                }

                if ((flags & 0x08) != 0)
                {
                    internalStatus += InternalPrinterStatus.StatusType.RSRDataExist;
                }

                if ((flags & 0x20) != 0)
                {
                    internalStatus += InternalPrinterStatus.StatusType.InsertLabel;
                }
            }
        }

        #endregion

        #region Composed Commands

        public override byte[] InitializeCommand
        {
            get
            {
                // Disables error reporting with UN, then deletes soft fonts with EK and the "*"
                // name, giving CR LF UN CR LF EK "*" CR LF.
                var builder = new MemoryStream()
                    .Append(DisableErrorReporting)
                    .Append(DeleteFont)
                    .Append(new byte[] { (byte)'"', (byte)'*', (byte)'"', CR, LF });
                return builder.ToArray();
            }
        }
        #endregion

        #region Basic Commands
        public override byte[] PingCommand
        {
            get
            {
                // Only an empty command line, CR LF.
                return Encoding.ASCII.GetBytes("\r\n");
            }
        }

        public override byte[] AutoSenseCommand
        {
            get
            {
                // xa is the EPL command that starts media auto-sense.
                return Encoding.ASCII.GetBytes("xa\r\n");
            }
        }
        #endregion

        #region Printer Reset Commands

        public override byte[] ResetPrinterCommand
        {
            get
            {
                // ^@ is the EPL printer reset command.
                return Encoding.ASCII.GetBytes("^@\r\n");
            }
        }

        public override byte[] FactoryResetPrinterCommand
        {
            get
            {
                // ^default returns the printer to its factory settings.
                return Encoding.ASCII.GetBytes("^default\r\n");
            }
        }

        #endregion

        #region Printer Font Commands

        protected override byte[] BuildDeleteAllPrinterFontsCommand()
        {
            // Same EK "*" deletion used by InitializeCommand, here with CR LF on both sides.
            return Encoding.ASCII.GetBytes("\r\nEK\"*\"\r\n");
        }

        protected override byte[] BuildDeletePrinterFontCommand(PrinterFont font)
        {
            var printerFontName = font.PrinterFontAliasName;
            // Wraps the ASCII-encoded alias in double quotes, the form EK takes for a named font.
            var printerFontEplAliasName = new MemoryStream().Append((byte)'"').Append(Encoding.ASCII.GetBytes(printerFontName)).Append((byte)'"').ToArray();

            // Produces CR LF EK "alias" with no trailing line ending.
            return new MemoryStream()
                .Append(DeleteFont)
                .Append(printerFontEplAliasName)
                .ToArray();
        }

        protected override byte[] BuildDownloadPrinterFontCommand(PrinterFont font)
        {
            var binaryWriter = new MemoryStream();

            // The header deletes any font already stored under the alias before storing the new
            // one, so a repeated download replaces it.
            binaryWriter.Append(_BuildPrinterFontDownloadCommandHeader(font, font.CharacterRotation));

            var printerFont = font.ConfigurationItem;

            // CharacterRotation picks which glyph sets are sent: 0 sends upright glyphs only, 1
            // sends 90-degree glyphs only, and 2 sends both, upright first.
            if (font.CharacterRotation == 0 || font.CharacterRotation == 2)
            {
                var characterSet = printerFont.CharacterSet;

                for (int i = 0; i < characterSet.Length; i++)
                {
                    char character = characterSet[i];

                    // Send Record Command Header
                    var glyph = font.GetGlyph(character);

                    // Each character record is its EPL header, built with the configured spacing
                    // between characters, immediately followed by its raw bitmap bytes.
                    binaryWriter.Append(glyph.GlyphHeaderEPL(printerFont.DotsBetweenCharacters));

                    // Send Glyph Data
                    binaryWriter.Append(glyph.DataRaw);
                }
            }

            // The 90-degree records use their own header and bitmap data assembled column by
            // column.
            if (font.CharacterRotation == 1 || font.CharacterRotation == 2)
            {
                var characterSet = printerFont.CharacterSet;

                for (int i = 0; i < characterSet.Length; i++)
                {
                    char character = characterSet[i];
                    var glyph = font.GetGlyph(character);

                    // Send Record Command Header
                    binaryWriter.Append(glyph.Glyph90HeaderEPL(printerFont.DotsBetweenCharacters));

                    // Send Glyph Data
                    binaryWriter.Append(_Build90DegreeGlyphData(printerFont, glyph));
                }
            }

            // Make sure the data ends with a Carriage Return and Line Feed
            binaryWriter.Append(CR);
            binaryWriter.Append(LF);

            // EPL printers seem to need some extra bytes when the file is a factor of 64
            if (binaryWriter.Length % 64 == 0)
            {
                // Example: a stream of 128 bytes after the closing CR LF is a multiple of 64, so
                // these two bytes make it 130.
                binaryWriter.Append(CR);
                binaryWriter.Append(LF);
            }
            return binaryWriter.ToArray();
        }

        /// <summary>
        /// Concatenates the glyph's Data90 columns in their stored order into one byte array.
        /// </summary>
        private byte[] _Build90DegreeGlyphData(FontConfigurationItem fontConfigurationItem, GlyphConfigurationItem glyph)
        {
            var builder = new MemoryStream();

            foreach (var column in glyph.Data90)
            {
                builder.Append(column);
            }

            return builder.ToArray();
        }

        /// <summary>
        /// Builds CR LF EK "alias" CR LF ES "alias", then the character count and rotation as
        /// single bytes, then the character height. The count is cast to a byte, so it must stay in
        /// the range 0 to 255.
        /// </summary>
        private byte[] _BuildPrinterFontDownloadCommandHeader(PrinterFont printerFont, Int32 rotation)
        {
            var printerFontName = printerFont.PrinterFontAliasName;

            // Console trace of the font being created, with alias, rotation, height and character
            // count.
            Console.Write("CREATING FONT: [Alias: " + printerFontName + "]: " + printerFont.FontName + "(Rotation: " + rotation.ToString() + ") (Height: " + printerFont.HeightDots.ToString() + " dots) " + printerFont.ConfigurationItem.CharacterSet.Length.ToString() + " characters in the font set" + "\"" + "\n\t");

            var printerFontEplAliasName = new MemoryStream().Append((byte)'"').Append(Encoding.ASCII.GetBytes(printerFontName)).Append((byte)'"').ToArray();

            var builder = new MemoryStream()
                .Append(DeleteFont)
                .Append(printerFontEplAliasName)
                .Append(StoreFont)
                .Append(printerFontEplAliasName)
                .Append((byte)printerFont.ConfigurationItem.CharacterSet.Length)
                .Append((byte)rotation)
                .Append(printerFont.ConfigurationItem.CharacterHeightDots);

            return builder.ToArray();
        }
        #endregion

        #region Print Commands

        #region Tag Header
        /// <summary>
        /// Writes the label geometry commands q (print width), Q (length, gap and gap offset) and
        /// ZT or ZB (print orientation); all sizes are first converted to printer dots.
        /// </summary>
        protected override Boolean BuildHeader(
            TagTweakConfigurationItem tagTweakConfigurationItem,
            TagConfigurationItem tagConfigurationItem,
            TagMediaConfigurationItem mediaConfigurationItem,
            Decimal multiTagOffset,
            MemoryStream tagTemplate,
            out String error
        )
        {
            var printerDpi = PrinterDpi;
            // Media sizes and tweak overrides can use different units, so each gets its own
            // converter bound to the printer's DPI; tagTweakUnits stays null when there is no
            // tweak item.
            var tagMediaUnits = mediaConfigurationItem.Units.WithDpi(printerDpi);
            var tagTweakUnits = tagTweakConfigurationItem?.SizeOverrideUnits.WithDpi(printerDpi);
            var width = tagMediaUnits.ToDots(mediaConfigurationItem.Width);

            var length = tagMediaUnits.ToDots(mediaConfigurationItem.Length);
            var gap = tagMediaUnits.ToDots(mediaConfigurationItem.Gap);
            var gapOffset = tagMediaUnits.ToDots(mediaConfigurationItem.GapOffset);

            // A nonzero override replaces the media value and zero keeps it, so an override can
            // never force a size to 0.
            if (tagTweakConfigurationItem != null)
            {
                if (tagTweakConfigurationItem != null && tagTweakConfigurationItem.WidthOverride != 0)
                {
                    width = tagTweakUnits.ToDots(tagTweakConfigurationItem.WidthOverride);
                }
                if (tagTweakConfigurationItem.LengthOverride != 0)
                {
                    length = tagTweakUnits.ToDots(tagTweakConfigurationItem.LengthOverride);
                }
                if (tagTweakConfigurationItem.GapOverride != 0)
                {
                    gap = tagTweakUnits.ToDots(tagTweakConfigurationItem.GapOverride);
                }
                if (tagTweakConfigurationItem.GapOffsetOverride != 0)
                {
                    gapOffset = tagTweakUnits.ToDots(tagTweakConfigurationItem.GapOffsetOverride);
                }
            }

            // Print width is capped at MaxPrintWidth, converted with the media units: a 900-dot
            // label on a printer whose maximum converts to 832 dots gets q832.
            var printWidth = Math.Min(width, tagMediaUnits.ToDots(MaxPrintWidth));

            var printLength = length;
            // The gap is raised to at least 16 dots at 203 dpi and 18 dots at any other DPI; a
            // 10-dot gap on a 203 dpi printer becomes 16.
            var printGap = Math.Max(printerDpi == 203 ? 16 : 18, gap);
            var printOffset = gapOffset;

            _AppendCommand(tagTemplate, "q{0}", printWidth);

            // Example: length 406, gap 24 and offset 0 give Q406,24+0 for a gap and Q406,B24+0 for
            // a black mark; any other separator throws.
            switch (mediaConfigurationItem.Separator)
            {
                case MediaSeparator.Gap:
                    _AppendCommand(tagTemplate, "Q{0},{1}+{2}", printLength, printGap, printOffset);
                    break;

                case MediaSeparator.Blackmark:
                    _AppendCommand(tagTemplate, "Q{0},B{1}+{2}", printLength, printGap, printOffset);
                    break;

                default:
                    throw new NotSupportedException(
                        "Invalid Media Separator in Tag Media " + mediaConfigurationItem.Name
                    );
            }

            // Right-hand origins print with ZT, left-hand origins and unknown values with ZB.
            switch (tagConfigurationItem.OriginCorner)
            {
                case TagOriginCorner.TopRight:
                case TagOriginCorner.BottomRight:
                    _AppendCommand(tagTemplate, "ZT");
                    break;

                case TagOriginCorner.TopLeft:
                case TagOriginCorner.BottomLeft:
                default:
                    _AppendCommand(tagTemplate, "ZB");
                    break;
            }
            error = null;
            return true;
        }
        #endregion

        #region Tag Body
        /// <summary>
        /// Emits the image commands for one tag. TextField, TextBlockField and Code39Field items
        /// first look up their value in tagData by ValueName, using an empty string when the key is
        /// missing; unsupported command types throw NotSupportedException.
        /// </summary>
        protected override Boolean BuildBody(
            TagConfigurationItem tagConfigurationItem,
            TagMediaConfigurationItem mediaConfigurationItem,
            Decimal multiTagOffset,
            TagData tagData,
            MemoryStream tagTemplate,
            int xTweakDots,
            int yTweakDots,
            out String error
        )
        {
            // An empty command writes a lone CR LF between the header and the body.
            _AppendCommand(tagTemplate, "");

            // N clears the image buffer, so it goes out only for the first tag (offset 0); later
            // tags on the same label draw onto the existing image.
            if (multiTagOffset == 0)
            {
                _AppendCommand(tagTemplate, "N");
            }

            Decimal xOffset = 0;
            Decimal yOffset = 0;
            // The multi-tag offset moves along y for TopLeft and BottomRight origins and along x
            // for TopRight and BottomLeft ones; it stays in media units here and is converted by
            // the helpers.
            switch (tagConfigurationItem.OriginCorner)
            {
                case TagOriginCorner.BottomRight:
                case TagOriginCorner.TopLeft:
                    yOffset = multiTagOffset;
                    break;

                case TagOriginCorner.BottomLeft:
                case TagOriginCorner.TopRight:
                    xOffset = multiTagOffset;
                    break;
            }

            foreach (var printCommand in tagConfigurationItem.PrintCommands)
            {
                switch (printCommand.PrintCommandType)
                {
                    case TagPrintCommandType.Text:
                    case TagPrintCommandType.TextBlock:
                        _AppendTextBlockCommand(xOffset, yOffset, xTweakDots, yTweakDots, tagConfigurationItem, mediaConfigurationItem, tagTemplate, (TextBasedTagPrintCommandConfigurationItem)printCommand);
                        break;

                    case TagPrintCommandType.TextField:
                        var printCommandTextField = (TextFieldTagPrintCommandConfigurationItem)printCommand;

                        string printValue;
                        if (!tagData.FieldValues.TryGetValue(printCommandTextField.ValueName, out printValue))
                        {
                            printValue = String.Empty;
                        }
                        // The value is set on the item before layout, because the text helpers
                        // read the print value from the item.
                        printCommandTextField.SetPrintValue(printValue);
                        _AppendTextBlockCommand(xOffset, yOffset, xTweakDots, yTweakDots, tagConfigurationItem, mediaConfigurationItem, tagTemplate, (TextBasedTagPrintCommandConfigurationItem)printCommand);
                        break;

                    case TagPrintCommandType.TextBlockField:
                        var printCommandTextBlockField = (TextBlockFieldTagPrintCommandConfigurationItem)printCommand;

                        if (!tagData.FieldValues.TryGetValue(printCommandTextBlockField.ValueName, out printValue))
                        {
                            printValue = String.Empty;
                        }
                        printCommandTextBlockField.SetPrintValue(printValue);
                        _AppendTextBlockCommand(xOffset, yOffset, xTweakDots, yTweakDots, tagConfigurationItem, mediaConfigurationItem, tagTemplate, (TextBasedTagPrintCommandConfigurationItem)printCommand);
                        break;

                    case TagPrintCommandType.Code39:
                        var printCommandC39 = (Code39TagPrintCommandConfigurationItem)printCommand;

                        _AppendCode39Command(xOffset, yOffset, xTweakDots, yTweakDots, tagConfigurationItem, mediaConfigurationItem, tagTemplate, printCommandC39);
                        break;

                    case TagPrintCommandType.Code39Field:
                        var printCommandC39Field = (Code39FieldTagPrintCommandConfigurationItem)printCommand;

                        // Calculate Print Value
                        if (!tagData.FieldValues.TryGetValue(printCommandC39Field.ValueName, out printValue))
                        {
                            printValue = String.Empty;
                        }
                        printCommandC39Field.SetPrintValue(printValue);

                        _AppendCode39Command(xOffset, yOffset, xTweakDots, yTweakDots, tagConfigurationItem, mediaConfigurationItem, tagTemplate, printCommandC39Field);
                        break;

                    default:
                        throw new NotSupportedException(String.Format("Print Command Type '{0}' is not yet supported", printCommand.ToString()));
                }
            }
            error = null;
            return true;
        }
        #endregion

        #region Code 39 and BarCode
        /// <summary>
        /// Writes one EPL B command for a Code 39 barcode: x, y, the rotation code resolved against
        /// the origin corner, barcode type 3, narrow and wide bar widths, height in dots, N for no
        /// human-readable line, then the escaped data in quotes.
        /// </summary>
        private void _AppendCode39Command(
            Decimal xOffset,
            Decimal yOffset,
            Int32 xTweakDots,
            Int32 yTweakDots,
            TagConfigurationItem tagConfigurationItem,
            TagMediaConfigurationItem mediaConfigurationItem,
            MemoryStream tagTemplate,
            Code39BasedTagPrintCommandConfigurationItem printCommand
        )
        {
            // Item coordinates and media offsets may use different units, so each gets its own
            // DPI-bound converter.
            var tagUnits = tagConfigurationItem.Units.WithDpi(PrinterDpi);
            var mediaUnits = mediaConfigurationItem.Units.WithDpi(PrinterDpi);

            // Convert and collect X and Y position from print command to dots
            var x = tagUnits.ToDots(printCommand.X) + mediaUnits.ToDots(xOffset) + xTweakDots;
            // Each coordinate sums the item's own X or Y, the multi-tag offset and the per-printer
            // tweak, all in dots.
            var y = tagUnits.ToDots(printCommand.Y) + mediaUnits.ToDots(yOffset) + yTweakDots;

            // Translate to tag orientation
            Rotation baseRotation = tagConfigurationItem.OriginCorner.GetBaseRotation();

            // Example with a media length of 400 dots: x 50, y 30 becomes x 30, y 350.
            if (baseRotation == Rotation.Rotation090)
            {// If bottomRight oriented, mirror input values horizontally and flip y&x values.
                var mediaLengthDots = mediaUnits.ToDots(mediaConfigurationItem.Length);
                var originalX = x;
                x = y;
                y = mediaLengthDots - originalX;
            }

            // The item's bar widths are used only when both are nonzero and the small one is
            // strictly smaller; otherwise narrow falls back to BarWidthMultiplier and wide to
            // twice it, so a multiplier of 2 gives 2 and 4.
            Boolean narrow = (printCommand.SmallBarWidth == 0 || printCommand.LargeBarWidth == 0)
                             || !(printCommand.SmallBarWidth < printCommand.LargeBarWidth);
            // Construct command
            var commandBuilder = String.Format("B{0},{1},{2},{3},{4},{5},{6},{7},\"{8}\"",
                                               x,
                                               y,
                                               printCommand.Rotation.ActualRotation(baseRotation).EplValue(),
                                               "3",
                                               (narrow) ? printCommand.BarWidthMultiplier : printCommand.SmallBarWidth,
                                               (narrow) ? 2 * printCommand.BarWidthMultiplier : printCommand.LargeBarWidth,
                                               tagUnits.ToDots(printCommand.Height),
                                               "N",
                                               Regex.Replace(printCommand.PrintValue ?? string.Empty, eplEscapePattern, m => eplEscape[m.Value])
                                              );
            // Add Command to tagTemplate
            _AppendCommand(tagTemplate, commandBuilder);
        }

        /// <summary>
        /// Writes one EPL A command per visible line of a text item plus an optional X border;
        /// CalculateBlockXY supplies the block and text origins, and this method spreads the lines
        /// out from them.
        /// </summary>
        private void _AppendTextBlockCommand(
            Decimal xOffset,
            Decimal yOffset,
            Int32 xTweakDots,
            Int32 yTweakDots,
            TagConfigurationItem tagConfigurationItem,
            TagMediaConfigurationItem mediaConfigurationItem,
            MemoryStream tagTemplate,
            TextBasedTagPrintCommandConfigurationItem printCommand
        )
        {
            Rotation actualRotation;
            int xBlock;
            int yBlock;
            int xBlockText;
            int yBlockText;
            int blockWidth;
            int blockHeight;
            int lineOffset;

            CalculateBlockXY(xOffset,
                                yOffset,
                                printCommand,
                                tagConfigurationItem,
                                mediaConfigurationItem,
                                xTweakDots,
                                yTweakDots,
                                out actualRotation,
                                out xBlock,
                                out yBlock,
                                out xBlockText,
                                out yBlockText,
                                out blockWidth,
                                out blockHeight,
                                out lineOffset);

            // In Range Validation
            xBlock = Math.Max(0, xBlock);
            // Only the block corner is clamped to zero; xBlockText and yBlockText keep their
            // computed values, and the border starts from the clamped corner.
            yBlock = Math.Max(0, yBlock);

            var valueFragments = CreateValueFragments(tagConfigurationItem, printCommand);

            // Fragments beyond LineCount are dropped and fewer fragments print fewer lines; with
            // no fragments only the border, if any, is written.
            int lineCount = Math.Min(valueFragments.Count, printCommand.LineCount);

            for (int i = 0; i < lineCount; i++)
            {
                int xFragment, yFragment;

                // Line i sits i * lineOffset dots past the text origin along the stacking
                // direction; with lineOffset 30 the third line (i = 2) is 60 dots further.
                GetFragmentXY(actualRotation, xBlockText, yBlockText, blockWidth, blockHeight, lineOffset * i, out xFragment, out yFragment);

                var fragment = valueFragments[i];
                // AlignFragmentInBlock then adjusts this line's position, given the tag units,
                // rotation, item and fragment.
                AlignFragmentInBlock(tagConfigurationItem.Units, actualRotation, printCommand, fragment, ref xFragment, ref yFragment);

                // Each line is escaped on its own so quotes and backslashes in the data cannot end
                // the quoted field early.
                var eplFragment = Regex.Replace(fragment.Fragment, eplEscapePattern, m => eplEscape[m.Value]);
                // A fields: x, y, rotation code, font alias looked up from the font name, width
                // and height multipliers, N for normal rather than reverse printing, then the
                // quoted text.
                var commandBuilder = String.Format("A{0},{1},{2},{3},{4},{5},N,\"{6}\"",
                                    xFragment,
                                    yFragment,
                                    actualRotation.EplValue(),
                                    PrinterFonts.GetPrinterFontAliasName(printCommand.FontName),
                                    printCommand.FontWidthMultiplier,
                                    printCommand.FontHeightMultiplier,
                                    eplFragment);

                // Add Command to tagTemplate
                _AppendCommand(tagTemplate, commandBuilder);
            }

            // A border is drawn only for a positive thickness, as an X box from the block corner
            // to the opposite corner given by CalculateBorderCornerXY.
            if (printCommand.BorderThicknessDots > 0)
            {
                int xCorner, yCorner;
                CalculateBorderCornerXY(actualRotation, xBlock, yBlock, blockWidth, blockHeight, printCommand.PaddingXDots, printCommand.PaddingYDots, out xCorner, out yCorner);

                var commandBuilder = String.Format("X{0},{1},{2},{3},{4}",
                    xBlock,
                    yBlock,
                    printCommand.BorderThicknessDots,
                    xCorner,
                    yCorner
                    );

                // Add Command to tagTemplate
                _AppendCommand(tagTemplate, commandBuilder);
            }
        }

        /// <summary>
        /// Finds the corner opposite the block origin by adding the block size plus padding on both
        /// sides along the rotated axes. Example at 0 degrees: a block at 10,20 sized 100 by 40
        /// with padding 5 and 3 ends at 120,66. At 90 degrees the height runs along +x and the
        /// width along -y.
        /// </summary>
        protected void CalculateBorderCornerXY(Rotation actualRotation, Int32 xBlock, Int32 yBlock, Int32 blockWidth, Int32 blockHeight, Int32 paddingXDots, Int32 paddingYDots, out Int32 xCorner, out Int32 yCorner)
        {
            int paddingXDouble = 2 * paddingXDots;
            int paddingYDouble = 2 * paddingYDots;
            switch (actualRotation)
            {
                case Rotation.Rotation090:
                    xCorner = xBlock + blockHeight + paddingYDouble;
                    yCorner = yBlock - blockWidth - paddingXDouble;
                    break;

                case Rotation.Rotation270:
                    xCorner = xBlock - blockHeight - paddingYDouble;
                    yCorner = yBlock + blockWidth + paddingXDouble;
                    break;

                case Rotation.Rotation180:
                    xCorner = xBlock - blockWidth - paddingXDouble;
                    yCorner = yBlock - blockHeight - paddingYDouble;
                    break;

                case Rotation.Rotation000:
                default:
                    xCorner = xBlock + blockWidth + paddingXDouble;
                    yCorner = yBlock + blockHeight + paddingYDouble;
                    break;
            }
        }

        /// <summary>
        /// Moves a line's position by offset along the stacking direction: +y at 0 degrees, +x at
        /// 90, -y at 180 and -x at 270; the other coordinate stays at the text origin.
        /// </summary>
        protected void GetFragmentXY(Rotation actualRotation, Int32 xBlockText, Int32 yBlockText, Int32 blockWidth, Int32 blockHeight, Int32 offset, out Int32 xFragment, out Int32 yFragment)
        {
            switch (actualRotation)
            {
                case Rotation.Rotation270:
                    xFragment = xBlockText - offset;
                    yFragment = yBlockText;
                    break;

                case Rotation.Rotation180:
                    xFragment = xBlockText;
                    yFragment = yBlockText - offset;
                    break;

                case Rotation.Rotation090:
                    xFragment = xBlockText + offset;
                    yFragment = yBlockText;
                    break;

                case Rotation.Rotation000:
                default:
                    xFragment = xBlockText;
                    yFragment = yBlockText + offset;
                    break;
            }
        }

        /// <summary>
        /// Computes every dot value a text item needs. Line spacing and block height come from the
        /// font height times its height multiplier, and a BlockWidth of 0 is replaced by the
        /// measured width of the print value. The anchor gets the offset, tweak and 90-degree flip,
        /// and TranslateBlock then turns it into block and text origins.
        /// </summary>
        protected void CalculateBlockXY(Decimal xOffset, Decimal yOffset, TextBasedTagPrintCommandConfigurationItem printCommand, TagConfigurationItem tagConfigurationItem, TagMediaConfigurationItem mediaConfigurationItem, Int32 xTweakDots, Int32 yTweakDots, out Rotation actualRotation, out Int32 xBlock, out Int32 yBlock, out Int32 xBlockText, out Int32 yBlockText, out Int32 blockWidth, out Int32 blockHeight, out Int32 lineOffset)
        {
            var tagUnits = tagConfigurationItem.Units.WithDpi(PrinterDpi);
            var mediaUnits = mediaConfigurationItem.Units.WithDpi(PrinterDpi);
            
            var printerFont = PrinterFonts.GetPrinterFont(printCommand.FontName);
            lineOffset = printCommand.GetLineOffset(printerFont.HeightDots * printCommand.FontHeightMultiplier);
            blockHeight = printCommand.GetBlockHeight(printerFont.HeightDots * printCommand.FontHeightMultiplier);
            blockWidth = tagUnits.ToDots(printCommand.BlockWidth);

            if (blockWidth == 0) // if no width is provided, then we can analyze the data to determine the appropriate width
            {
                string fragment;
                // Measures the full PrintValue at the item's width multiplier.
                printerFont.GetStringWidthInDots(printCommand.PrintValue, printCommand.FontWidthMultiplier, out blockWidth, out fragment);
            }

            // Same anchor arithmetic as the barcode path: item position plus multi-tag offset plus
            // tweak, all in dots.
            var x = tagUnits.ToDots(printCommand.X) + mediaUnits.ToDots(xOffset) + xTweakDots;
            var y = tagUnits.ToDots(printCommand.Y) + mediaUnits.ToDots(yOffset) + yTweakDots;

            // Translate to tag orientation
            Rotation baseRotation = tagConfigurationItem.OriginCorner.GetBaseRotation();
            // Same 90-degree flip as for barcodes: with media length 400, x 50 and y 30 become 30
            // and 350.
            if (baseRotation == Rotation.Rotation090)
            {// If bottomRight oriented, mirror input values horizontally and flip y&x values.
                var mediaLengthDots = mediaUnits.ToDots(mediaConfigurationItem.Length);
                var originalX = x;
                x = y;
                y = mediaLengthDots - originalX;
            }
            // The item's rotation is resolved against the base rotation of the origin corner; this
            // final rotation drives every later layout step.
            actualRotation = printCommand.Rotation.ActualRotation(baseRotation);

            TranslateBlock(x, y, actualRotation, printCommand.XYLocation, blockWidth, blockHeight, printCommand.PaddingXDots, printCommand.PaddingYDots, out xBlock, out yBlock, out xBlockText, out yBlockText);
        }
        #endregion

        /// <summary>
        /// Dispatches on where the configured point sits on the block, treating unknown locations
        /// as TopLeft. Every variant returns the block corner, used for the border, and the text
        /// origin, which is that corner moved inward by the padding.
        /// </summary>
        protected virtual void TranslateBlock(Int32 xCommand, Int32 yCommand, Rotation actualRotation, XYLocation xyLocation, Int32 blockWidth, Int32 blockHeight, Int32 xPadding, Int32 yPadding, out Int32 xBlock, out Int32 yBlock, out Int32 xBlockText, out Int32 yBlockText)
        {
            switch (xyLocation)
            {
                case XYLocation.MiddleLeft:
                    TranslateMiddleLeft(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding, out xBlock, out yBlock, out xBlockText, out yBlockText);
                    break;

                case XYLocation.BottomLeft:
                    TranslateBottomLeft(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding, out xBlock, out yBlock, out xBlockText, out yBlockText);
                    break;

                case XYLocation.TopCenter:
                    TranslateTopCenter(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding, out xBlock, out yBlock, out xBlockText, out yBlockText);
                    break;

                case XYLocation.MiddleCenter:
                    TranslateMiddleCenter(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding, out xBlock, out yBlock, out xBlockText, out yBlockText);
                    break;

                case XYLocation.BottomCenter:
                    TranslateBottomCenter(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding, out xBlock, out yBlock, out xBlockText, out yBlockText);
                    break;

                case XYLocation.TopRight:
                    TranslateTopRight(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding, out xBlock, out yBlock, out xBlockText, out yBlockText);
                    break;

                case XYLocation.MiddleRight:
                    TranslateMiddleRight(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding, out xBlock, out yBlock, out xBlockText, out yBlockText);
                    break;

                case XYLocation.BottomRight:
                    TranslateBottomRight(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding, out xBlock, out yBlock, out xBlockText, out yBlockText);
                    break;

                case XYLocation.TopLeft:
                default:
                    TranslateTopLeft(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding, out xBlock, out yBlock, out xBlockText, out yBlockText);
                    break;
            }
        }

        /// <summary>
        /// The anchor is the block corner itself. Text starts one padding inside it along the
        /// rotated axes: at 90 degrees the y padding moves along +x and the x padding along -y.
        /// </summary>
        protected void TranslateTopLeft(Int32 xCommand, Int32 yCommand, Rotation actualRotation, Int32 blockWidth, Int32 blockHeight, Int32 xPadding, Int32 yPadding, out Int32 xBlock, out Int32 yBlock, out Int32 xBlockText, out Int32 yBlockText)
        {
            xBlock = xCommand;
            yBlock = yCommand;

            switch (actualRotation)
            {
                case Rotation.Rotation090:
                    xBlockText = xBlock + yPadding;
                    yBlockText = yBlock - xPadding;
                    break;

                case Rotation.Rotation270:
                    xBlockText = xBlock - yPadding;
                    yBlockText = yBlock + xPadding;
                    break;

                case Rotation.Rotation180:
                    xBlockText = xBlock - xPadding;
                    yBlockText = yBlock - yPadding;
                    break;

                case Rotation.Rotation000:
                default:
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        /// <summary>
        /// Moves the corner back by half the block height plus one padding across the line
        /// direction. Example at 0 degrees: y 100, height 40, y padding 2 give yBlock 78 and text y
        /// 80; integer division means a height of 41 also moves 20.
        /// </summary>
        protected void TranslateMiddleLeft(Int32 xCommand, Int32 yCommand, Rotation actualRotation, Int32 blockWidth, Int32 blockHeight, Int32 xPadding, Int32 yPadding, out Int32 xBlock, out Int32 yBlock, out Int32 xBlockText, out Int32 yBlockText)
        {
            switch (actualRotation)
            {
                case Rotation.Rotation090:
                    xBlock = xCommand - blockHeight / 2 - yPadding;
                    yBlock = yCommand;
                    xBlockText = xBlock + yPadding;
                    yBlockText = yBlock - xPadding;
                    break;

                case Rotation.Rotation270:
                    xBlock = xCommand + blockHeight / 2 + yPadding;
                    yBlock = yCommand;
                    xBlockText = xBlock - yPadding;
                    yBlockText = yBlock + xPadding;
                    break;

                case Rotation.Rotation180:
                    xBlock = xCommand;
                    yBlock = yCommand + blockHeight / 2 + yPadding;
                    xBlockText = xBlock - xPadding;
                    yBlockText = yBlock - yPadding;
                    break;

                case Rotation.Rotation000:
                default:
                    xBlock = xCommand;
                    yBlock = yCommand - blockHeight / 2 - yPadding;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        /// <summary>
        /// Moves the full height plus padding on both sides: at 0 degrees y 100, height 40 and
        /// padding 2 give yBlock 56 and text y 58.
        /// </summary>
        protected void TranslateBottomLeft(Int32 xCommand, Int32 yCommand, Rotation actualRotation, Int32 blockWidth, Int32 blockHeight, Int32 xPadding, Int32 yPadding, out Int32 xBlock, out Int32 yBlock, out Int32 xBlockText, out Int32 yBlockText)
        {
            switch (actualRotation)
            {
                case Rotation.Rotation090:
                    xBlock = xCommand - blockHeight - 2 * yPadding;
                    yBlock = yCommand;
                    xBlockText = xBlock + yPadding;
                    yBlockText = yBlock - xPadding;
                    break;

                case Rotation.Rotation270:
                    xBlock = xCommand + blockHeight + 2 * yPadding;
                    yBlock = yCommand;
                    xBlockText = xBlock - yPadding;
                    yBlockText = yBlock + xPadding;
                    break;

                case Rotation.Rotation180:
                    xBlock = xCommand;
                    yBlock = yCommand + blockHeight + 2 * yPadding;
                    xBlockText = xBlock - xPadding;
                    yBlockText = yBlock - yPadding;
                    break;

                case Rotation.Rotation000:
                default:
                    xBlock = xCommand;
                    yBlock = yCommand - blockHeight - 2 * yPadding;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        /// <summary>
        /// Centres along the width axis: at 0 degrees x 200, width 80 and x padding 4 give xBlock
        /// 156 and text x 160. At 90 degrees the same shift goes along +y, since the width runs
        /// along -y there.
        /// </summary>
        protected void TranslateTopCenter(Int32 xCommand, Int32 yCommand, Rotation actualRotation, Int32 blockWidth, Int32 blockHeight, Int32 xPadding, Int32 yPadding, out Int32 xBlock, out Int32 yBlock, out Int32 xBlockText, out Int32 yBlockText)
        {
            switch (actualRotation)
            {
                case Rotation.Rotation090:
                    xBlock = xCommand;
                    yBlock = yCommand + blockWidth / 2 + xPadding;
                    xBlockText = xBlock + yPadding;
                    yBlockText = yBlock - xPadding;
                    break;

                case Rotation.Rotation270:
                    xBlock = xCommand;
                    yBlock = yCommand - blockWidth / 2 - xPadding;
                    xBlockText = xBlock - yPadding;
                    yBlockText = yBlock + xPadding;
                    break;

                case Rotation.Rotation180:
                    xBlock = xCommand + blockWidth / 2 + xPadding;
                    yBlock = yCommand;
                    xBlockText = xBlock - xPadding;
                    yBlockText = yBlock - yPadding;
                    break;

                case Rotation.Rotation000:
                default:
                    xBlock = xCommand - blockWidth / 2 - xPadding;
                    yBlock = yCommand;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        /// <summary>
        /// Combines the TopCenter and MiddleLeft shifts: at 0 degrees an anchor of 200,100 with a
        /// block of 80 by 40 and padding 4 and 2 gives a corner of 156,78 and text at 160,80.
        /// </summary>
        protected void TranslateMiddleCenter(Int32 xCommand, Int32 yCommand, Rotation actualRotation, Int32 blockWidth, Int32 blockHeight, Int32 xPadding, Int32 yPadding, out Int32 xBlock, out Int32 yBlock, out Int32 xBlockText, out Int32 yBlockText)
        {
            switch (actualRotation)
            {
                case Rotation.Rotation090:
                    xBlock = xCommand - blockHeight / 2 - yPadding;
                    yBlock = yCommand + blockWidth / 2 + xPadding;
                    xBlockText = xBlock + yPadding;
                    yBlockText = yBlock - xPadding;
                    break;

                case Rotation.Rotation270:
                    xBlock = xCommand + blockHeight / 2 + yPadding;
                    yBlock = yCommand - blockWidth / 2 - xPadding;
                    xBlockText = xBlock - yPadding;
                    yBlockText = yBlock + xPadding;
                    break;

                case Rotation.Rotation180:
                    xBlock = xCommand + blockWidth / 2 + xPadding;
                    yBlock = yCommand + blockHeight / 2 + yPadding;
                    xBlockText = xBlock - xPadding;
                    yBlockText = yBlock - yPadding;
                    break;

                case Rotation.Rotation000:
                default:
                    xBlock = xCommand - blockWidth / 2 - xPadding;
                    yBlock = yCommand - blockHeight / 2 - yPadding;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        /// <summary>
        /// Half width plus one padding along the width axis and full height plus double padding
        /// along the height axis, as TopCenter and BottomLeft combined.
        /// </summary>
        protected void TranslateBottomCenter(Int32 xCommand, Int32 yCommand, Rotation actualRotation, Int32 blockWidth, Int32 blockHeight, Int32 xPadding, Int32 yPadding, out Int32 xBlock, out Int32 yBlock, out Int32 xBlockText, out Int32 yBlockText)
        {
            switch (actualRotation)
            {
                case Rotation.Rotation090:
                    xBlock = xCommand - blockHeight - 2 * yPadding;
                    yBlock = yCommand + blockWidth / 2 + xPadding;
                    xBlockText = xBlock + yPadding;
                    yBlockText = yBlock - xPadding;
                    break;

                case Rotation.Rotation270:
                    xBlock = xCommand + blockHeight + 2 * yPadding;
                    yBlock = yCommand - blockWidth / 2 - xPadding;
                    xBlockText = xBlock - yPadding;
                    yBlockText = yBlock + xPadding;
                    break;

                case Rotation.Rotation180:
                    xBlock = xCommand + blockWidth / 2 + xPadding;
                    yBlock = yCommand + blockHeight + 2 * yPadding;
                    xBlockText = xBlock - xPadding;
                    yBlockText = yBlock - yPadding;
                    break;

                case Rotation.Rotation000:
                default:
                    xBlock = xCommand - blockWidth / 2 - xPadding;
                    yBlock = yCommand - blockHeight - 2 * yPadding;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        /// <summary>
        /// Moves back a full width plus padding on both sides: at 0 degrees x 200, width 80 and
        /// padding 4 give xBlock 112 and text x 116.
        /// </summary>
        protected void TranslateTopRight(Int32 xCommand, Int32 yCommand, Rotation actualRotation, Int32 blockWidth, Int32 blockHeight, Int32 xPadding, Int32 yPadding, out Int32 xBlock, out Int32 yBlock, out Int32 xBlockText, out Int32 yBlockText)
        {
            switch (actualRotation)
            {
                case Rotation.Rotation090:
                    xBlock = xCommand;
                    yBlock = yCommand + blockWidth + 2 * xPadding;
                    xBlockText = xBlock + yPadding;
                    yBlockText = yBlock - xPadding;
                    break;

                case Rotation.Rotation270:
                    xBlock = xCommand;
                    yBlock = yCommand - blockWidth - 2 * xPadding;
                    xBlockText = xBlock - yPadding;
                    yBlockText = yBlock + xPadding;
                    break;

                case Rotation.Rotation180:
                    xBlock = xCommand + blockWidth + 2 * xPadding;
                    yBlock = yCommand;
                    xBlockText = xBlock - xPadding;
                    yBlockText = yBlock - yPadding;
                    break;

                case Rotation.Rotation000:
                default:
                    xBlock = xCommand - blockWidth - 2 * xPadding;
                    yBlock = yCommand;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        /// <summary>
        /// Full width plus double x padding along the width axis and half height plus one y padding
        /// along the height axis.
        /// </summary>
        protected void TranslateMiddleRight(Int32 xCommand, Int32 yCommand, Rotation actualRotation, Int32 blockWidth, Int32 blockHeight, Int32 xPadding, Int32 yPadding, out Int32 xBlock, out Int32 yBlock, out Int32 xBlockText, out Int32 yBlockText)
        {
            switch (actualRotation)
            {
                case Rotation.Rotation090:
                    xBlock = xCommand - blockHeight / 2 - yPadding;
                    yBlock = yCommand + blockWidth + 2 * xPadding;
                    xBlockText = xBlock + yPadding;
                    yBlockText = yBlock - xPadding;
                    break;

                case Rotation.Rotation270:
                    xBlock = xCommand + blockHeight / 2 + yPadding;
                    yBlock = yCommand - blockWidth - 2 * xPadding;
                    xBlockText = xBlock - yPadding;
                    yBlockText = yBlock + xPadding;
                    break;

                case Rotation.Rotation180:
                    xBlock = xCommand + blockWidth + 2 * xPadding;
                    yBlock = yCommand + blockHeight / 2 + yPadding;
                    xBlockText = xBlock - xPadding;
                    yBlockText = yBlock - yPadding;
                    break;

                case Rotation.Rotation000:
                default:
                    xBlock = xCommand - blockWidth - 2 * xPadding;
                    yBlock = yCommand - blockHeight / 2 - yPadding;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        /// <summary>
        /// Moves back the whole block with padding on every side, so the anchor is the far corner:
        /// at 0 degrees 200,100 with 80 by 40 and padding 4 and 2 gives 112,56.
        /// </summary>
        protected void TranslateBottomRight(Int32 xCommand, Int32 yCommand, Rotation actualRotation, Int32 blockWidth, Int32 blockHeight, Int32 xPadding, Int32 yPadding, out Int32 xBlock, out Int32 yBlock, out Int32 xBlockText, out Int32 yBlockText)
        {
            switch (actualRotation)
            {
                case Rotation.Rotation090:
                    xBlock = xCommand - blockHeight - 2 * yPadding;
                    yBlock = yCommand + blockWidth + 2 * xPadding;
                    xBlockText = xBlock + yPadding;
                    yBlockText = yBlock - xPadding;
                    break;

                case Rotation.Rotation270:
                    xBlock = xCommand + blockHeight + 2 * yPadding;
                    yBlock = yCommand - blockWidth - 2 * xPadding;
                    xBlockText = xBlock - yPadding;
                    yBlockText = yBlock + xPadding;
                    break;

                case Rotation.Rotation180:
                    xBlock = xCommand + blockWidth + 2 * xPadding;
                    yBlock = yCommand + blockHeight + 2 * yPadding;
                    xBlockText = xBlock - xPadding;
                    yBlockText = yBlock - yPadding;
                    break;

                case Rotation.Rotation000:
                default:
                    xBlock = xCommand - blockWidth - 2 * xPadding;
                    yBlock = yCommand - blockHeight - 2 * yPadding;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        #region Tag Footer

        /// <summary>
        /// Ends the label with P and the copy count, which prints the image; 3 copies give P3.
        /// </summary>
        protected override Boolean BuildFooter(
            TagConfigurationItem tagConfigurationItem,
            TagMediaConfigurationItem mediaConfigurationItem,
            MemoryStream tagTemplate,
            Int32 copies,
            out String error
        )
        {
            _AppendCommand(tagTemplate, "P" + copies.ToString());

            error = null;
            return true;
        }

        /// <summary>
        /// Formats with String.Format, so braces in format are placeholders. Calls passing only a
        /// string bind to the overload below instead, because C# prefers the non-params overload,
        /// which keeps braces in label text literal.
        /// </summary>
        private void _AppendCommand(MemoryStream builder, String format, params Object[] parameters)
        {
            String commandBuilder = String.Format(format, parameters);

            byte[] ASCIIBytesWithCRLF = Encoding.ASCII.GetBytes(commandBuilder);
            // A mismatch between character count and ASCII byte count is only logged; the bytes
            // are still appended.
            if (commandBuilder.Count() != ASCIIBytesWithCRLF.Length)
            {
                System.Console.WriteLine("PROBLEM COUNT: " + commandBuilder);
            }
            builder.Append(ASCIIBytesWithCRLF).Append(CR).Append(LF);
        }

        /// <summary>
        /// Appends the string as it is, with no formatting, followed by CR LF; an empty string
        /// yields just CR LF.
        /// </summary>
        private void _AppendCommand(MemoryStream builder, String value)
        {
            byte[] ASCIIBytes = Encoding.ASCII.GetBytes(value);
            if (value.Count() != ASCIIBytes.Length)
            {
                System.Console.WriteLine("PROBLEM COUNT: " + value);
            }
            builder.Append(ASCIIBytes).Append(CR).Append(LF);
        }

        #endregion

        #endregion

        #region Option and Status Generation Functions

        // Calculates the density value in a device independent manner, we default to 25, then scale it for the printer

        // 0-15 are valid density values
        private String _CalculateDensity(TagMediaConfigurationItem mediaConfigurationItem)
        {
            // Scales the media density onto 0 to 15: a Density equal to MaxDensity gives 15, and
            // results outside the range are clamped.
            var density = mediaConfigurationItem.Density * 15 / TagMediaConfigurationItem.MaxDensity;
            return Math.Min(Math.Max(0, density), 15).ToString();
        }

        /// <summary>
        /// Clamps the speed into the model's range and emits CR LF S n CR LF; with MinPrintSpeed 2
        /// and MaxPrintSpeed 5, a request of 7 gives S5 and a request of 1 gives S2.
        /// </summary>
        internal override byte[] BuildSelectSpeedCommand(int speed, TagPrinterModelConfigurationItem modelConfig)
        {
            //This takes the config and forces the speed in between the max and min speed as long as it isn't greater or less
            var s = Math.Max(Math.Min(modelConfig.MaxPrintSpeed, speed), modelConfig.MinPrintSpeed);

            char[] command = s.ToString().ToCharArray();
            // The digits are ASCII, so UTF-8 encoding gives one byte per digit.
            byte[] encodedBytes = System.Text.Encoding.UTF8.GetBytes(command);

            return new MemoryStream().Append(new byte[] { CR, LF, (byte)'S'}).Append(encodedBytes).Append(new byte[] { CR, LF }).ToArray();
        }

        internal override byte[] BuildSelectDensityCommand(int density, TagPrinterModelConfigurationItem modelConfig)
        {
            // Maps the requested density onto 0 to 15 the same way as _CalculateDensity, then
            // clamps and emits CR LF D n CR LF.
            var dens = density * 15 / TagMediaConfigurationItem.MaxDensity;

            char[] command = Math.Min(Math.Max(0, dens), 15).ToString().ToCharArray();
            byte[] encodedBytes = System.Text.Encoding.UTF8.GetBytes(command);

            return new MemoryStream().Append(new byte[] { CR, LF, (byte)'D'}).Append(encodedBytes).Append(new byte[] { CR, LF }).ToArray();
        }
        #endregion
    }
}

/*
 * Turns tag layouts, field values and font data into byte streams for a label printer that takes
 * CR LF terminated text commands, and reads the printer's status reply. BuildHeader, BuildBody and
 * BuildFooter each append commands to the same MemoryStream: media width, label length, gap and
 * orientation first, then one barcode or one text command per wrapped line plus an optional
 * border, then the copy count. Each position is converted from configured units to dots and
 * shifted by the multi-tag offset and tweak. For origin corners with a 90-degree base rotation, x
 * and y are swapped against the media length, and the anchor is then moved to the block corner
 * according to XYLocation and rotation. Status takes two calls on the same Connection:
 * GetStatusWrite sends the query, then GetStatusResult reads the reply and maps bits of its first
 * byte to status flags. A font download deletes the alias, then stores a header and each glyph's
 * header and raw data in character-set order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;
using BrisaLio.TPS.PrintServer.Connections;
using BrisaLio.TPS.PrintServer.Fonts;

namespace BrisaLio.TPS.PrintServer.TagPrinters
{
    /// <summary>
    /// Each override either writes into the MemoryStream it is handed or returns a fresh byte
    /// array. The instance data it relies on are the readonly byte prefixes, the escape table and
    /// the inherited Connection, PrinterDpi and PrinterFonts.
    /// </summary>
    public class SlcsTagPrinter : TagPrinter 
    {
        /// <summary>
        /// Every prefix here except Status begins with CR LF. When these are concatenated, each one
        /// therefore closes the command before it. Status ends with CR LF instead.
        /// </summary>
        private readonly byte[] DisableErrorReporting = { CR, LF, 0x55, 0x4E };
        private readonly byte[] DeleteFont = { CR, LF, 0x44, 0x44 };
        private readonly byte[] StoreFont = { CR, LF, 0x44, 0x54 };
        private readonly byte[] Status = { 0x5e, 0x63, 0x70, CR, LF };
        /// <summary>
        /// These are fixed single-value speed commands; BuildSelectSpeedCommand builds the same
        /// four leading bytes itself and appends any clamped speed value.
        /// </summary>
        private readonly byte[] SetSpeed2IPS = { CR, LF, 0x53, 0x53, 0x32 };
        private readonly byte[] SetSpeed3IPS = { CR, LF, 0x53, 0x53, 0x33 };
        private readonly byte[] SetSpeed4IPS = { CR, LF, 0x53, 0x53, 0x34 };
        private readonly byte[] SetSpeed5IPS = { CR, LF, 0x53, 0x53, 0x35 };

        /// <summary>
        /// The pattern matches exactly the two keys of eplEscape, so the lookup in the
        /// Regex.Replace lambdas always finds an entry; a new escaped character must be added to
        /// both together.
        /// </summary>
        private string eplEscapePattern = @"'|\\";
        private Dictionary<string, string> eplEscape = new Dictionary<string, string>
        {
            {"'", @"\'" },
            {@"\", @"\\" }
        };

        private const byte ACK = 0x06;
        private const byte NACK = 0x15;
        private const byte ESC = 0x1B;
        /// <summary>
        /// CR and LF end every command appended by _AppendCommand and open most of the byte
        /// prefixes above.
        /// </summary>
        private const  byte CR = 0x0D;
        private const byte LF = 0x0A;
        private const int NO_ERROR = -1;

        /// <summary>
        /// Only sends the status query; the reply is read later by GetStatusResult on the same
        /// Connection. Without a connection it returns Failure and writes nothing, and the detailed
        /// text from Write is discarded.
        /// </summary>
        public override PrintResult GetStatusWrite()
        {
            if (Connection == null)
            {
                return PrintResult.Failure; 
            }

            string detailedResult;
            return Write(Status, out detailedResult);
        }

        public override PrintResult GetStatusResult(out InternalPrinterStatus status)
        {
            // status is assigned before the connection check, so the caller receives an empty
            // status object on every return path, including Failure, Timeout and Error.
            status = new InternalPrinterStatus();

            if (Connection == null)
            {
                return PrintResult.Failure;
            }

            string detailedError;
            string message = string.Empty;
            var readBuffer = new byte[1024];
            int bytesRead = 0;
            // Reads the reply to the earlier status write into a 1024-byte buffer; bytesRead tells
            // _TranslateStatusSlcs how much of the buffer is valid.
            Connection.Result result = Connection.Read(readBuffer, 0, 5000, out bytesRead, out detailedError);

            // Written for every read, whatever the result, with the current thread's name.
            System.Console.WriteLine("Read: " + result.ToString() + " - " + Thread.CurrentThread.Name);

            // Only a successful read fills status; a timeout maps to Timeout and every other
            // connection result to Error, leaving status empty.
            switch (result)
            {
                case Connection.Result.TimeOut:
                    return PrintResult.Timeout;
                case Connection.Result.Success:
                    _TranslateStatusSlcs(readBuffer, bytesRead, ref status);
                    return PrintResult.Success;
                default:
                    return PrintResult.Error;
            }
        }

        /// <summary>
        /// Converts the printer result into a configuration status object 
        /// SPECIFIC to SLCS printers
        /// </summary>
        /// <param name="readBuffer"></param>
        /// <param name="byteCount"></param>
        /// <param name="internalStatus"></param>
        private void _TranslateStatusSlcs(byte[] readBuffer, int byteCount, ref InternalPrinterStatus internalStatus)
        {
            // An empty reply adds nothing, so the status stays as created, not even OK.
            if (byteCount < 1)
            {
                return;
            }

            // Only the first reply byte is decoded; any further bytes are ignored.
            byte statusByte = readBuffer[0];

            // A zero byte is the only case that yields OK. It returns before the bit tests, so OK
            // never appears together with another flag.
            if (statusByte == 0)
            {
                internalStatus += InternalPrinterStatus.StatusType.OK;
                return;
            }

            // Bits 2 to 7, as numbered by GetBit, each add one condition, and several can be set
            // at once. Bits 0 and 1 are not tested, so a non-zero byte with only those bits set
            // leaves the status empty.
            if (statusByte.GetBit(2))
            {
                internalStatus += InternalPrinterStatus.StatusType.PaperJammedOrSensor;
            }
            if (statusByte.GetBit(3))
            {
                internalStatus += InternalPrinterStatus.StatusType.PaperOut;
            }
            if (statusByte.GetBit(4))
            {
                internalStatus += InternalPrinterStatus.StatusType.Pause;
            }
            if (statusByte.GetBit(5))
            {
                internalStatus += InternalPrinterStatus.StatusType.CoverOpen;
            }
            if (statusByte.GetBit(6))
            {
                internalStatus += InternalPrinterStatus.StatusType.Printing;
            }
            if (statusByte.GetBit(7))
            {
                internalStatus += InternalPrinterStatus.StatusType.Reset;
            }
        }

        public override byte[] InitializeCommand
        {
            get
            {
                // A new stream is built on every get, so each caller gets its own array: the
                // error-reporting command, then the delete-font prefix (whose leading CR LF closes
                // the first command) and a fixed argument ending in CR LF.
                var writeBuffer = new MemoryStream().Append(DisableErrorReporting).Append(DeleteFont).Append(new byte[]{0x27, 0x2A, 0x27, CR, LF});
                return writeBuffer.ToArray();
            }
        }

        public override byte[] PingCommand
        {
            get
            {
                // The ping is a bare line ending with no command text.
                return Encoding.ASCII.GetBytes("\r\n");
            }
        }

        /// <summary>
        /// These command properties encode fixed ASCII text into a new array on each access, each
        /// ending in CR LF.
        /// </summary>
        public override byte[] AutoSenseCommand
        {
            get
            {
                return Encoding.ASCII.GetBytes("xa\r\n");
            }
        }

        public override byte[] ResetPrinterCommand
        {
            get
            {
                return Encoding.ASCII.GetBytes("^@\r\n");
            }
        }

        public override byte[] FactoryResetPrinterCommand
        {
            get
            {
                return Encoding.ASCII.GetBytes("^default\r\n");
            }
        }


        protected override byte[] BuildDeleteAllPrinterFontsCommand()
        {
            // The whole command, including its leading and trailing CR LF, is one ASCII literal,
            // with an asterisk between single quotes where a single alias would go.
            return Encoding.ASCII.GetBytes("\r\nDD\'*\'\r\n");
        }


        protected override byte[] BuildDeletePrinterFontCommand(PrinterFont font)
        {
            // The alias is upper-cased here, in the download header and in the text commands of
            // _AppendTextBlockCommand. All three therefore name the same printer font whatever
            // case the configuration uses.
            var aliasName = font.PrinterFontAliasName.ToUpper();
            byte[] aliasBytes = new MemoryStream()
                .Append(0x27)  // literal char
                .Append(Encoding.ASCII.GetBytes(aliasName))
                .Append(0x27) // literal char
                .ToArray();


            // Nothing follows the closing alias byte; the DeleteFont prefix supplies the CR LF
            // that separates this command from the one before it.
            return new MemoryStream().Append(DeleteFont).Append(aliasBytes).ToArray();
        }

        protected override byte[] BuildDownloadPrinterFontCommand(PrinterFont font)
        {                       
            // The stream holds the download header, then each glyph's SLCS header followed by its
            // raw data, so the printer receives glyphs in the order of the configured character
            // set.
            var streaming = new MemoryStream();
            streaming.Append(_BuildPrinterFontDownloadCommandHeader(font, font.CharacterRotation));
            FontConfigurationItem fontconfig = font.ConfigurationItem;
            var characterSet = fontconfig.CharacterSet;
            // GetGlyph is called once per character in set order; an empty set sends only the
            // header and the closing CR LF.
            for (int i = 0; i < characterSet.Length; i++)
            {
                char c = characterSet[i];
                var glyph = font.GetGlyph(c);
                streaming.Append(glyph.GlyphHeaderSlcs());
                streaming.Append(glyph.DataRaw);
            }

            // CR LF ends the glyph data.
            streaming.Append(CR);
            streaming.Append(LF);

            // When the finished length is an exact multiple of 64, a second CR LF is added. For
            // example, 128 bytes become 130, while 129 bytes stay as they are.
            if ((streaming.Length % 64 == 0))
            {
                streaming.Append(CR);
                streaming.Append(LF);
            }

            return streaming.ToArray();
        }

        private byte[] _Build90DegreeGlyphData(FontConfigurationItem fontConfigurationItem, GlyphConfigurationItem glyph)
        {
            // Joins the rows of glyph.Data90 end to end in enumeration order; with no rows the
            // result is an empty array.
            var streaming = new MemoryStream();
            foreach (byte[] row in glyph.Data90)
            {
                streaming.Append(row);
            }
            return streaming.ToArray();
        }

        private byte[] _BuildPrinterFontDownloadCommandHeader(PrinterFont printerFont, int rotation)
        {
            // literal quotes wrap
            var aliasName = printerFont.PrinterFontAliasName.ToUpper();

            // The rotation argument appears only in this console line; it does not change the
            // bytes returned.
            System.Console.Write(
                "CREATING FONT: [Alias: "
                + aliasName
                + "]: "
                + printerFont.FontName
                + "(Rotation: "
                + rotation.ToString()
                + ") (Height: "
                + printerFont.HeightDots.ToString()
                + " dots) "
                + printerFont.ConfigurationItem.CharacterSet.Length.ToString()
                + " characters in the font set\"\n\t");

            byte[] aliasBytes = Encoding.ASCII.GetBytes(aliasName);
            // The alias bytes between the two literal bytes are built once and used twice: after
            // the delete prefix and at the end of the store command.
            var aliasCommandBytes = new MemoryStream().Append(0x27).Append(aliasBytes).Append(0x27).ToArray();
            // Deleting the alias before storing it means a download replaces any font already held
            // under that name. The character count is cast to one byte, so only its low eight bits
            // are sent in the default unchecked context; a 300-character set would go out as 44.
            var buildDownloadPreCommand = new MemoryStream()
                .Append(DeleteFont)
                .Append(aliasCommandBytes)
                .Append(StoreFont)
                .Append((byte)printerFont.ConfigurationItem.CharacterSet.Length)
                .Append(printerFont.ConfigurationItem.CharacterHeightDots)
                .Append(aliasCommandBytes);            

            return buildDownloadPreCommand.ToArray();
        }

        protected override bool BuildHeader(TagTweakConfigurationItem tagTweakConfigurationItem, TagConfigurationItem tagConfigurationItem, TagMediaConfigurationItem mediaConfigurationItem, decimal multiTagOffset, MemoryStream tagTemplate, out string error)
        {
            // An empty command writes a lone CR LF ahead of the header commands.
            _AppendCommand(tagTemplate, "");

            _AppendCommand(tagTemplate, "CB"); //clear history
            // Media sizes are converted from the media's own units at the printer's dpi; tag-unit
            // values are converted separately, per command, in the body.
            var unitConvert = mediaConfigurationItem.Units.WithDpi(PrinterDpi);
            int width = unitConvert.ToDots(mediaConfigurationItem.Width) ;
            int length = unitConvert.ToDots(mediaConfigurationItem.Length);
            // The gap is never sent below 16 dots at 203 dpi or 18 dots at any other dpi. A gap
            // that converts to 10 dots at 203 dpi goes out as 16; one that converts to 24 stays
            // 24.
            int gap = System.Math.Max(PrinterDpi == 203 ? 16 : 18, unitConvert.ToDots(mediaConfigurationItem.Gap));
            int gapOffset = unitConvert.ToDots(mediaConfigurationItem.GapOffset);

            _AppendCommand(tagTemplate, "SW{0}", width);

            // set label size:  Length, Gap, [G]ap or [B]lack mark sensor, and offset 
            switch (mediaConfigurationItem.Separator)
            {
                case MediaSeparator.Gap:
                    _AppendCommand(tagTemplate, "SL{0},{1},G,{2}", length, gap, gapOffset);
                    break;
                case MediaSeparator.BlackMark:
                    _AppendCommand(tagTemplate, "SL{0},{1},B,{2}", length, gap, gapOffset);
                    break;
                // Any other separator throws instead of returning false, so the exception reaches
                // the caller and nothing is reported through error.
                default:
                    throw new NotSupportedException("Invalid Media Separator in Tag Media " + mediaConfigurationItem.Name);
            }

            _AppendCommand(tagTemplate, "SB1"); // landscape

            // Both XHigh origin corners select SOT; the XLow corners and any other value fall
            // through to SOB.
            switch (tagConfigurationItem.OriginCorner)
            {
                case TagOriginCorner.XHighYLow:
                case TagOriginCorner.XHighYHigh:                    
                    _AppendCommand(tagTemplate, "SOT");
                    break;
                default:
                    _AppendCommand(tagTemplate, "SOB");
                    break;
            }
            
            // The header never fails through its return value; whenever it completes it reports
            // true with a null error.
            error = null;
            return true;
        }

        protected override bool BuildBody(TagConfigurationItem tagConfigurationItem, TagMediaConfigurationItem mediaConfigurationItem, decimal multiTagOffset, TagData tagData, MemoryStream tagTemplate, int xTweakDots, int yTweakDots, out string error)
        {
            // The offsets stay in media units here; the helpers convert them to dots for each
            // command.
            decimal xOffset = 0, yOffset = 0;
            // Multi-tag offsets move along y for the two corners with a base rotation of 90 degrees
            // (their y runs across the print head) and along x for the other two. An unknown
            // corner gets no offset.
            switch (tagConfigurationItem.OriginCorner)
            {
                case TagOriginCorner.XLowYLow:
                    yOffset = multiTagOffset; 
                    break;
                case TagOriginCorner.XHighYLow:
                    xOffset = multiTagOffset;
                    break;
                case TagOriginCorner.XHighYHigh:
                    yOffset = multiTagOffset;
                    break;
                case TagOriginCorner.XLowYHigh:
                    xOffset = multiTagOffset;
                    break;
                default:
                    break;
            }

            // Text and TextBlock render their configured value as it is. The field variants first
            // copy a value from tagData into the command. Both Code39 variants render a barcode
            // and then continue past the shared text-block call at the end of the loop.
            foreach (TagPrintCommandConfigurationItem printCommand in tagConfigurationItem.PrintCommands)
            {
                string printValue;
                switch (printCommand.PrintCommandType)
                {
                    case TagPrintCommandType.Text:
                    case TagPrintCommandType.TextBlock:
                        break;
                    case TagPrintCommandType.TextField:
                        var textFieldPrintCommand = (TextFieldTagPrintCommandConfigurationItem) printCommand;
                        // A field name missing from tagData prints as an empty string rather than
                        // failing the tag.
                        if (!(tagData.FieldValues.TryGetValue(textFieldPrintCommand.ValueName, out printValue)))
                        {
                            printValue = string.Empty;
                        }

                        // The value is stored on the command because the helpers receive only the
                        // command, not tagData. CalculateBlockXY reads it back from PrintValue
                        // when it measures a zero block width.
                        textFieldPrintCommand.SetPrintValue(printValue);
                        break;
                    case TagPrintCommandType.Code39Field:
                        var code39FieldPrintCommand = (Code39FieldTagPrintCommandConfigurationItem) printCommand;
                        if (!(tagData.FieldValues.TryGetValue(code39FieldPrintCommand.ValueName, out printValue)))
                        {
                            printValue = string.Empty;
                        }

                        code39FieldPrintCommand.SetPrintValue(printValue);
                        _AppendCode39Command(xOffset, yOffset, xTweakDots, yTweakDots, tagConfigurationItem,
                            mediaConfigurationItem, tagTemplate, code39FieldPrintCommand);
                        // continue skips the text-block call at the end of the loop, which is only
                        // for text commands.
                        continue;
                    case TagPrintCommandType.Code39:
                        var code39PrintCommand = (Code39TagPrintCommandConfigurationItem) printCommand;
                        _AppendCode39Command(xOffset, yOffset, xTweakDots, yTweakDots, tagConfigurationItem,
                            mediaConfigurationItem, tagTemplate, code39PrintCommand);
                        continue;
                    case TagPrintCommandType.TextBlockField:
                        var textBlockFieldPrintCommand = (TextBlockFieldTagPrintCommandConfigurationItem) printCommand;
                        if (!(tagData.FieldValues.TryGetValue(textBlockFieldPrintCommand.ValueName, out printValue)))
                        {
                            printValue = string.Empty;
                        }

                        textBlockFieldPrintCommand.SetPrintValue(printValue);
                        break;
                    // Any other type stops the body with NotSupportedException; commands already
                    // written to tagTemplate stay there.
                    default:
                        throw new NotSupportedException(string.Format("Print Command Type '{0}' is not yet supported", printCommand.ToString()));
                }



                // Reached only by the four text cases, each cast to the text-based base type.
                _AppendTextBlockCommand(xOffset, yOffset, xTweakDots, yTweakDots, tagConfigurationItem, mediaConfigurationItem, 
                    tagTemplate, (TextBasedTagPrintCommandConfigurationItem) printCommand );
            }


            // As with the header, a failure is signalled only by an exception, never by a false
            // return.
            error = null;

            return true;
        }

        private void _AppendCode39Command(decimal xOffset, decimal yOffset, int xTweakDots, int yTweakDots,
            TagConfigurationItem tagConfigurationItem, TagMediaConfigurationItem mediaConfigurationItem,
            MemoryStream tagTemplate, Code39BasedTagPrintCommandConfigurationItem printCommand)
        {
            // Position and height are in tag units, the multi-tag offset is in media units, both
            // converted at the printer's dpi, and the tweak is already in dots.
            var tagUnitsMethods  = tagConfigurationItem.Units.WithDpi(PrinterDpi);
            var mediaUnitsMethods = mediaConfigurationItem.Units.WithDpi(PrinterDpi);
            int xDots = tagUnitsMethods.ToDots(printCommand.X) + mediaUnitsMethods.ToDots(xOffset) + xTweakDots;
            int yDots = tagUnitsMethods.ToDots(printCommand.Y) + mediaUnitsMethods.ToDots(yOffset) + yTweakDots;

            var rotation = TagOriginCornerHelper.GetBaseRotation(tagConfigurationItem.OriginCorner);
            // For an origin corner whose base rotation is 90 degrees, the axes are swapped and y
            // is measured back from the media length. For example, x 100 and y 40 on a 600-dot
            // label become x 40 and y 500.
            if (rotation == Rotation.Rotation90)
            {
                int lengthDots = mediaUnitsMethods.ToDots(mediaConfigurationItem.Length);
                int temp = xDots;
                xDots = yDots;
                yDots = lengthDots - temp;
            }

            // Explicit bar widths are used only when both are non-zero and the narrow one is
            // strictly smaller. Otherwise narrow is the multiplier and wide is twice it, so small
            // 3 and large 2 with multiplier 2 send 2 and 4.
            bool useMultiplierAsBarWidth = printCommand.SmallBarWidth == 0 || printCommand.LargeBarWidth == 0 || !(printCommand.SmallBarWidth < printCommand.LargeBarWidth);
            // The data field goes inside single quotes after escaping: a null PrintValue prints as
            // empty quotes, a quote gains a leading backslash and a backslash is doubled, so AB'C
            // is sent as AB\'C.
            string cmd =
                string.Format(
                    "B1{0},{1},1,{2},{3},{4},{5},0,\'{6}\'",
                    xDots, 
                    yDots,
                    useMultiplierAsBarWidth ? printCommand.BarWidthMultiplier : printCommand.SmallBarWidth,
                    useMultiplierAsBarWidth ? 2 * printCommand.BarWidthMultiplier : printCommand.LargeBarWidth,
                    tagUnitsMethods.ToDots(printCommand.Height),
                    printCommand.Rotation.ActualRotation(rotation).EplValue(), 
                    Regex.Replace(printCommand.PrintValue ?? string.Empty, eplEscapePattern, m => this.eplEscape[m.Value])
                    );

            // With two arguments this binds to the non-params overload, so braces in the barcode
            // data are never read as format placeholders.
            _AppendCommand(tagTemplate, cmd);
        }

        private void _AppendTextBlockCommand(decimal xOffset, decimal yOffset, int xTweakDots, int yTweakDots,
            TagConfigurationItem tagConfigurationItem, TagMediaConfigurationItem mediaConfigurationItem, MemoryStream tagTemplate, 
            TextBasedTagPrintCommandConfigurationItem printCommand)
        {
            // CalculateBlockXY fills every out value below in one call; the fragment loop and the
            // border both depend on them.
            Rotation actualRotation;
            int xBlock;
            int yBlock;
            int xBlockText;
            int yBlockText;
            int blockWidth;
            int blockHeight;
            int lineOffset;
            CalculateBlockXY(xOffset, yOffset, printCommand, tagConfigurationItem, mediaConfigurationItem, xTweakDots, yTweakDots,
                out actualRotation, out xBlock, out yBlock, out xBlockText, out yBlockText, out blockWidth, out blockHeight,
                out lineOffset);

            // limit drops fragments beyond LineCount, so extra wrapped lines are not printed. A
            // LineCount of zero prints no text, though a border can still be drawn.
            var fragments = CreateValueFragments(tagConfigurationItem, printCommand);
            int limit = System.Math.Min(fragments.Count, printCommand.LineCount);

            for (int fragmentIndex = 0; fragmentIndex < limit; fragmentIndex++)
            {
                // thiss needs to be recalculated based on the offset
                int xFragment;
                int yFragment;
                GetFragmentXY(actualRotation, xBlockText, yBlockText, blockWidth, blockHeight, 
                    lineOffset * fragmentIndex,
                    out xFragment, out yFragment);

                var fragment = fragments[fragmentIndex];
                // The per-line point is passed by ref to AlignFragmentInBlock, which may move it
                // for this fragment only; it is computed afresh on the next iteration.
                AlignFragmentInBlock(tagConfigurationItem.Units, actualRotation, printCommand, fragment, ref xFragment, ref yFragment);

                // escape single quotes or backslashes
                string fragmentString = Regex.Replace(fragment.Fragment, eplEscapePattern, m => this.eplEscape[m.Value]);

                // The font alias is upper-cased to match the alias used at download. Character
                // spacing comes from the font's configuration and the rotation code from the
                // combined rotation, and the escaped fragment goes in quotes. The string is fully
                // formatted here and not formatted again by _AppendCommand.
                var tText = string.Format("T{0},{1},{2},{3},{4},{5},{6},N,N,F,\'{7}\'", xFragment, yFragment,
                    PrinterFonts.GetPrinterFontAliasName(printCommand.FontName).ToUpper(), printCommand.FontWidthMultiplier,
                    printCommand.FontHeightMultiplier,
                    PrinterFonts.GetPrinterFont(printCommand.FontName).ConfigurationItem.DotsBetweenCharacters, 
                    actualRotation.EplValue() ,                    
                    fragmentString
                    );

                _AppendCommand(tagTemplate, tText);
            }

            // A border is drawn only for a positive thickness. It runs from the block corner, not
            // the padded text point, to the opposite corner from CalculateBorderCornerXY.
            if (printCommand.BorderThicknessDots > 0)
            {
                int xBorderUpperRight;
                int yBorderUpperRight;
                CalculateBorderCornerXY(actualRotation, xBlock, yBlock, blockWidth, blockHeight,
                    printCommand.PaddingXDots, printCommand.PaddingYDots, 
                    out xBorderUpperRight, out yBorderUpperRight);

                string borderText = string.Format("BD{0},{1},{2},{3},{4}", xBlock, yBlock, printCommand.BorderThicknessDots,
                    xBorderUpperRight, yBorderUpperRight);

                _AppendCommand(tagTemplate, borderText);
            }
        }

        /// <summary>
        /// Calculates the upper right corner of the border that is drawn around the box
        /// </summary>
        /// <param name="actualRotation"></param>
        /// <param name="xBlock"></param>
        /// <param name="yBlock"></param>
        /// <param name="blockWidth"></param>
        /// <param name="blockHeight"></param>
        /// <param name="paddingXDots"></param>
        /// <param name="paddingYDots"></param>
        /// <param name="xCorner"></param>
        /// <param name="yCorner"></param>
        protected void CalculateBorderCornerXY(Rotation actualRotation,  int xBlock, int yBlock, int blockWidth, int blockHeight, 
            int paddingXDots, int paddingYDots, out int xCorner, out int yCorner)
        {
            // The border encloses the block plus padding on both sides. Unrotated, a block corner
            // of 100,50 with width 200, height 30 and padding 5 and 4 gives a corner of 310,88. At
            // 90 degrees the width runs toward smaller y and the height toward larger x; 270 and
            // 180 reverse those directions.
            var doublePaddingX = 2*paddingXDots;
            var doublePaddingY = 2*paddingYDots;
            switch (actualRotation)
            {
                case Rotation.Rotation90:
                    xCorner = xBlock + blockHeight + doublePaddingY;
                    yCorner = yBlock - blockWidth - doublePaddingX;
                    break;
                case Rotation.Rotation270:
                    xCorner = xBlock - blockHeight - doublePaddingY;
                    yCorner = yBlock + blockWidth + doublePaddingX;
                    break;
                case Rotation.Rotation180:
                    xCorner = xBlock - blockWidth - doublePaddingX;
                    yCorner = yBlock - blockHeight - doublePaddingY;
                    break;
                default:
                    xCorner = xBlock + blockWidth + doublePaddingX;
                    yCorner = yBlock + blockHeight + doublePaddingY;
                    break;
            }
        }

        /// <summary>
        /// calculates the xy for the first line of text based on the offset.  The offset is the difference between two lines
        /// </summary>
        /// <param name="actualRotation"></param>
        /// <param name="xBlockText"></param>
        /// <param name="yBlockText"></param>
        /// <param name="blockWidth"></param>
        /// <param name="blockHeight"></param>
        /// <param name="offset">offset for non-first lines of text</param>
        /// <param name="xFragment"></param>
        /// <param name="yFragment"></param>
        protected void GetFragmentXY(Rotation actualRotation, int xBlockText, int yBlockText, int blockWidth, int blockHeight,
            int offset, out int xFragment, out int yFragment)
        {
            // Lines advance along the rotated downward axis: +y unrotated, +x at 90, -y at 180 and
            // -x at 270. With lineOffset 24, the third line (index 2) gets an offset of 48, so
            // unrotated it sits 48 dots below the first.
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
                case Rotation.Rotation90:
                    xFragment = xBlockText + offset;
                    yFragment = yBlockText;
                    break;
                default:
                    xFragment = xBlockText;
                    yFragment = yBlockText + offset;
                    break;
            }
        }

        /// <summary>
        /// based on the configuration (for tag, media), calculates variables like actualRotation, block XY, blockWidth, blockHeight,
        /// lineOffset
        /// </summary>
        /// <param name="xOffset"></param>
        /// <param name="yOffset"></param>
        /// <param name="printCommand"></param>
        /// <param name="tagConfigurationItem"></param>
        /// <param name="mediaConfigurationItem"></param>
        /// <param name="xTweakDots"></param>
        /// <param name="yTweakDots"></param>
        /// <param name="actualRotation"></param>
        /// <param name="xBlock"></param>
        /// <param name="yBlock"></param>
        /// <param name="xBlockText"></param>
        /// <param name="yBlockText"></param>
        /// <param name="blockWidth"></param>
        /// <param name="blockHeight"></param>
        /// <param name="lineOffset"></param>
        protected void CalculateBlockXY(decimal xOffset, decimal yOffset, TextBasedTagPrintCommandConfigurationItem printCommand,
            TagConfigurationItem tagConfigurationItem, TagMediaConfigurationItem mediaConfigurationItem, int xTweakDots, int yTweakDots,
            out Rotation actualRotation, out int xBlock, out int yBlock, out int xBlockText, out int yBlockText,
            out int blockWidth, out int blockHeight,
             out int lineOffset)
        {
            var tagUnitsMethods = tagConfigurationItem.Units.WithDpi(PrinterDpi);
            var mediaUnitsMethods = mediaConfigurationItem.Units.WithDpi(PrinterDpi);
            PrinterFont printerFont = PrinterFonts.GetPrinterFont(printCommand.FontName);
            // Line spacing and block height both come from the font height times the height
            // multiplier; a 24-dot font at multiplier 2 passes 48.
            lineOffset = printCommand.GetLineOffset(printerFont.HeightDots * printCommand.FontHeightMultiplier);
            blockHeight = printCommand.GetBlockHeight(printerFont.HeightDots*printCommand.FontHeightMultiplier);
            blockWidth = tagUnitsMethods.ToDots(printCommand.BlockWidth);
            // The measurement covers the whole PrintValue at the width multiplier and discards the
            // overflow output, so for field commands it depends on BuildBody having set the value
            // first.
            if (blockWidth == 0)
            {
                // if block width is zero, user wants to print a block the length of the text
                string overflow;                
                printerFont.GetStringWidthInDots(printCommand.PrintValue, printCommand.FontWidthMultiplier, out blockWidth, out overflow);
            }
            // This is the same conversion and 90-degree swap as in _AppendCode39Command; change
            // both together so barcodes and text keep the same placement.
            int xDots = tagUnitsMethods.ToDots(printCommand.X) + mediaUnitsMethods.ToDots(xOffset) + xTweakDots;
            int yDots = tagUnitsMethods.ToDots(printCommand.Y) + mediaUnitsMethods.ToDots(yOffset) + yTweakDots;

            var rotation = TagOriginCornerHelper.GetBaseRotation(tagConfigurationItem.OriginCorner);
            if (rotation == Rotation.Rotation90)
            {
                int lengthDots = mediaUnitsMethods.ToDots(mediaConfigurationItem.Length);
                int temp = xDots;
                xDots = yDots;
                yDots = lengthDots - temp;
            }

            // The command's rotation is combined with the origin corner's base rotation. That
            // combined value drives the anchor translation, the line direction, the border corner
            // and the printer's rotation code.
            actualRotation = printCommand.Rotation.ActualRotation(rotation);
            TranslateBlock(xDots, yDots, actualRotation, printCommand.XYLocation, blockWidth, blockHeight,
                printCommand.PaddingXDots, printCommand.PaddingYDots, out xBlock, out yBlock, out xBlockText, out yBlockText);
        }        

        /// <summary>
        /// Depending on what the user passed as a specific command, 
        /// translate the x, y that he specified into 
        /// an additional xText, yText that represent where the text inside the block would reside.  This would be,
        /// for example, after padding is taken into account relative to the xy location (top, middle, bottom, left,
        /// right, etc.
        /// </summary>
        /// <param name="xCommand"></param>
        /// <param name="yCommand"></param>
        /// <param name="actualRotation"></param>
        /// <param name="xyLocation"></param>
        /// <param name="blockWidth"></param>
        /// <param name="blockHeight"></param>
        /// <param name="xPadding"></param>
        /// <param name="yPadding"></param>
        /// <param name="xBlock"></param>
        /// <param name="yBlock"></param>
        /// <param name="xBlockText"></param>
        /// <param name="yBlockText"></param>
        protected virtual void TranslateBlock(int xCommand, int yCommand, Rotation actualRotation, XYLocation xyLocation, 
            int blockWidth, int blockHeight, 
            int xPadding, int yPadding,
            out int xBlock, out int yBlock, out int xBlockText, out int yBlockText)
        {
            // Each location maps the configured anchor back to the block corner the printer draws
            // from. The default branch also catches any XYLocation value not listed, which then
            // behaves as TopLeft. A subclass may override this mapping.
            switch (xyLocation)
            {
                case XYLocation.MiddleLeft:
                    TranslateMiddleLeft(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding,
                        out xBlock, out yBlock, out xBlockText, out yBlockText);
                    break;
                case XYLocation.BottomLeft:
                    TranslateBottomLeft(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding,
                        out xBlock,
                        out yBlock, out xBlockText, out yBlockText);
                    break;
                case XYLocation.TopCenter:
                    TranslateTopCenter(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding,
                        out xBlock,
                        out yBlock, out xBlockText, out yBlockText);
                    break;
                case XYLocation.MiddleCenter:
                    TranslateMiddleCenter(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding,
                        out xBlock,
                        out yBlock, out xBlockText, out yBlockText);
                    break;
                case XYLocation.BottomCenter:
                    TranslateBottomCenter(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding,
                        out xBlock,
                        out yBlock, out xBlockText, out yBlockText);
                    break;
                case XYLocation.TopRight:
                    TranslateTopRight(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding,
                        out xBlock,
                        out yBlock, out xBlockText, out yBlockText);
                    break;
                case XYLocation.MiddleRight:
                    TranslateMiddleRight(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding,
                        out xBlock,
                        out yBlock, out xBlockText, out yBlockText);
                    break;
                case XYLocation.BottomRight:
                    TranslateBottomRight(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding,
                        out xBlock, out yBlock, out xBlockText, out yBlockText);
                    break;
                default:
                    //default should be case XYLocation.TopLeft:
                    TranslateTopLeft(xCommand, yCommand, actualRotation, blockWidth, blockHeight, xPadding, yPadding, out xBlock,
                        out yBlock, out xBlockText, out yBlockText);
                    break;
            }
        }

        /// <summary>
        /// Every Translate method uses the same text-point rule. The text point is the block corner
        /// moved inward by yPadding across lines and by xPadding along the text, with signs set by
        /// rotation. Only the block corner differs between the nine methods.
        /// </summary>
        protected void TranslateTopLeft(int xCommand, int yCommand, Rotation actualRotation, int blockWidth, int blockHeight,
            int xPadding, int yPadding,
            out int xBlock, out int yBlock, out int xBlockText, out int yBlockText)
        {
            // the printer sets xCommand and yCommand at the upper left hand corner of the block.
            // no block adjustment is necessary
            xBlock = xCommand;
            yBlock = yCommand;

            // Unrotated, an anchor of 100,50 with padding 6 and 3 puts the text at 106,53; at 90
            // degrees it is at 103,44.
            switch (actualRotation)
            {
                case Rotation.Rotation90:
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
                default:
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        protected void TranslateMiddleLeft(int xCommand, int yCommand, Rotation actualRotation, int blockWidth, int blockHeight,
            int xPadding, int yPadding,
            out int xBlock, out int yBlock, out int xBlockText, out int yBlockText)
        {
            // Middle locations move the corner back by half the block height plus one padding,
            // using integer division, so a height of 25 shifts by 12 plus yPadding. At 90 and 270
            // degrees the height lies along x, so x moves instead of y.
            switch (actualRotation)
            {
                case Rotation.Rotation90:
                    xBlock = xCommand - blockHeight/2 - yPadding;
                    yBlock = yCommand;
                    xBlockText = xBlock + yPadding;
                    yBlockText = yBlock - xPadding;
                    break;
                case Rotation.Rotation270:
                    xBlock = xCommand + blockHeight/2 + yPadding;
                    yBlock = yCommand;
                    xBlockText = xBlock - yPadding;
                    yBlockText = yBlock + xPadding;
                    break;
                case Rotation.Rotation180:
                    xBlock = xCommand;
                    yBlock = yCommand + blockHeight/2 + yPadding;
                    xBlockText = xBlock - xPadding;
                    yBlockText = yBlock - yPadding;
                    break;
                default:
                    xBlock = xCommand;
                    yBlock = yCommand - blockHeight/2 - yPadding;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        protected void TranslateBottomLeft(int xCommand, int yCommand, Rotation actualRotation, int blockWidth, int blockHeight,
            int xPadding, int yPadding,
            out int xBlock, out int yBlock, out int xBlockText, out int yBlockText)
        {
            // Bottom locations move by the full height plus padding on both sides. Unrotated, an
            // anchor y of 200 with height 30 and yPadding 4 gives a block y of 162.
            switch (actualRotation)
            {
                case Rotation.Rotation90:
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
                default:
                    xBlock = xCommand;
                    yBlock = yCommand - blockHeight - 2 * yPadding;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        protected void TranslateTopCenter(int xCommand, int yCommand, Rotation actualRotation, int blockWidth, int blockHeight,
            int xPadding, int yPadding,
            out int xBlock, out int yBlock, out int xBlockText, out int yBlockText)
        {
            // Center locations shift by half the width plus one xPadding along the text direction,
            // which is y at 90 and 270 degrees and x otherwise.
            switch (actualRotation)
            {
                case Rotation.Rotation90:
                    xBlock = xCommand;
                    yBlock = yCommand + blockWidth/2 + xPadding;
                    xBlockText = xBlock + yPadding;
                    yBlockText = yBlock - xPadding;
                    break;
                case Rotation.Rotation270:
                    xBlock = xCommand;
                    yBlock = yCommand - blockWidth/2 - xPadding;
                    xBlockText = xBlock - yPadding;
                    yBlockText = yBlock + xPadding;
                    break;
                case Rotation.Rotation180:
                    xBlock = xCommand + blockWidth/2 + xPadding;
                    yBlock = yCommand;
                    xBlockText = xBlock - xPadding;
                    yBlockText = yBlock - yPadding;
                    break;
                default:
                    xBlock = xCommand - blockWidth/2 - xPadding;
                    yBlock = yCommand;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        protected void TranslateMiddleCenter(int xCommand, int yCommand, Rotation actualRotation, int blockWidth, int blockHeight,
            int xPadding, int yPadding,
            out int xBlock, out int yBlock, out int xBlockText, out int yBlockText)
        {
            // Combines the Middle and Center shifts. Unrotated, an anchor of 200,100 with width
            // 80, height 30 and padding 4 and 2 gives a block at 156,83 and text at 160,85.
            switch (actualRotation)
            {
                case Rotation.Rotation90:
                    xBlock = xCommand - blockHeight/2 - yPadding;
                    yBlock = yCommand + blockWidth/2 + xPadding;
                    xBlockText = xBlock + yPadding;
                    yBlockText = yBlock - xPadding;
                    break;
                case Rotation.Rotation270:
                    xBlock = xCommand + blockHeight/2 + yPadding;
                    yBlock = yCommand - blockWidth/2 - xPadding;
                    xBlockText = xBlock - yPadding;
                    yBlockText = yBlock + xPadding;
                    break;
                case Rotation.Rotation180:
                    xBlock = xCommand + blockWidth/2 + xPadding;
                    yBlock = yCommand + blockHeight/2 + yPadding;
                    xBlockText = xBlock - xPadding;
                    yBlockText = yBlock - yPadding;
                    break;
                default:
                    xBlock = xCommand - blockWidth/2 - xPadding;
                    yBlock = yCommand - blockHeight/2 - yPadding;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        protected void TranslateBottomCenter(int xCommand, int yCommand, Rotation actualRotation, int blockWidth, int blockHeight,
            int xPadding, int yPadding,
            out int xBlock, out int yBlock, out int xBlockText, out int yBlockText)
        {
            // Combines the full-height shift of Bottom with the half-width shift of Center; the
            // signs follow rotation as in the other methods.
            switch (actualRotation)
            {
                case Rotation.Rotation90:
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
                default:
                    xBlock = xCommand - blockWidth / 2 - xPadding;
                    yBlock = yCommand - blockHeight - 2 * yPadding;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        protected void TranslateTopRight(int xCommand, int yCommand, Rotation actualRotation, int blockWidth, int blockHeight,
            int xPadding, int yPadding,
            out int xBlock, out int yBlock, out int xBlockText, out int yBlockText)
        {
            // Right locations shift by the full width plus padding on both sides. Unrotated, an
            // anchor x of 300 with width 80 and xPadding 4 gives a block x of 212.
            switch (actualRotation)
            {
                case Rotation.Rotation90:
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
                default:
                    xBlock = xCommand - blockWidth - 2 * xPadding;
                    yBlock = yCommand;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        protected void TranslateMiddleRight(int xCommand, int yCommand, Rotation actualRotation, int blockWidth, int blockHeight,
            int xPadding, int yPadding,
            out int xBlock, out int yBlock, out int xBlockText, out int yBlockText)
        {
            // Combines the half-height shift of Middle with the full-width shift of Right.
            switch (actualRotation)
            {
                case Rotation.Rotation90:
                    xBlock = xCommand - blockHeight/2 - yPadding;
                    yBlock = yCommand + blockWidth + 2 * xPadding;
                    xBlockText = xBlock + yPadding;
                    yBlockText = yBlock - xPadding;
                    break;
                case Rotation.Rotation270:
                    xBlock = xCommand + blockHeight/2 + yPadding;
                    yBlock = yCommand - blockWidth - 2 * xPadding;
                    xBlockText = xBlock - yPadding;
                    yBlockText = yBlock + xPadding;
                    break;
                case Rotation.Rotation180:
                    xBlock = xCommand + blockWidth + 2 * xPadding;
                    yBlock = yCommand + blockHeight/2 + yPadding;
                    xBlockText = xBlock - xPadding;
                    yBlockText = yBlock - yPadding;
                    break;
                default:
                    xBlock = xCommand - blockWidth - 2 * xPadding;
                    yBlock = yCommand - blockHeight/2 - yPadding;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        protected void TranslateBottomRight(int xCommand, int yCommand, Rotation actualRotation, int blockWidth, int blockHeight,
            int xPadding, int yPadding,
            out int xBlock, out int yBlock, out int xBlockText, out int yBlockText)
        {
            // Applies both full shifts. At 180 degrees the block corner lands beyond the anchor in
            // x and y because the text runs backward: an anchor of 300,200 with width 80, height
            // 30 and padding 4 and 2 gives 388,234.
            switch (actualRotation)
            {
                case Rotation.Rotation90:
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
                default:
                    xBlock = xCommand - blockWidth - 2 * xPadding;
                    yBlock = yCommand - blockHeight - 2 * yPadding;
                    xBlockText = xBlock + xPadding;
                    yBlockText = yBlock + yPadding;
                    break;
            }
        }

        protected override bool BuildFooter(TagConfigurationItem tagConfigurationItem, TagMediaConfigurationItem mediaConfigurationItem, MemoryStream tagTemplate, int copies, out string error)
        {
            // The copy count is written as it is, with no range enforced here, so 0 is sent as P0.
            // Like the header and body, this reports true with a null error.
            _AppendCommand(tagTemplate, "P" + copies);
            error = null;
            return true;
        }

        private void _AppendCommand(MemoryStream builder, string format, params object[] parameters)
        {
            // Used by callers that pass placeholders; the formatted text is encoded and closed
            // with CR LF.
            string commandText = string.Format(format, parameters);
			// The ASCII encoder substitutes characters it cannot encode. When the byte count
			// differs from the character count, a console line is written, but the bytes are still
			// appended.
			var bytes = Encoding.ASCII.GetBytes(commandText);
            if (commandText.Count() != bytes.Length)
                System.Console.WriteLine("PROBLEM COUNT: " + commandText);

            builder.Append(bytes).Append(CR).Append(LF);
        }

        private void _AppendCommand(MemoryStream builder, string value)
        {
            // Takes the text verbatim. Every two-argument call resolves here, so pre-built
            // commands that carry label data with braces never pass through string.Format.
            var bytes = Encoding.ASCII.GetBytes(value);
            if (value.Count() != bytes.Length)
                System.Console.WriteLine("PROBLEM COUNT: " + value);

            builder.Append(bytes).Append(CR).Append(LF);
        }

        internal override byte[] BuildSelectSpeedCommand(int speed, TagPrinterModelConfigurationItem modelConfig)
        {
            // The speed is clamped with the maximum first and the minimum second, so a range of 2
            // to 5 turns 7 into 5 and 1 into 2. If MinPrintSpeed exceeded MaxPrintSpeed, the
            // minimum would win.
            var correctSpeed = Math.Max(Math.Min(modelConfig.MaxPrintSpeed, speed), modelConfig.MinPrintSpeed);

            // The speed goes out as its decimal digits, so values of 10 or more produce several
            // digit bytes; UTF-8 encodes digits the same as ASCII.
            char[] speedChars = correctSpeed.ToString().ToCharArray();
            byte[] printSpeed = Encoding.UTF8.GetBytes(speedChars);
           
            // The four leading bytes match the start of the SetSpeed fields, and a CR LF on each
            // side frames the command.
            return new MemoryStream().Append(
				new byte[] { CR, LF, 0x53, 0x53 })
				.Append(printSpeed)
				.Append(new byte[] { CR, LF }).ToArray();
        }

		/// <summary>
		/// Integer division truncates before the clamp: if MaxDensity is 25, density 13 gives 260 /
		/// 25 = 10 and 24 gives 19. Negative input clamps to 0 and values above the maximum clamp
		/// to 20.
		/// </summary>
		internal override byte[] BuildSelectDensityCommand(int density, TagPrinterModelConfigurationItem modelConfig)
		{
			// The fuji printer has density for 0 to 20. Ours is from 0 to 25. To convert it, we need to do some math.

			// Convert our density to fuji printer density
			int convertedDensity = (density * 20) / TagMediaConfigurationItem.MaxDensity;

			// Clamp to min value of 0 and max value of 20.
			char[] densityChars = Math.Min(Math.Max(0, convertedDensity), 20).ToString().ToCharArray();	
			byte[] newDensity = Encoding.UTF8.GetBytes(densityChars);

			// Framed like the speed command: CR LF, two command bytes, the decimal digits and a
			// closing CR LF.
			return new MemoryStream().Append(
				new byte[] { CR, LF, 0x53, 0x44 })
				.Append(newDensity)
				.Append(new byte[] { CR, LF }).ToArray();
		}
	}
}

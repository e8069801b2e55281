/*
 * Renders tag print jobs as ZPL text for printers that use that language. BuildHeader opens a
 * label format and sets media type, size, darkness and orientation. BuildFooter closes that format
 * and sends a second format that reverses the darkness shift. Each command is written as ASCII
 * through _AppendCommand, with a line feed after it. The header and the footer both get their
 * darkness offset from _CalculateDensityDelta, so the two values cancel. Font deletion and the
 * font download header read and update PrinterFontAliasName on the shared PrinterFonts collection.
 */
using BrisaLio.TPS.Cross;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.PrintServer.Fonts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BrisaLio.TPS.PrintServer.TagPrinters
{
    public class ZplTagPrinter : TagPrinter
    {

        private const byte CR = 0x0D;   // carriage return
        private const byte NL = 0x0A;   // new line

        /// <summary>
        /// Does not query the printer: it always reports Ok with an empty status object.
        /// </summary>
        public override PrintResult GetStatusResult(out InternalPrinterStatus error)
        {
            error = new InternalPrinterStatus { };
            return PrintResult.Ok;
        }

        public override byte[] InitializeCommand
        {
            // ^FX starts a ZPL comment field and ^FS ends it, so the printer receives a valid
            // command that prints nothing.
            get { return ASCIIEncoding.ASCII.GetBytes("^FX ^FS"); }
        }

        public override byte[] PingCommand
        {
            get { return ASCIIEncoding.ASCII.GetBytes("^FX ^FS"); }
        }

        public override byte[] AutoSenseCommand
        {
            // ~JC asks the printer to calibrate its media sensor.
            get { return ASCIIEncoding.ASCII.GetBytes("~JC"); }
        }

        public override byte[] ResetPrinterCommand
        {
            // ~JR performs a soft power-on reset of the printer.
            get { return ASCIIEncoding.ASCII.GetBytes("~JR"); }
        }

        public override byte[] FactoryResetPrinterCommand
        {
            // ^JUF restores the printer's factory settings.
            get { return ASCIIEncoding.ASCII.GetBytes("^JUF"); }
        }

        protected override byte[] BuildDeleteAllPrinterFontsCommand()
        {
            throw new NotImplementedException("ZplTagPrinter.BuildDeleteAllPrinterFontsCommand() not implemented!");
        }

        /// <summary>
        /// Clears the alias before returning the bytes, so _GetPrinterFontAliasName can hand that
        /// alias out again. The ^ID command removes the font object from printer drive E.
        /// </summary>
        protected override byte[] BuildDeletePrinterFontCommand(PrinterFont font)
        {
            // after the delete command is executed, clear out the font alias name
            font.PrinterFontAliasName = String.Empty;

            // return the delete of the font
            return ASCIIEncoding.ASCII.GetBytes($"^XA^IDE:{font.PrinterFontName}.FNT^FS^XZ");
        }

        protected override byte[] BuildDownloadPrinterFontCommand(PrinterFont printerFont)
        {
            throw new System.NotImplementedException();
        }

        private List<byte> _BuildPrinterFontDownloadCommandHeader(PrinterFont printerFont)
        {
            // get the configuration
            FontConfigurationItem font = printerFont.ConfigurationItem;

            // get the next available printer font alias
            var aliasName = _GetPrinterFontAliasName();

            // set the alias 
            printerFont.PrinterFontAliasName = aliasName;

            string adminGlyphDownloadHeader = $"^XA~DBE:{printerFont.PrinterFontName},N,{font.CharacterHeightDots},{font.MaxCharacterWidthDots},{font.BaseLine},{font.SpaceCharacterWidthDots},{font.CharacterSet.Length},None,";

            return ASCIIEncoding.ASCII.GetBytes(adminGlyphDownloadHeader).ToList();
        }

        /// <summary>
        /// Returns the smallest positive whole number whose text form is not yet used as an alias.
        /// For example, existing aliases "1", "2" and "4" give "3".
        /// </summary>
        private string _GetPrinterFontAliasName()
        {
            // get the list of aliases that are in the printer fonts already
            var aliasNames = PrinterFonts.GetPrinterFontAliasNames();

            var nextFontAlias = 1;
            while (true)
            {
                if (!aliasNames.Contains(nextFontAlias.ToString()))
                    break;
                else
                    nextFontAlias++;
            }

            return nextFontAlias.ToString();
        }

        private List<byte> _BuildPrinterFontGlyphHeader(GlyphConfigurationItem glyphConfigurationItem, FontConfigurationItem fontConfigurationItem)
        {
            throw new System.NotImplementedException();
        }
        
        /// <summary>
        /// Must run before BuildBody and BuildFooter, because it opens the format with ^XA that
        /// BuildFooter later closes.
        /// </summary>
        protected override bool BuildHeader(TagTweakConfigurationItem tagTweakConfigurationItem, TagConfigurationItem tagConfigurationItem, TagMediaConfigurationItem mediaConfigurationItem, decimal multiTagOffset, System.IO.MemoryStream tagTemplate, out string error)
        {
            // set the tag form start
            _AppendCommand(tagTemplate, true, $"^XA");

            // Ensure that previously defined label home offsets don't carry over between print jobs
            _AppendCommand(tagTemplate, true, $"^LH0,0");

            //// the standard command ^MT for media type not the Direct_Transfer.LBL example

            var units = UnitsHelper.WithDpi(mediaConfigurationItem.Units, this.PrinterDpi);

            var length = units.ToDots(mediaConfigurationItem.Length);
            var width = units.ToDots(mediaConfigurationItem.Width);
            var gap = units.ToDots(mediaConfigurationItem.Gap);
            var gapOffset = units.ToDots(mediaConfigurationItem.GapOffset);
            
            if (mediaConfigurationItem.MediaType == TagMediaType.DirectThermal)
            {
                // In the interpolated string, {{0}} becomes the literal {0}, which String.Format
                // then fills, giving "^MTD". Any media type other than these two emits no ^MT, so
                // the printer keeps its current setting.
                _AppendCommand(tagTemplate, true, $"^MT{{0}}", "D");
            }
            else if (mediaConfigurationItem.MediaType == TagMediaType.ThermalTransfer)
            {
                _AppendCommand(tagTemplate, true, $"^MT{{0}}", "T");
            }

            _AppendCommand(tagTemplate, true, $"^LL{length}");
            _AppendCommand(tagTemplate, true, $"^PW{width}");
            // ^MD shifts darkness relative to the printer's stored setting. BuildFooter applies
            // the same amount with the opposite sign.
            _AppendCommand(tagTemplate, true, $"^MD{_CalculateDensityDelta(mediaConfigurationItem)}");
            // Prints one copy of this format.
            _AppendCommand(tagTemplate, true, $"^PQ1");

            var orgin = tagConfigurationItem.OriginCorner;

            // An origin on either right-hand corner prints the label inverted (^POI). Every other
            // corner prints it normal (^PON).
            if (orgin == TagOriginCorner.TopRight || orgin == TagOriginCorner.BottomRight)
            {
                _AppendCommand(tagTemplate, true, $"^POI");
            }
            else
            {
                _AppendCommand(tagTemplate, true, $"^PON");
            }
            
            // no errors, return true
            error = null;
            return true;
        }

        protected override bool BuildBody(TagConfigurationItem tagConfigurationItem, TagMediaConfigurationItem mediaConfigurationItem, decimal multiTagOffset, TagData tagData, System.IO.MemoryStream tagTemplate, int xTweakDots, int yTweakDots, out string error)
        {
            foreach (var printCommand in tagConfigurationItem.PrintCommands)
            {
                // get the current print command type
                var printCommandType = printCommand.PrintCommandType;

                throw new NotSupportedException(String.Format("Print Command Type '{0}' not yet supported", printCommand.ToString()));
            }

            // no errors, return true
            error = null;
            return true;
        }

        /// <summary>
        /// Maps a rotation to a ZPL field orientation letter. Values not listed fall through to N,
        /// normal orientation.
        /// </summary>
        private string _ConvertRotation(Rotation rotation)
        {
            switch (rotation)
            {
                case Rotation.Rotate270Degress:
                    return "R";

                case Rotation.Rotate180Degrees:
                    return "I";

                case Rotation.Rotate90Degrees:
                    return "B";

                default:
                case Rotation.Rotate0Degrees:
                    return "N";
            }
        }

        protected override bool BuildFooter(TagConfigurationItem tagConfigurationItem, TagMediaConfigurationItem mediaConfigurationItem, System.IO.MemoryStream tagTemplate, int copies, out string error)
        {
            // reset the tag form 
            _AppendCommand(tagTemplate, true, $"^XZ");

            // reset the head density back to the default
            _AppendCommand(tagTemplate, true, $"^XA^MD-{_CalculateDensityDelta(mediaConfigurationItem)}^XZ");

            // no errors, return true
            error = null;
            return true;
        }

        private string _CalculateDensityDelta(TagMediaConfigurationItem mediaConfigurationItem)
        {
            // Scales the configured density onto 0..30. If Density equals MaxDensity the result is
            // 30, and half of MaxDensity gives 15. The result is then clamped, so values outside
            // the configured range never leave 0..30.
            var deltaD = mediaConfigurationItem.Density * 30 / TagMediaConfigurationItem.MaxDensity;

            // media configuration uses 0-25 to denote standard img300 density values
            if (deltaD > 30)
            {
                deltaD = 30;
            }
            else if (deltaD < 0)
            {
                deltaD = 0;
            }

            return deltaD.ToString();
        }

        /// <summary>
        /// Formats with String.Format, so literal braces in the format must be doubled. Only a line
        /// feed is written after each command, with no carriage return.
        /// </summary>
        private void _AppendCommand(MemoryStream builder, bool appendNewline, string format, params object[] parameters)
        {
            // format the command values
            var command = String.Format(format, parameters);

            builder.Append(ASCIIEncoding.ASCII.GetBytes(command));

            // should we append a newline
            if (appendNewline)
                builder.Append(ZplTagPrinter.NL);
        }

        /// <summary>
        /// Writes the value exactly as given, so braces need no escaping here, unlike the
        /// formatting overload.
        /// </summary>
        private void _AppendCommand(MemoryStream builder, bool appendNewline, string value)
        {
            builder.Append(ASCIIEncoding.ASCII.GetBytes(value));

            // should we append a newline
            if (appendNewline)
                builder.Append(ZplTagPrinter.NL);
        }

        public override PrintResult GetStatusWrite()
        {
            throw new NotImplementedException();
        }

        internal override byte[] BuildSelectDensityCommand(int density, TagPrinterModelConfigurationItem _tagPrinterModelConfigurationItem)
        {
            throw new NotImplementedException();
        }

        internal override byte[] BuildSelectSpeedCommand(int speed, TagPrinterModelConfigurationItem _tagPrinterModelConfigurationItem)
        {
            throw new NotImplementedException();
        }
    }
}

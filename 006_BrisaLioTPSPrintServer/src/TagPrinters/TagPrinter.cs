/*
 * Drives a tag printer over a Connection: printer-specific subclasses supply the raw command bytes
 * and the header, body and footer builders, while this base class runs connection setup, font
 * syncing, job building and sending. Prepare must run first to store the printer and model
 * configuration, load per-tag tweaks and create the font table. Initialize then opens the
 * connection, and Dispose, Cancel or a failed write drop it again. Print brings the printer's
 * fonts in line with the tag, turns the job into one header command plus tag commands that each
 * carry a copy count, and writes them with a timed wait after each command. It also holds the
 * helpers subclasses use to word-wrap field values into width-limited fragments and align them
 * inside their block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BrisaLio.Core.Strings;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Common.Interfaces;
using BrisaLio.TPS.Cross;
using BrisaLio.TPS.PrintServer.Connections;
using BrisaLio.TPS.PrintServer.Fonts;
using Units = BrisaLio.TPS.Common.Configuration.Units;

namespace BrisaLio.TPS.PrintServer.TagPrinters
{
    public abstract class TagPrinter : ITagPrinter
    {
        #region Private Members

        private TagPrinterConfigurationItem _tagPrinterConfigurationItem;
        private TagPrinterModelConfigurationItem _tagPrinterModelConfigurationItem;
        /// <summary>
        /// Per-tag position tweaks for this printer model, keyed by tag name; filled by Prepare and
        /// read when a job is built.
        /// </summary>
        private Dictionary<string, TagTweakConfigurationItem> _tagTweaks;
        /// <summary>
        /// Null whenever there is no live connection; Write, Connected and the dispose paths all
        /// test this field.
        /// </summary>
        private Connection _connection;
        private Stopwatch _stopwatch = new Stopwatch();
        private ManualResetEvent interTagReset = new ManualResetEvent(false);       // Signalled by Dispose to stop a running print job

        #endregion

        #region Configuration Accessable Members

        /// <summary>
        /// Printer-specific command bytes; Ping, AutoSense, Reset and FactoryReset send them
        /// through Write unchanged.
        /// </summary>
        public abstract byte[] InitializeCommand { get; }
        public abstract byte[] PingCommand { get; }
        public abstract byte[] AutoSenseCommand { get; }
        public abstract byte[] ResetPrinterCommand { get; }
        public abstract byte[] FactoryResetPrinterCommand { get; }

        /// <summary>
        /// Used as a pair during font download: GetStatusWrite sends the status query and
        /// GetStatusResult reads and parses the reply.
        /// </summary>
        public abstract PrintResult GetStatusWrite();
        public abstract PrintResult GetStatusResult(out InternalPrinterStatus error);
        internal abstract byte[] BuildSelectDensityCommand(int density, TagPrinterModelConfigurationItem _tagPrinterModelConfigurationItem);

        internal abstract byte[] BuildSelectSpeedCommand(int speed, TagPrinterModelConfigurationItem _tagPrinterModelConfigurationItem);

        protected abstract byte[] BuildDeletePrinterFontCommand(PrinterFont font);
        protected abstract byte[] BuildDeleteAllPrinterFontsCommand();
        protected abstract byte[] BuildDownloadPrinterFontCommand(PrinterFont fontName);

        /// <summary>
        /// Each builder appends its bytes to the given stream and returns false with an error on
        /// failure, which makes _BuildTagPrintCommands stop and return Failure. BuildBody also
        /// receives the running multi-tag offset and the tweak in dots.
        /// </summary>
        protected abstract bool BuildHeader(TagTweakConfigurationItem tagTweakConfigurationItem, TagConfigurationItem tagConfigurationItem, TagMediaConfigurationItem mediaConfigurationItem, decimal multiTagOffset, MemoryStream tagTemplate, out string error);
        protected abstract bool BuildBody(TagConfigurationItem tagConfigurationItem, TagMediaConfigurationItem mediaConfigurationItem, decimal multiTagOffset, TagData tagData, MemoryStream tagTemplate, int xTweakDots, int yTweakDots, out string error);
        protected abstract bool BuildFooter(TagConfigurationItem tagConfigurationItem, TagMediaConfigurationItem mediaConfigurationItem, MemoryStream tagTemplate, int copies, out string error);
        #endregion

        #region Accessable Members by dervived classes
        protected Connection Connection
        {
            get
            {
                return _connection;
            }
        }
        
        public decimal PrinterDpi
        {
            get
            {
                // The model's dpi goes through int, so the decimal that callers get is always a
                // whole number.
                return (int)_tagPrinterModelConfigurationItem.PrinterDpi;
            }
        }

        public decimal MaxPrintWidth
        {
            get
            {
                return _tagPrinterModelConfigurationItem.MaxMediaWidthInches;
            }
        }

        public string Name
        {
            get
            {
                return _tagPrinterConfigurationItem.Name;
            }
        }

        public bool Connected
        {
            get
            {
                // True as long as a connection object is held; a failed write, Dispose or Cancel
                // sets the field to null and this becomes false.
                return _connection != null;
            }
        }

        public TagPrinterModelConfigurationItem ModelConfigurationItem
        {
            get
            {
                return _tagPrinterModelConfigurationItem;
            }
        }

        protected PrinterFonts PrinterFonts
        {
            get;
            set;
        }

        /// <summary>
        /// Test communication to the printer.
        /// </summary>
        /// <returns>The result.</returns>
        public PrintResult Ping(out string error)
        {
            // Write returns Failure with a "not connected" message when Initialize has not
            // succeeded.
            return Write(PingCommand, out error);          
        }

        public PrintResult Reset(out string error)
        {
            return Write(ResetPrinterCommand, out error);
        }

        public PrintResult AutoSense(out string error)
        {
            return Write(AutoSenseCommand, out error);
        }

        /// <summary>
        /// Preparing to init printer
        /// </summary>
        /// <returns>The result.</returns>
        public void Prepare(TagPrinterConfigurationItem tagPrinterConfigurationItem, TagPrinterModelConfigurationItem tagPrinterModelConfigurationItem, ref PrintServerErrors errors)
        {
            // Prepare must run before Initialize or Print, because those read these fields and the
            // font table.
            _tagPrinterConfigurationItem = tagPrinterConfigurationItem;
            _tagPrinterModelConfigurationItem = tagPrinterModelConfigurationItem;
            _tagTweaks = Config.PrepareTagTweaks(_tagPrinterModelConfigurationItem.Name);
            // ProcessFonts returns early once PrinterFonts exists, so preparing again keeps the
            // existing font table.
            ProcessFonts(ref errors);
        }

        /// <summary>
        /// Connect & Initialize the printer.
        /// </summary>
        /// <returns>The result.</returns>
        public PrintResult Initialize(ref PrintServerErrors errors)
        {
            // Clears any signal left by an earlier Dispose; without this, the first wait in the
            // next Print would return at once and abort the job.
            interTagReset.Reset();
            try
            {
                // Connection.Create hands back the connection through the out argument; if Create
                // or the later Initialize fails, the partly built connection is disposed so
                // Connected stays false.
                if (!Connection.Create(_tagPrinterModelConfigurationItem, _tagPrinterConfigurationItem, _tagPrinterConfigurationItem.ConnectionParameters, out _connection, ref errors))
                {
                    _DisposeDeadConnection();
                    return PrintResult.Failure;
                }

                if (!(_connection.Initialize(ref errors)))
                {
                    _DisposeDeadConnection();
                    return PrintResult.Failure;
                }

                return PrintResult.Success;
            }
            catch (Exception e)
            {
                _DisposeDeadConnection();
                PrintServerErrors.Append(ref errors, e.Message);
                return PrintResult.Exception;
            }
        }

        /// <summary>
        /// Update the density.
        /// </summary>
        /// <returns>The result.</returns>
        internal PrintResult SelectDensity(int density, out string error)
        {
            // The subclass builds the command from the density and the model configuration; only
            // the sending happens here.
            byte[] commands = BuildSelectDensityCommand(density, _tagPrinterModelConfigurationItem);
            return Write(commands, out error);
        }

        /// <summary>
        /// Update the printing speed.
        /// </summary>
        /// <returns>The result.</returns>
        internal PrintResult SelectSpeed(int speed, out string error)
        {
            byte[] commands = BuildSelectSpeedCommand(speed, _tagPrinterModelConfigurationItem);
            return Write(commands, out error);
        }

        /// <summary>
        /// Factory Reset the printer
        /// </summary>
        internal PrintResult FactoryReset(out string error)
        {
            return Write(FactoryResetPrinterCommand, out error);
        }

        /// <summary>
        /// Write commands to the printer.
        /// </summary>
        /// <param name="bytes">The commands as an array of bytes.</param>
        /// <returns>The result.</returns>
        protected PrintResult Write(byte[] bytes, out string error)
        {
            // Writes a console marker when the byte count is a multiple of 64;
            // _BuildTagPrintCommands pads tag commands so that they do not have that length.
            if (bytes.Length % 64 == 0)
            {
                Console.WriteLine("BAD BAD BAD BAD BAD BAD");
            }
            if (_connection == null)
            {
                error = "Tag Printer \"" + ConfigurationItem.Name + "\" is not connected";
                return PrintResult.Failure;
            }

            // Echoes the outgoing bytes to the console as UTF-8 text before they are sent.
            Console.WriteLine(Encoding.UTF8.GetString(bytes));
            Connection.Result result;
            // A connection-level Failure drops the connection, so later writes return Failure
            // until Initialize runs again; timeouts keep it.
            if ((result = _connection.Write(bytes, out error)) == Connection.Result.Failure)
            {
                _DisposeDeadConnection();
            }
            return _TranslateResult(result);
        }

        /// <summary>
        /// Maps connection results to print results: Failure becomes Exception, TimeOut becomes
        /// TimedOut, NotConnected becomes Failure, and any other value becomes Exception.
        /// </summary>
        private static PrintResult _TranslateResult(Connection.Result result)
        {
            switch (result)
            {
                case Connection.Result.Success:
                    return PrintResult.Success;
                case Connection.Result.Failure:
                    return PrintResult.Exception;
                case Connection.Result.TimeOut:
                    return PrintResult.TimedOut;
                case Connection.Result.NotConnected:
                    return PrintResult.Failure;
            }
            return PrintResult.Exception;
        }

        public void Uninitialize()
        {
            // Same as Dispose, so it also wakes a Print that is waiting between tags.
            Dispose();
        }
        #endregion

        #region ITagPrinter Interface

        public PrinterConfigurationItem ConfigurationItem
        {
            get
            {
                return _tagPrinterConfigurationItem;
            }
        }
        
        /// <summary>
        /// Creates the font table once, sized for the model's dpi; any errors go into errors.
        /// </summary>
        protected void ProcessFonts(ref PrintServerErrors errors)
        {
            if (PrinterFonts != null)
            {
                return;
            }

            PrinterFonts = new PrinterFonts(_tagPrinterModelConfigurationItem.PrinterDpi, ref errors);            
        }

        /// <summary>
        /// Print the tag print job.
        /// </summary>
        /// <param name="printJob">The tag print job.</param>
        /// <param name="error">Out param to return error message</param>
        /// <returns>The result.</returns>
        public PrintResult Print(TagPrintJob printJob, out string error)
        {
            // Update Fonts
            PrintResult printResult = _UpdatePrinterFonts(printJob.TagName, out error);
            if (printResult != PrintResult.Success)
            {
                return printResult;
            }

            // Build the Tag Commands for Header, mulitple Body commands, and Footer
            List<TagPrintCommand> tagPrintCommands;
            printResult = _BuildTagPrintCommands(printJob, out tagPrintCommands, out error);
            if (printResult != PrintResult.Success)
            {
                return printResult;
            }



            // Send commands out and sleep according to their type.
            TagConfigurationItem tagConfigurationItem = Config.Tags.SingleOrDefault((t) => t.Name == printJob.TagName);
            TagMediaConfigurationItem tagMediaConfigurationItem = Config.TagMedia.Where(md => md.Name == tagConfigurationItem.TagMediaName).SingleOrDefault();
            UnitsMethods unitsMethodsPD = tagMediaConfigurationItem.Units.WithDpi(PrinterDpi);
            // Media length is converted to dots at printer dpi and back to inches. For example, 2
            // in at 203 dpi gives 406 dots, which is 2.0 in.
            int pdTagDotLength = unitsMethodsPD.ToDots(tagMediaConfigurationItem.Length);
            double pdTagInches = pdTagDotLength / (double)PrinterDpi;

            // Tag length divided by the model's MaxPrintSpeed gives the time one tag takes to
            // feed. For example, 2 in at 6 gives 0.333, and the next line rounds that up to 334
            // ms.
            double unthrottledTagTravelTime = pdTagInches / _tagPrinterModelConfigurationItem.MaxPrintSpeed;
            int unthrottledTagTravelTimeForAThousandTagsMs = (int)Math.Ceiling(unthrottledTagTravelTime * 1000d);

            // The header command comes first, followed by each tag command in the order it was
            // built.
            foreach (TagPrintCommand tagPrintCommand in tagPrintCommands)
            {
                printResult = Write(tagPrintCommand.Bytes, out error);
                if (printResult != PrintResult.Success)
                {
                    return printResult;
                }

                // The wait is the longer of the configured inter-tag delay and the feed time. For
                // example, max(200, 334) = 334 ms, and a command with Quantity 5 waits 1670 ms.
                int interTagDelayMilliseconds = Math.Max(ModelConfigurationItem.InterTagDelayMilliseconds, unthrottledTagTravelTimeForAThousandTagsMs);

                // WaitOne returns true only when Dispose sets the event, so a disposed printer
                // stops the job and reports Exception; otherwise the wait times out and the next
                // command is sent.
                if (interTagReset.WaitOne(interTagDelayMilliseconds * tagPrintCommand.Quantity))
                {
                    return PrintResult.Exception;
                }
            }

            return PrintResult.Success;
        }

        /// <summary>
        /// Brings the printer's fonts in line with what tagName needs: stale fonts are removed
        /// first, then missing ones are added, and the first failed write stops the process with
        /// that result.
        /// </summary>
        private PrintResult _UpdatePrinterFonts(string tagName, out string error)
        {
            // Determine what printer symbols need to be added/updated or removed.
            List<PrinterFont> oldFonts;
            List<PrinterFont> newFonts;
            {
                // Diff returning false means no font change is needed, so nothing is sent.
                if (!PrinterFonts.Diff(tagName, out oldFonts, out newFonts))
                {
                    error = null;
                    return PrintResult.Success;
                }
            }

            // Perform delete operations first
            if (oldFonts.Count > 0)
            {
                foreach (PrinterFont oldFont in oldFonts)
                {
                    // Fallback fonts were never downloaded, so only the local table entry is
                    // removed and no printer command is sent.
                    if (oldFont.UseFallback)
                    {
                        // Fallback fonts don't exist in the printer, rather they are just rendered!
                        // so do nothing.
                        PrinterFonts.DeleteFont(oldFont.PrinterFontAliasName);
                    }
                    else
                    {
                        // The printer delete has to succeed before the table entry is dropped; on
                        // failure the table still lists the font.
                        PrintResult result = Write(BuildDeletePrinterFontCommand(oldFont).ToArray(), out error);
                        if (result != PrintResult.Success)
                        {
                            return result;
                        }
                        PrinterFonts.DeleteFont(oldFont.PrinterFontAliasName);
                    }
                }            
            }


            // Perform add or update operations
            if (newFonts.Count > 0)
            {
                foreach (PrinterFont newFont in newFonts)
                {
                    // The font is registered in the table before download; if the download fails
                    // it is removed again, so the table does not list a font that never arrived.
                    PrinterFont fd = PrinterFonts.AddFont(newFont.ConfigurationItem, newFont.CharacterRotation);

                    // With native fonts configured, nothing is downloaded and the font is marked
                    // to use fallback.
                    if (_tagPrinterConfigurationItem.UseNativeFonts)
                    {
                        fd.UseFallback = true;
                    }
                    else
                    {

                        PrintResult result = Write(BuildDownloadPrinterFontCommand(fd).ToArray(), out error);
                        if (result != PrintResult.Success)
                        {
                            PrinterFonts.DeleteFont(fd.PrinterFontAliasName);
                            return result;
                        }

                        // We have to know if the printer is going to be able to actually rotate the font on the way in... or if the printer
                        // can only print rotated fonts from flash.
                        InternalPrinterStatus status;
                        string manufacturer = ModelConfigurationItem.Manufacturer;
                        // Only Zebra models are asked for status after a download; if they report
                        // that fonts cannot be rotated from DRAM, the font is marked to use
                        // fallback. Other manufacturers keep the downloaded font as it is.
                        switch (manufacturer)
                        {
                            case "Zebra":
                                result = GetStatusWrite();
                                if (result != PrintResult.Success)
                                {
                                    return result;
                                }

                                result = GetStatusResult(out status);
                                if (result != PrintResult.Success)
                                {
                                    return result;
                                }

                                if (status.Status.Contains(InternalPrinterStatus.StatusType.Zebra_FontsCannotBeRotatedFromDRAM))
                                {
                                    fd.UseFallback = true;
                                }
                                break;
                        }                        
                    }            
                }            
            }

            error = null;
            return PrintResult.Success;
        }


        /// <summary>
        /// Turns a job into commands: one header command, then tag commands whose body and footer
        /// repeat Quantity times. Returns Exception for an unknown tag or media name and Failure
        /// when a subclass builder fails; in both cases printCommands is null.
        /// </summary>
        private PrintResult _BuildTagPrintCommands(TagPrintJob printJob, out List<TagPrintCommand> printCommands, out string error)
        {
            // SingleOrDefault returns null for no match and throws InvalidOperationException if
            // two tags share the name.
            TagConfigurationItem tagConfigurationItem = Config.Tags.SingleOrDefault((t) => t.Name == printJob.TagName);
            if (tagConfigurationItem == null)
            {
                {
                    printCommands = null;
                    error = string.Format("Tag name '{0}' not found", printJob.TagName);
                    return PrintResult.Exception;
                }
            }

            TagMediaConfigurationItem tagMediaConfigurationItem = Config.TagMedia.Where(md => md.Name == tagConfigurationItem.TagMediaName).SingleOrDefault();
            if (tagMediaConfigurationItem == null)
            {
                printCommands = null;
                error = string.Format("Tag Media Name '{0}' of Tag '{1}' not found", tagConfigurationItem.TagMediaName, printJob.TagName);
                return PrintResult.Exception;
            }

            // Tweak
            int xTweakDots = 0;
            int yTweakDots = 0;
            TagTweakConfigurationItem tagTweakConfigurationItem;
            {
                // With no tweak for the tag, both offsets stay 0 and TryGetValue leaves the tweak
                // item null, which is what BuildHeader then receives.
                if (_tagTweaks.TryGetValue(printJob.TagName, out tagTweakConfigurationItem))
                {
                    UnitsMethods tweakUnitsMethods = tagTweakConfigurationItem.Units.WithDpi(PrinterDpi);
                    xTweakDots = tweakUnitsMethods.ToDots(tagTweakConfigurationItem.XTweak);
                    yTweakDots = tweakUnitsMethods.ToDots(tagTweakConfigurationItem.YTweak);
                }
            }

            List<TagPrintCommand> printCommandsList = new List<TagPrintCommand>();

            // Build the header
            MemoryStream headerStream = new MemoryStream();
            {
                // The header is built once for the whole job, at multi-tag offset 0.
                if (!BuildHeader(tagTweakConfigurationItem, tagConfigurationItem, tagMediaConfigurationItem, 0, headerStream, out error))
                {
                    printCommands = null;
                    return PrintResult.Failure;
                }
            }

            // Build multiple bodies using multi-tag offset.  This may be converted into multiple TagPrintCommands.
            List<byte[]> bodyByteArrays = new List<byte[]>();
            // Each pass takes tag data for one label group; the media style sets the group size,
            // from 1 to 4 tags.
            while (printJob.HasTagData)
            {
                decimal multiTagOffset = 0;
                int requestedTagDataCount = _GetRequestedTagDataCount(tagMediaConfigurationItem.MediaStyle);

                MemoryStream bodiesStream = new MemoryStream();
                while (printJob.HasTagData && requestedTagDataCount > 0)
                {
                    if (!BuildBody(tagConfigurationItem, tagMediaConfigurationItem, multiTagOffset, printJob.GetTagData(), bodiesStream, xTweakDots, yTweakDots, out error))
                    {
                        printCommands = null;
                        return PrintResult.Failure;
                    }
                    // The offset grows by MultiTagOffset for each tag in the group. For example, a
                    // pair with offset 1.5 places its bodies at 0 and 1.5, and the offset restarts
                    // at 0 for the next group.
                    multiTagOffset += tagMediaConfigurationItem.MultiTagOffset;
                    requestedTagDataCount--;
                }
                // All bodies of one group make a single byte array. When the job's data runs out
                // mid-group, the last array holds fewer tags.
                bodyByteArrays.Add(bodiesStream.ToArray());
            }

            // The header command is added only after every body has built, so a body failure
            // leaves no partial list. A job with no tag data produces just this header.
            printCommandsList.Add(TagPrintCommand.Header(headerStream));

            // Build Footers.  This may convert into multiple TagPrintCommands.
            int startIndex = 0;

            // Runs of consecutive byte-identical groups are merged into one command with a copy
            // count. For example, groups A, A, B, A become A×2, B×1 and A×1.
            while (startIndex < bodyByteArrays.Count)
            {
                int quantity = 1;
                for (int ii = startIndex + 1; ii < bodyByteArrays.Count; ii++)
                {
                    if (!bodyByteArrays[startIndex].SequenceEqual(bodyByteArrays[ii]))
                    {
                        break;
                    }
                    quantity++;
                }

                MemoryStream footerStream = new MemoryStream();
                // The footer receives the run length as its copies value, so the printer repeats
                // that body itself.
                if (!BuildFooter(tagConfigurationItem, tagMediaConfigurationItem, footerStream, quantity, out error))
                {
                    printCommands = null;
                    return PrintResult.Failure;
                }

                MemoryStream tagPrintCommandStream = new MemoryStream()
                    .Append(bodyByteArrays[startIndex].ToArray())
                    .Append(footerStream.ToArray());

                // Two bytes, 0x0D and 0x0A, are appended when the command length is a multiple of
                // 64, so the length sent never is. For example, 128 bytes become 130.
                if (tagPrintCommandStream.Length % 64 == 0)
                {
                    tagPrintCommandStream
                        .Append((byte)0x0D)
                        .Append((byte)0x0A);
                }

                TagPrintCommand tagPrintCommand = TagPrintCommand.Tag(tagPrintCommandStream, quantity);
                printCommandsList.Add(tagPrintCommand);
                // Moves past the whole run, because every group in it is covered by this command's
                // quantity.
                startIndex += quantity;
            }

            error = null;
            printCommands = printCommandsList;
            return PrintResult.Success;
        }

        /// <summary>
        /// Word-wraps one line into fragments no wider than blockWidth dots, with character widths
        /// scaled by the command's FontWidthMultiplier. It remembers the last break point (a
        /// hyphen, or the first whitespace of a run) and, when a character would overflow, cuts
        /// there. A hyphen stays on the earlier fragment; whitespace at the break is dropped. A
        /// word with no break point is cut at the overflowing character.
        /// </summary>
        protected List<ValueFragment> SplitFragment(string line, int blockWidth, PrinterFont printerFont, TextBasedTagPrintCommandConfigurationItem printCommand)
        {
            int invalidBreakWidth = 0;
            int blockWidthSoFar = 0;
            int fontWidthMultiplier = printCommand.FontWidthMultiplier;
            int lastIndex = 0;
            string widthError;

            int beginIndex = 0;
            int wordBreakIndex = beginIndex;
            int length = line.Length;

            List<ValueFragment> valueFragments = new List<ValueFragment>();

            for (lastIndex = 0; lastIndex < length; lastIndex++)
            {
                char c = line[lastIndex];
                int charWidth = printerFont.GetCharacterWidthInDots(c) * fontWidthMultiplier;
                if (blockWidthSoFar + charWidth <= blockWidth)
                {
                    // A hyphen is a break point that stays attached to the text before it.
                    if (c == '-')
                    {
                        invalidBreakWidth = blockWidthSoFar;
                        wordBreakIndex = lastIndex;
                    }
                    else if (char.IsWhiteSpace(c))
                    {
                        // Only the first whitespace of a run becomes the break point, or any
                        // whitespace while no break has been seen in the current fragment, so a
                        // cut drops the whole run.
                        if (beginIndex == wordBreakIndex || !char.IsWhiteSpace(line[lastIndex - 1]))
                        {
                            invalidBreakWidth = blockWidthSoFar;
                            wordBreakIndex = lastIndex;
                        }
                    }

                    blockWidthSoFar += charWidth;
                }
                else
                {
                    // The overflowing character is whitespace: the rest of that whitespace run is
                    // skipped and the text before it becomes a fragment, so the next fragment
                    // starts at the following non-space. For example, at 10 dots a character and
                    // block 50, "ab cd ef" overflows at the second space and gives "ab cd" and
                    // then "ef".
                    if (char.IsWhiteSpace(c))
                    {
                        int ii = lastIndex;
                        while ((lastIndex + 1 < length) && (char.IsWhiteSpace(line[lastIndex + 1])))
                        {
                            lastIndex++;
                        }
                        if (beginIndex - ii != 0)
                        {
                            _AddFragment(ref valueFragments, line.Substring(beginIndex, ii - beginIndex), printerFont, fontWidthMultiplier);
                            blockWidthSoFar = 0;

                            beginIndex = lastIndex + 1;
                            wordBreakIndex = beginIndex;
                        }
                    }
                    else if (wordBreakIndex == beginIndex)
                    {
                        _AddFragment(ref valueFragments, line.Substring(beginIndex, lastIndex - beginIndex), printerFont, fontWidthMultiplier);
                        blockWidthSoFar = 0;

                        beginIndex = lastIndex;
                        wordBreakIndex = beginIndex;
                    }
                    else if (char.IsWhiteSpace(line[wordBreakIndex]))
                    {
                        int ii = wordBreakIndex;
                        if (beginIndex - ii != 0)
                        {
                            _AddFragment(ref valueFragments, line.Substring(beginIndex, ii - beginIndex), printerFont, fontWidthMultiplier);

                            // Skip the whitespace
                            beginIndex = wordBreakIndex + 1;
                            wordBreakIndex = beginIndex;

                            // After a cut at a whitespace break, the width is measured again for
                            // the carried-over text, from the new start up to but not including
                            // the overflowing character.
                            printerFont.GetStringWidthInDots(line.Substring(beginIndex, lastIndex - beginIndex), fontWidthMultiplier, out blockWidthSoFar, out widthError);
                        }
                    }
                    else
                    {
                        // A hyphen break: the fragment ends with the hyphen. For example,
                        // "abc-defg" at 10 dots a character and block 50 gives "abc-" first, and
                        // the rest continues from "d".
                        _AddFragment(ref valueFragments, line.Substring(beginIndex, wordBreakIndex + 1 - beginIndex), printerFont, fontWidthMultiplier);

                        beginIndex = wordBreakIndex + 1;
                        wordBreakIndex = beginIndex;

                        printerFont.GetStringWidthInDots(line.Substring(beginIndex, lastIndex - beginIndex), fontWidthMultiplier, out blockWidthSoFar, out widthError);
                    }
                }

            }

            // Whatever remains after the last cut, up to the end of the line, becomes the final
            // fragment.
            _AddFragment(ref valueFragments, line.Substring(beginIndex, lastIndex - beginIndex), printerFont, fontWidthMultiplier);

            return valueFragments;
        }

        /// <summary>
        /// Blank pieces are dropped. The rest are trimmed and then measured, so leading or trailing
        /// spaces, or a trailing '\r', do not count toward width or alignment.
        /// </summary>
        private void _AddFragment(ref List<ValueFragment> valueFragment, string value, PrinterFont font, int fontWidthMultiplier)
        {
            if (value.IsNullOrWhitespace())
            {
                return;
            }

            string trimmedValue = value.Trim();

            int widthInPrinterDots;
            string widthError;
            font.GetStringWidthInDots(trimmedValue, fontWidthMultiplier, out widthInPrinterDots, out widthError);

            valueFragment.Add(new ValueFragment(trimmedValue, widthInPrinterDots));
        }


        /// <summary>
        /// Produces the printable fragments of a text command: an empty list for a null or empty
        /// value, the whole value unwrapped when the block width is zero, or each '\n'-separated
        /// line wrapped on its own to the block width.
        /// </summary>
        protected List<ValueFragment> CreateValueFragments(TagConfigurationItem tagConfigurationItem, TextBasedTagPrintCommandConfigurationItem printCommand)
        {
            string value = printCommand.PrintValue;
                       
            List<ValueFragment> valueFragments = new List<ValueFragment>();
            if (string.IsNullOrEmpty(value))
            {
                return valueFragments;
            }

            int lines = printCommand.LineCount;
            int blockWidthInDots = tagConfigurationItem.Units.WithDpi(PrinterDpi).ToDots(printCommand.BlockWidth);
            // Zero block width means no wrapping; the single fragment gets DotLength 0, and a
            // command configured for more than one line throws NotSupportedException.
            if (blockWidthInDots == 0)
            {
                if (lines > 1)
                {
                    throw new NotSupportedException();
                }
                valueFragments.Add(new ValueFragment(value, 0));
                return valueFragments;
            }

            PrinterFont printerFont = PrinterFonts.GetPrinterFont(printCommand.FontName);

            string[] splitLines = value.Split('\n');
            foreach (string line in splitLines)
            {
                valueFragments.AddRange(SplitFragment(line, blockWidthInDots, printerFont, printCommand));
            }

            return valueFragments;
        }
        
        /// <summary>
        /// Moves a fragment's start point inside its block by the slack, which is the block width
        /// minus the fragment width: no shift for left, half the slack for center, all of it for
        /// right. Rotation decides the axis and sign: +x at 0, -x at 180, -y at 90, +y at 270. Top,
        /// middle and bottom are not handled here.
        /// </summary>
        protected virtual void AlignFragmentInBlock(Units tagUnits, Rotation actualRotation, TextBasedTagPrintCommandConfigurationItem printCommand, ValueFragment fragment, ref int xFragmentDots, ref int yFragmentDots)
        {
            int blockWidthDots = tagUnits.WithDpi(PrinterDpi).ToDots(printCommand.BlockWidth);

            switch (actualRotation)
            {
                case Rotation.Rotation90:
                    switch (printCommand.XYLocation)
                    {
                        case XYLocation.TopLeft:
                        case XYLocation.MiddleLeft:
                        case XYLocation.BottomLeft:
                            break;                            
                        
                        case XYLocation.TopCenter:
                        case XYLocation.MiddleCenter:
                        case XYLocation.BottomCenter:
                            // Integer division rounds the half toward zero. For example, block 300
                            // and fragment 120 shift by 90, and a slack of 101 shifts by 50.
                            yFragmentDots -= (blockWidthDots - fragment.DotLength) / 2;
                            break;
                        
                        case XYLocation.TopRight:
                        case XYLocation.MiddleRight:
                        case XYLocation.BottomRight:
                            yFragmentDots -= (blockWidthDots - fragment.DotLength);
                            break;
                    }
                    break;
                case Rotation.Rotation270:
                    switch (printCommand.XYLocation)
                    {
                        case XYLocation.TopLeft:
                        case XYLocation.MiddleLeft:
                        case XYLocation.BottomLeft:
                            break;


                        case XYLocation.TopCenter:
                        case XYLocation.MiddleCenter:
                        case XYLocation.BottomCenter:
                            yFragmentDots += (blockWidthDots - fragment.DotLength) / 2;
                            break;

                        case XYLocation.TopRight:
                        case XYLocation.MiddleRight:
                        case XYLocation.BottomRight:
                            yFragmentDots += blockWidthDots - fragment.DotLength;
                            break;
                    }
                    break;
                case Rotation.Rotation180:
                    switch (printCommand.XYLocation)
                    {
                        case XYLocation.TopLeft:
                        case XYLocation.MiddleLeft:
                        case XYLocation.BottomLeft:
                            break;

                        case XYLocation.TopCenter:
                        case XYLocation.MiddleCenter:
                        case XYLocation.BottomCenter:
                            xFragmentDots -= (blockWidthDots - fragment.DotLength) / 2;                            
                            break;

                        case XYLocation.TopRight:
                        case XYLocation.MiddleRight:
                        case XYLocation.BottomRight:
                            xFragmentDots -= (blockWidthDots - fragment.DotLength);
                            break;
                    }
                    break;
                // Unrecognised rotations are aligned as unrotated text. A fragment wider than its
                // block gives a negative slack, which reverses the shift.
                case Rotation.Rotation0:
                default:
                    switch (printCommand.XYLocation)
                    {
                        case XYLocation.TopLeft:
                        case XYLocation.MiddleLeft:
                        case XYLocation.BottomLeft:
                            break;
                        case XYLocation.TopCenter:
                        case XYLocation.MiddleCenter:
                        case XYLocation.BottomCenter:
                            xFragmentDots += (blockWidthDots - fragment.DotLength) / 2;
                            break;
                        case XYLocation.TopRight:
                        case XYLocation.MiddleRight:
                        case XYLocation.BottomRight:
                            xFragmentDots += blockWidthDots - fragment.DotLength;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Number of tag data items printed side by side per label for each media style; unlisted
        /// styles print one.
        /// </summary>
        private int _GetRequestedTagDataCount(TagMediaStyle mediaStyle)
        {
            switch (mediaStyle)
            {
                case TagMediaStyle.PeelAndStickWithDoubleIndividual:
                    return 4;
                case TagMediaStyle.PeelAndStickWithIndividual:
                    return 3;
                case TagMediaStyle.PeelAndStickPair:
                    return 2;
                case TagMediaStyle.PeelAndStickIndividual:
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Disposes and clears the connection and also clears PrinterFonts; Initialize has to run
        /// again before any further write.
        /// </summary>
        private void _DisposeDeadConnection()
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }

            PrinterFonts.Clear();
        }

        public void Dispose()
        {
            if (_connection != null)
            {
                _DisposeDeadConnection();
            }
                       
            // Always signalled, even with no connection, so a Print waiting between tags returns
            // Exception instead of continuing.
            interTagReset.Set();        
        }

        /// <summary>
        /// Drops the connection without signalling the event: a Print already waiting finishes its
        /// wait, and its next write then returns Failure with the "not connected" message.
        /// </summary>
        public void Cancel()
        {
            if(_connection != null)
            {
                _DisposeDeadConnection();
            }
            
        }
        #endregion

        /// <summary>
        /// Millimetres per inch, for converting metric lengths.
        /// </summary>
        public const decimal MMPerInch = 25.4M;
    }

    /// <summary>
    /// A piece of wrapped text together with its width in printer dots; AlignFragmentInBlock uses
    /// the width to position it inside its block.
    /// </summary>
    public class ValueFragment
    {
        public ValueFragment(string fragment, int dotLength)
        {
            Fragment = fragment;
            DotLength = dotLength;
        }

        public string Fragment { get; private set; }

        public int DotLength { get; private set; }
    }
}

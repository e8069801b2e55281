/*
 * Turns a receipt configuration and a print job into an ESC/POS byte stream.
 * BuildReceiptPrintCommandSet writes a printer preamble and groups the configured print commands
 * into lines; a line ends at a command with a line feed or at the last command. Each group goes to
 * _BuildReceiptLinePrintCommand, which switches on the command type. Field commands are first
 * resolved against field values through condition checks, lookups and currency or date formatting,
 * and the result is stored back on the configuration item with SetPrintValue. They are then laid
 * out in a fixed-width character buffer that is flushed as an ASCII line, while barcodes,
 * signatures, cuts and drawer pulses write their bytes directly. Blocks and repeater rows recurse
 * through _ProcessBlock with their own field values, and one dictionary of named currency amounts
 * is shared across the whole receipt, so later sums can use amounts printed earlier.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using BrisaLio.Core;
using BrisaLio.Core.Configuration;
using BrisaLio.Core.Strings;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;



namespace BrisaLio.TPS.PrintServer.ReceiptPrinters
{
    /// <summary>
    /// Supplies the ESC/POS versions of ReceiptPrinter's receipt-building, ping and status members;
    /// layout state lives in locals and parameters passed between the private methods, apart from
    /// the print values stored on configuration items.
    /// </summary>
    public class EscPosReceiptPrinter : ReceiptPrinter
    {

        /// <summary>
        /// Single control bytes that the command arrays below are built from; LF is also appended
        /// on its own to end each printed line.
        /// </summary>
        private const byte DLE = 0x10;
        private const byte EOT = 0x04;
        private const byte ESC = 0x1b;
        private const byte GS = 0x1d;
        private const byte LF = 0x0a;

        /// <summary>
        /// Every receipt starts with InitializePrinter, ClearPrintModes and ResetLineFeed, in that
        /// order, so each job begins from the same print mode and line spacing whatever the
        /// previous job left set.
        /// </summary>
        private readonly byte[] InitializePrinter = { ESC, 0x40 };
        private readonly byte[] ClearPrintModes = { ESC, 0x21, 0x00 };
        private readonly byte[] Cut = { GS, 0x56, 0x42, 0x05 };
        /// <summary>
        /// A CashDrawer command sends both sequences back to back; they differ only in their third
        /// byte.
        /// </summary>
        private readonly byte[] CashDrawer1 = { ESC, 0x70, 0x00, 0x32, 0xfa };
        private readonly byte[] CashDrawer2 = { ESC, 0x70, 0x01, 0x32, 0xfa };
        private readonly byte[] InitBitImageMode = { ESC, 0x2a };
        private readonly byte[] TransmitPrinterStatus = { DLE, EOT, 0x01 };
        private readonly byte[] TransmitPrinterOffLineStatus = { DLE, EOT, 0x02 };
        private readonly byte[] TransmitPrinterErrorStatus = { DLE, EOT, 0x03 };
        private readonly byte[] TransmitPrinterPaperRollSensorStatus = { DLE, EOT, 0x04 };
        private readonly byte[] AlignLeft = { ESC, 0x61, 0x00 };
        private readonly byte[] AlignCenter = { ESC, 0x61, 0x01 };
        private readonly byte[] AlignRight = { ESC, 0x61, 0x02 };
        /// <summary>
        /// Signatures switch to ZeroLineFeed so stacked 24-dot bands touch, then restore
        /// ResetLineFeed, the same spacing the preamble sets.
        /// </summary>
        private readonly byte[] ZeroLineFeed = { ESC, 0x33, 0x00 };
        private readonly byte[] ResetLineFeed = { ESC, 0x33, 53 };



        #region Private Methods 

        /// <summary>
        /// Reports whether a command must be skipped: it fails when any name in
        /// ConditionalValueNames is absent from fieldValues. Only presence is tested, never the
        /// value, and a command with no names always passes. Example: names ["Tip"] with no Tip
        /// value returns true, and the caller drops the command.
        /// </summary>
        private bool _FailsCondition(ReceiptPrintCommandConfigurationItem printCommand, IReceiptFieldValues fieldValues)
        {

            if (printCommand.ConditionalValueNames.Count == 0)
            {

                return false;
            }

            foreach (string conditionalValueName in printCommand.ConditionalValueNames)
            {

                if (!fieldValues.ContainsValue(conditionalValueName))
                {

                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Pre processes the field.  Returns true if successful, false if the parent line should not be printed.
        /// </summary>
        /// <returns><c>true</c>, if fieldation was preprocessed, <c>false</c> otherwise.</returns>
        /// <param name="receiptConfigurationItem">Receipt configuration item.</param>
        /// <param name="receiptPrintJob">Receipt print job.</param>
        /// <param name="fieldValues">Field values.</param>
        /// <param name="currencyPrintCommand">Currency print command.</param>
        /// <param name="currencySummationSet">Currency summation set.</param>
        private bool _PreprocessField(ReceiptConfigurationItem receiptConfigurationItem, ReceiptPrintJob receiptPrintJob, IReceiptFieldValues fieldValues, CurrencyReceiptPrintCommandConfigurationItem currencyPrintCommand, Dictionary<string, decimal> currencySummationSet)
        {

            // A false result from any of these overloads makes the caller abandon the rest of the
            // current line, so both a failed condition and a missing value suppress the amount
            // instead of printing zero.
            if (_FailsCondition(currencyPrintCommand, fieldValues))
            {

                return false;
            }

            object currency;

            if (!fieldValues.TryGetValue(currencyPrintCommand.ValueName, out currency))
            {

                return false;
            }

            // The stored value must be a boxed decimal; a boxed double or int throws
            // InvalidCastException on this unboxing.
            decimal currencyValue = (decimal)currency;

            // _FormatCurrency also records the signed amount under the command's SummationName,
            // which is how later CurrencySum commands can see it.
            currencyPrintCommand.SetPrintValue(_FormatCurrency(currencyPrintCommand, currencyValue, receiptPrintJob, currencySummationSet));

            return true;
        }


        /// <summary>
        /// Pre processes the field.  Returns true if successfull and the field is not empty, false if the field was empty.
        /// </summary>
        /// <returns><c>true</c>, if field was preprocessed, <c>false</c> otherwise.</returns>
        /// <param name="receiptConfigurationItem">Receipt configuration item.</param>
        ///   <param name="receiptPrintJob">Receipt print job.</param>
        /// <param name="fieldValues">Field values.</param>
        /// <param name="currencyPrintCommand">Currency print command.</param>
        /// <param name="currencySummationSet">Currency summation set.</param>
        private bool _PreprocessField(ReceiptConfigurationItem receiptConfigurationItem, ReceiptPrintJob receiptPrintJob, IReceiptFieldValues fieldValues, CurrencyRepeaterSumReceiptPrintCommandConfigurationItem currencyPrintCommand, Dictionary<string, decimal> currencySummationSet)
        {

            if (_FailsCondition(currencyPrintCommand, fieldValues))
            {

                return false;
            }

            decimal currencyValue;

            // Repeater sums come from the print job rather than from fieldValues, so the lookup is
            // the same inside and outside a repeater block; a missing sum suppresses the line.
            if (!receiptPrintJob.TryGetRepeaterSum(currencyPrintCommand.ValueName, out currencyValue))
            {

                return false;
            }


            currencyPrintCommand.SetPrintValue(_FormatCurrency(currencyPrintCommand, currencyValue, receiptPrintJob, currencySummationSet));

            return true;
        }


        /// <summary>
        /// Pre processes the field.  Returns true if successful, false if unsuccessful.
        /// </summary>
        /// <returns><c>true</c>, if field was preprocessed, <c>false</c> otherwise.</returns>
        /// <param name="receiptConfigurationItem">Receipt configuration item.</param>
        /// <param name="receiptPrintJob">Receipt print job.</param>
        /// <param name="fieldValues">Field values.</param>
        /// <param name="currencyPrintCommand">Currency print command.</param>
        /// <param name="currencySummationSet">Currency summation set.</param>
        private bool _PreprocessField(ReceiptConfigurationItem receiptConfigurationItem, ReceiptPrintJob receiptPrintJob, IReceiptFieldValues fieldValues, CurrencySumReceiptPrintCommandConfigurationItem currencyPrintCommand, Dictionary<string, decimal> currencySummationSet)
        {

            if (_FailsCondition(currencyPrintCommand, fieldValues))
            {

                return false;
            }


            // Totals named entries of the shared summation set; names without an entry add
            // nothing, so the result is 0.00 instead of a failure when none exist yet. A leading
            // '-' subtracts: with Subtotal = 10.00 and Discount = 2.50, names ["Subtotal",
            // "-Discount"] give 7.50.
            decimal currencyTotal = 0.0M;

            foreach (string summationName in currencyPrintCommand.SummationNames)
            {

                string localSummationName = summationName;
                decimal summationValue;
                bool useNegative = false;

                if (localSummationName.StartsWith("-"))
                {

                    useNegative = true;
                    localSummationName = localSummationName.Substring(1);
                }

                // Only amounts already formatted earlier in this receipt are present, so a sum
                // must come after the commands it totals in print order.
                if (currencySummationSet.TryGetValue(localSummationName, out summationValue))
                {

                    currencyTotal += useNegative ? -summationValue : summationValue;
                }
            }


            // Passing the total through _FormatCurrency lets a sum carry its own SummationName, so
            // sums can feed later sums.
            currencyPrintCommand.SetPrintValue(_FormatCurrency(currencyPrintCommand, currencyTotal, receiptPrintJob, currencySummationSet));

            return true;
        }


        /// <summary>
        /// Formats the currency.  Will add the value to the summation set if SummationName is provided.
        /// </summary>
        /// <returns>The currency.</returns>
        /// <param name="currencyPrintCommand">Currency print command.</param>
        /// <param name="currency">Value.</param>
        /// <param name="receiptPrintJob">Receipt print job.</param>
        /// <param name="currencySummationSet">Currency summation set.</param>
        private string _FormatCurrency(CurrencyReceiptPrintCommandConfigurationItem currencyPrintCommand, decimal currency, ReceiptPrintJob receiptPrintJob, Dictionary<string, decimal> currencySummationSet)
        {

            // The signed, unrounded amount is stored before formatting; a later command with the
            // same SummationName overwrites it, and a blank name stores nothing.
            if (!string.IsNullOrWhiteSpace(currencyPrintCommand.SummationName))
            {

                currencySummationSet[currencyPrintCommand.SummationName] = currency;
            }


            // The digits are assembled by hand from the absolute value, so the job's
            // DecimalCharacter is used regardless of culture. Math.Round defaults to banker's
            // rounding, so 0.125 becomes 0.12. Example: -1234.567 rounds to 1234.57; hundreds =
            // 123457 / 100 = 1234; tensAndOnes = (1234.57 - 1234) * 100 = 57; the text is "1234" +
            // DecimalCharacter + "57".
            decimal absValue = Math.Round(Math.Abs(currency), 2);
            int hundreds = (int)(absValue * 100M) / 100;
            int tensAndOnes = (int)((absValue - hundreds) * 100M);
            string currencyFormatString = string.Format("{0:0}{1}{2:00}", hundreds, receiptPrintJob.DecimalCharacter, tensAndOnes);


            // The symbol goes inside the sign marker, so with a symbol of '$' and brackets the
            // example prints ($1234.57).
            if (currencyPrintCommand.ShowCurrencySymbol)
            {

                currencyFormatString = receiptPrintJob.CurrencySymbol + currencyFormatString;
            }


            // Zero takes this branch, so it never gets a sign or brackets.
            if (currency >= 0.0M)
            {

                return currencyFormatString;
            }


            // Brackets is also the fallback for any other NegativeValueIndicator value.
            switch (receiptPrintJob.NegativeValueIndicator)
            {

                case (NegativeValueIndicator.MinusSign):
                    currencyFormatString = "-" + currencyFormatString;
                    break;

                case (NegativeValueIndicator.Brackets):
                default:
                    currencyFormatString = "(" + currencyFormatString + ")";
                    break;
            }


            return currencyFormatString;
        }


        /// <summary>
        /// Pre processes the field.  Returns true if successful, false if unsuccessful..
        /// </summary>
        /// <returns><c>true</c>, if field was preprocessed, <c>false</c> otherwise.</returns>
        /// <param name="receiptConfigurationItem">Receipt configuration item.</param>
        /// <param name="receiptPrintJob">Receipt print job.</param>
        /// <param name="fieldValues">Field values.</param>
        /// <param name="datePrintCommand">Date print command.</param>
        private bool _PreprocessField(ReceiptConfigurationItem receiptConfigurationItem, ReceiptPrintJob receiptPrintJob, IReceiptFieldValues fieldValues, DateTimeFieldReceiptPrintCommandConfigurationItem datePrintCommand)
        {

            if (_FailsCondition(datePrintCommand, fieldValues))
            {

                return false;
            }

            object date;
            if (!fieldValues.TryGetValue(datePrintCommand.ValueName, out date))
            {

                return false;
            }
            // The value must be a boxed DateTime or the cast throws. ToLocalTime leaves Local
            // values unchanged and treats Unspecified ones as UTC, so the stored Kind decides the
            // printed clock time; FormatString is applied with the current culture.
            DateTime localDateTime = (DateTime)date;
            datePrintCommand.SetPrintValue(localDateTime.ToLocalTime().ToString(datePrintCommand.FormatString));

            return true;
        }

        /// <summary>
        /// Pre processes the field.  Returns true if successful, false if unsuccessful..
        /// </summary>
        /// <returns><c>true</c>, if field was preprocessed, <c>false</c> otherwise.</returns>
        /// <param name="fieldValues">Field values.</param>
        /// <param name="formattedTextPrintCommand">Formatted text print command.</param>
        private bool _PreprocessField(IReceiptFieldValues fieldValues, TextFieldReceiptPrintCommandConfigurationItem formattedTextPrintCommand)
        {

            if (_FailsCondition(formattedTextPrintCommand, fieldValues))
            {

                return false;
            }

            // ValueName is a template here, not a lookup key; fragmentBuilder is only scanned for
            // field names while printValue receives the substitutions.
            StringBuilder fragmentBuilder = new StringBuilder(formattedTextPrintCommand.ValueName);
            //  Cover the case where the format string does not contain any fields to be subbed.
            StringBuilder printValue = new StringBuilder(formattedTextPrintCommand.ValueName);
            IEnumerable<string> fields = fragmentBuilder.GetDelimitedFields("{", "}");

            foreach (string field in fields)
            {
                
                // A placeholder whose name has no value stays in the output as literal text,
                // braces included, and a found value must be a string or the cast throws. Example:
                // template "Table {TableNo}" with TableNo = "12" prints "Table 12".
                if (!fieldValues.TryGetValue(field, out object fieldValue))
                {

                    continue;
                }

                printValue.Replace(
                    "{" + field + "}",
                    (string)fieldValue
                );
            }

            formattedTextPrintCommand.SetPrintValue(printValue.ToString());

            return true;
        }
        #endregion

        #region Receipt Printing Public Methods

        /// <summary>
        /// Walks the receipt's top-level commands in order, collecting them until one has
        /// HasLineFeed or the list ends, then renders that group. The print job is passed both as
        /// the job and as the field source, so top-level fields read from the job itself. Returns
        /// false with error set when a line fails; a failed condition is not an error.
        /// </summary>
        protected override bool BuildReceiptPrintCommandSet(ReceiptPrintJob printJob, ReceiptConfigurationItem receiptConfigurationItem, MemoryStream printCommandSet, out string error)
        {

            XArgumentChecker.ThrowIfNull(printCommandSet, "printCommandSet");


            // Named currency amounts shared by every line, block and repeater row of this receipt,
            // so sums can see amounts printed anywhere earlier in it.
            Dictionary<string, decimal> currencyValues = new Dictionary<string, decimal>();

            //  Make a copy so we can build a line
            //  Then collapse that down into a single line command
            List<ReceiptPrintCommandConfigurationItem> linePrintCommands = new List<ReceiptPrintCommandConfigurationItem>();
            //  Each line might consist of print commands (i.e. field text)  and the line ending, a/k/a line feed.
            XConfigurationList<ReceiptPrintCommandConfigurationItem> printCommands = receiptConfigurationItem.PrintCommands;

            // The preamble is appended after whatever the stream already holds; the stream is
            // never cleared here.
            printCommandSet.Append(InitializePrinter).Append(ClearPrintModes).Append(ResetLineFeed);

            for (int line = 0; line < printCommands.Count(); line++)
            {

                ReceiptPrintCommandConfigurationItem printCommand = printCommands[line];

                linePrintCommands.Add(printCommand);


                // The last command closes a group even without a line feed, so no trailing
                // commands go unrendered; a receipt with no commands emits only the preamble.
                if (printCommand.HasLineFeed || (line == (printCommands.Count() - 1)))
                {

                    if (!_BuildReceiptLinePrintCommand(currencyValues, printJob, printJob, receiptConfigurationItem, null, linePrintCommands, printCommandSet, out error))
                    {

                        return false;
                    }

                    //  Reset it to empty.
                    linePrintCommands = new List<ReceiptPrintCommandConfigurationItem>();
                }
            }  //  for: printCommand:  printCommandSet

            error = null;
            return true;
        }


        /// <summary>
        /// Draws whatever signatureItem.PrintValue holds, so the caller must set the print value
        /// first; the image is centred and built from 24-dot bands, one LF per band.
        /// </summary>
        private void DrawSignature(MemoryStream printCommandSet, SignatureReceiptPrintCommandConfigurationItem signatureItem)
        {

            //  Loop:
            //      1.  Define 24 Dot bit image mode;
            //      2.  Draw 24 Dot Image;
            //      3.  Line Feed
            SignatureLines sig = new SignatureLines(signatureItem.PrintValue);

            // The column count goes out as two bytes, low byte first: 400 columns gives wl = 144
            // and wr = 1, since 1 * 256 + 144 = 400.
            int w = sig.Width;
            byte wl = (byte)(w & 0xff);
            byte wr = (byte)(w >> 8 & 0xff);

            // The LF leaves any partly printed text line before the image starts, and centring
            // applies to every band that follows.
            printCommandSet.Append(ZeroLineFeed)
                           .Append(LF)
                           .Append(AlignCenter);

            // Only whole 24-row bands print because Height / 24 truncates; a 100-row signature
            // prints 4 bands and leaves its last 4 rows out.
            for (int y = 0; y < (sig.Height / 24); y++)
            {

                //  Mode 33:
                //      24 dot double density.
                printCommandSet.Append(InitBitImageMode)
                                .Append(33)
                                .Append(wl)
                                .Append(wr)
                                .Append(DrawSignatureLine(sig, y))
                                .Append(LF);
            }

            // Restores left alignment and the preamble's line spacing so text after the image
            // prints normally.
            printCommandSet.Append(AlignLeft)
                            .Append(ResetLineFeed);
        }


        /// <summary>
        /// For band yoffset, byte yl of column x holds rows yoffset * 24 + yl * 8 through +7.
        /// Example: band 1, yl = 2, yb = 0 tests row 40 and sets bit 7 of bs[x * 3 + 2].
        /// </summary>
        private byte[] DrawSignatureLine(SignatureLines signature, int yoffset)
        {

            // In 24-dot mode each column is 3 bytes of 8 vertical dots, with the top dot in the
            // most significant bit. The loop variable x steps across the columns.
            byte[] bs = new byte[signature.Width * 3];

            for (int x = 0; x < signature.Width; x++)
            {
                for (int yl = 0; yl < 3; yl++)
                {

                    byte b = 0;

                    for (int yb = 0; yb < 8; yb++)
                    {

                        if (signature.GetPoint(x, yoffset * 24 + yl * 8 + yb))
                        {

                            b = (byte)(b | (byte)(1 << (7 - yb)));
                        }
                    }

                    bs[x * 3 + yl] = b;
                }
            }

            return bs;
        }

        /// <summary>
        /// Emits one 424-column 24-dot image row of alternating stripes: 424 splits into wl = 168
        /// and wr = 1. bit flips at columns 0, 15, 30 and so on, so 15-column runs of 15 (low four
        /// bits set) alternate with runs of 240 (high four bits set). With the top dot in the most
        /// significant bit, each byte lights either its lower or its upper four dots, and three
        /// equal bytes per column repeat that down the band.
        /// </summary>
        private void DrawChecker(MemoryStream printCommandSet)
        {

            short w = 424;
            byte wl = (byte)(w & 0xff);
            byte wr = (byte)(w >> 8 & 0xff);

            // Built in its own stream and copied in one append; no left margin is applied.
            MemoryStream bs = new MemoryStream();


            bs.Append(InitBitImageMode)
              .Append(33)
              .Append(wl)
              .Append(wr);

            bool bit = false;

            for (int x = 0; x < w; x++)
            {

                //  So between blips
                if (x % 15 == 0)
                {
                    bit = !bit;
                }

                byte b = bit ? (byte)15 : (byte)240;
                bs.Append(b);
                bs.Append(b);
                bs.Append(b);
            }

            bs.Append(LF);

            printCommandSet.Append(bs.ToArray());
        }
        #endregion

        #region "Private Methods"

        /// <summary>
        /// Renders one line group. Text-like commands write into workingLine, a receipt-width
        /// character buffer several commands can share; it is flushed when a command ends the line,
        /// when a currency amount is placed, or at the end of the group. Barcodes, signatures,
        /// cuts, drawer pulses and blank lines write straight to the stream, so they come out ahead
        /// of text still waiting in the buffer. Returns false with error only for unresolved blocks
        /// or repeater data; unknown command types throw.
        /// </summary>
        private bool _BuildReceiptLinePrintCommand(Dictionary<string, decimal> currencySummationSet, ReceiptPrintJob printJob, IReceiptFieldValues fieldValues, ReceiptConfigurationItem receiptConfigurationItem, string parentBlockName, List<ReceiptPrintCommandConfigurationItem> linePrintCommands, MemoryStream printCommandSet, out string error)
        {

            error = null;
            int x = linePrintCommands.Count;
            int repeat = 0;
            char[] workingLine = null;

            for (repeat = 0; repeat < x; repeat++)
            {

                ReceiptPrintCommandConfigurationItem printCommand = linePrintCommands[repeat];
                ReceiptPrintCommandType printCommandType = printCommand.PrintCommandType;


                switch (printCommandType)
                {

                    case (ReceiptPrintCommandType.Checker):
                    // Checker commands add no bytes on this path.
                    break;


                    case (ReceiptPrintCommandType.Cut):
                    printCommandSet.Append(Cut);
                    break;


                    case (ReceiptPrintCommandType.Signature):
                    SignatureReceiptPrintCommandConfigurationItem signatureConfigurationItem = (SignatureReceiptPrintCommandConfigurationItem)printCommand;
                    if (_FailsCondition(signatureConfigurationItem, fieldValues))
                    {

                        // A failed condition returns true, which silently drops this command and
                        // every later command on the same line, while the receipt carries on.
                        // Formatted text behaves the same way.
                        return true;
                    }

                    //  New process builds the print commands, so we can have different sigs on the same doc.
                    if (fieldValues.TryGetValue(signatureConfigurationItem.ValueName, out object temp))
                    {

                        // When the field is absent the item keeps the PrintValue it already holds,
                        // which is then drawn; a found value must be a string.
                        signatureConfigurationItem.SetPrintValue((string)temp);
                    }
                    DrawSignature(printCommandSet, signatureConfigurationItem);
                    break;


                    case (ReceiptPrintCommandType.CashDrawer):
                    printCommandSet.Append(CashDrawer1)
                                   .Append(CashDrawer2);
                    break;


                    case (ReceiptPrintCommandType.BlankLines):
                    LineFeedReceiptPrintCommandConfigurationItem lineFeedPrintCommand = (LineFeedReceiptPrintCommandConfigurationItem)printCommand;


                    if (_FailsCondition(lineFeedPrintCommand, fieldValues))
                    {

                        return true;
                    }

                    // Repeat sets the number of LFs, and zero or negative emits none; they go
                    // straight to the stream, ahead of any buffered text on the line.
                    for (int xx = 0; xx < lineFeedPrintCommand.Repeat; xx++)
                    {
                        printCommandSet.Append(LF);
                    }
                    break;


                    case (ReceiptPrintCommandType.Currency):
                    CurrencyReceiptPrintCommandConfigurationItem currencyPrintCommand = (CurrencyReceiptPrintCommandConfigurationItem)printCommand;

                    if (!_PreprocessField(receiptConfigurationItem, printJob, fieldValues, currencyPrintCommand, currencySummationSet))
                    {

                        // Returning here also skips the flush at the end of this method, so text
                        // placed in workingLine by earlier commands on this line is not printed
                        // either.
                        return true;
                    }

                    _ApplyLineCommandValue(printJob.DecimalCharacter, receiptConfigurationItem, currencyPrintCommand, printCommandSet, ref workingLine);
                    break;


                    case (ReceiptPrintCommandType.CurrencySum):
                    CurrencySumReceiptPrintCommandConfigurationItem sumPrintCommand = (CurrencySumReceiptPrintCommandConfigurationItem)printCommand;

                    if (!_PreprocessField(receiptConfigurationItem, printJob, fieldValues, sumPrintCommand, currencySummationSet))
                    {
                        // error has not been set on this path, so this returns true and the line
                        // is dropped like the other cases.
                        return (string.IsNullOrWhiteSpace(error));
                    }

                    _ApplyLineCommandValue(printJob.DecimalCharacter, receiptConfigurationItem, sumPrintCommand, printCommandSet, ref workingLine);
                    break;


                    case (ReceiptPrintCommandType.CurrencyRepeaterSum):
                    CurrencyRepeaterSumReceiptPrintCommandConfigurationItem repeaterSumPrintCommand = (CurrencyRepeaterSumReceiptPrintCommandConfigurationItem)printCommand;

                    if (!_PreprocessField(receiptConfigurationItem, printJob, fieldValues, repeaterSumPrintCommand, currencySummationSet))
                    {

                        return true;
                    }

                    _ApplyLineCommandValue(printJob.DecimalCharacter, receiptConfigurationItem, repeaterSumPrintCommand, printCommandSet, ref workingLine);
                    break;


                    //  This is a custom field and requires preprocessing.
                    case (ReceiptPrintCommandType.Code39BarCode):
                    case (ReceiptPrintCommandType.FormattedTextField):
                    // Code39BarCode commands are cast to the formatted-text type and printed as
                    // substituted text through the text layout, not through the barcode builder.
                    FormattedTextFieldReceiptPrintCommandConfigurationItem formattedTextPrintCommand = (FormattedTextFieldReceiptPrintCommandConfigurationItem)printCommand;

                    if (!_PreprocessField(fieldValues, formattedTextPrintCommand))
                    {

                        // A failed condition here skips the rest of the line, and the receipt
                        // carries on.
                        return true;
                    }
                    _ApplyLineCommandValue(receiptConfigurationItem, formattedTextPrintCommand, printCommandSet, ref workingLine);
                    break;


                    case (ReceiptPrintCommandType.StaticField):
                    case (ReceiptPrintCommandType.StaticText):
                    // Static items go straight to layout with their configured PrintValue; no
                    // condition is checked for them.
                    TextBasedReceiptPrintCommandConfigurationItem staticTextPrintCommand = (TextBasedReceiptPrintCommandConfigurationItem)printCommand;
                    _ApplyLineCommandValue(receiptConfigurationItem, staticTextPrintCommand, printCommandSet, ref workingLine);
                    break;


                    case (ReceiptPrintCommandType.TextField):
                    case (ReceiptPrintCommandType.Signature2):
                    TextFieldReceiptPrintCommandConfigurationItem textPrintCommand = (TextFieldReceiptPrintCommandConfigurationItem)printCommand;

                    if (_FailsCondition(textPrintCommand, fieldValues))
                    {

                        return true;
                    }

                    // Signature2 shares this text path, so its value prints as plain text; a
                    // missing value leaves the configured PrintValue in place.
                    if (fieldValues.TryGetValue(textPrintCommand.ValueName, out object textValue))
                    {

                        textPrintCommand.SetPrintValue((string)textValue);
                    }

                    _ApplyLineCommandValue(receiptConfigurationItem, textPrintCommand, printCommandSet, ref workingLine);
                    break;


                    case (ReceiptPrintCommandType.Code39BarCodeField):
                    Code39BarcodeFieldReceiptPrintCommandConfigurationItem code39BarCodeItem = (Code39BarcodeFieldReceiptPrintCommandConfigurationItem)printCommand;

                    if (_FailsCondition(code39BarCodeItem, fieldValues))
                    {

                        return true;
                    }

                    if (fieldValues.TryGetValue(code39BarCodeItem.ValueName, out object code39BarCodeValue))
                    {

                        code39BarCodeItem.SetPrintValue((string)code39BarCodeValue);
                    }

                    // Barcode bytes bypass workingLine and the left margin; the barcode's own
                    // alignment commands position it and an LF follows.
                    _AppendLineCommand(printCommandSet, _BuildBarcodeCommand(code39BarCodeItem), receiptConfigurationItem, true, true);
                    break;


                    case (ReceiptPrintCommandType.Code128BarCodeField):
                    Code128BarcodeFieldReceiptPrintCommandConfigurationItem code128BarCodeItem = (Code128BarcodeFieldReceiptPrintCommandConfigurationItem)printCommand;

                    if (_FailsCondition(code128BarCodeItem, fieldValues))
                    {

                        return true;
                    }

                    if (fieldValues.TryGetValue(code128BarCodeItem.ValueName, out object code128BarCodeValue))
                    {

                        code128BarCodeItem.SetPrintValue((string)code128BarCodeValue);
                    }

                    // The Code128 command is built as a string, so each char is narrowed to one
                    // byte here; every setting and data character must fit in 0–255.
                    _AppendLineCommand(printCommandSet, _BuildCode128BarcodeCommand(code128BarCodeItem).Select(c => (byte)c).ToArray(), receiptConfigurationItem, true, true);
                    break;


                    case (ReceiptPrintCommandType.DateTime):
                    case (ReceiptPrintCommandType.DateField):
                    DateTimeFieldReceiptPrintCommandConfigurationItem dateTimePrintCommand = (DateTimeFieldReceiptPrintCommandConfigurationItem)printCommand;

                    if (!_PreprocessField(receiptConfigurationItem, printJob, fieldValues, dateTimePrintCommand))
                    {

                        return true;
                    }

                    _ApplyLineCommandValue(receiptConfigurationItem, dateTimePrintCommand, printCommandSet, ref workingLine);
                    break;


                    case (ReceiptPrintCommandType.ReceiptBlock):
                    ReceiptBlockPrintCommandConfigurationItem blockPrintCommand = (ReceiptBlockPrintCommandConfigurationItem)printCommand;

                    if (_FailsCondition(blockPrintCommand, fieldValues))
                    {

                        return true;
                    }

                    // Blocks are matched by exact, case-sensitive Name in Config, and the first
                    // match wins when names repeat.
                    ReceiptBlockConfigurationItem receiptBlock = Config.ReceiptBlocks.FirstOrDefault(b => b.Name == blockPrintCommand.ValueName);

                    if (receiptBlock == null)
                    {

                        error = string.Format("Unknown Receipt Block '{0}' referenced in '{1}'", blockPrintCommand.ValueName, string.IsNullOrWhiteSpace(parentBlockName) ? receiptConfigurationItem.Name : parentBlockName);
                        return false;
                    }

                    // Nested blocks keep the current fieldValues and share the summation set;
                    // errors inside name the block that holds the missing reference.
                    if (!_ProcessBlock(currencySummationSet, receiptConfigurationItem, printJob, receiptBlock, fieldValues, printCommandSet, out error))
                    {

                        return false;
                    }
                    break;


                    case (ReceiptPrintCommandType.ReceiptRepeater):
                    ReceiptRepeaterBlockPrintCommandConfigurationItem repeaterBlockPrintCommand = (ReceiptRepeaterBlockPrintCommandConfigurationItem)printCommand;

                    if (_FailsCondition(repeaterBlockPrintCommand, fieldValues))
                    {

                        return true;
                    }

                    receiptBlock = Config.ReceiptRepeaterBlocks.FirstOrDefault(b => b.Name == repeaterBlockPrintCommand.ValueName);

                    if (receiptBlock == null)
                    {

                        error = string.Format("Unknown Receipt Repeater Block '{0}' referenced in '{1}'", repeaterBlockPrintCommand.ValueName, string.IsNullOrWhiteSpace(parentBlockName) ? receiptConfigurationItem.Name : parentBlockName);
                        return false;
                    }

                    object repeaterValue;
                    // Repeater data is read from the print job, not the current fieldValues, so a
                    // repeater inside another block still draws from job-level data.
                    if (!printJob.TryGetValue(repeaterBlockPrintCommand.RepeaterDataName, out repeaterValue))
                    {

                        error = string.Format("Unknown Receipt Repeater Data '{0}' referenced in '{1}'", repeaterBlockPrintCommand.RepeaterDataName, string.IsNullOrWhiteSpace(parentBlockName) ? receiptConfigurationItem.Name : parentBlockName);
                        return false;
                    }

                    RepeaterData repeaterData = (RepeaterData)repeaterValue;

                    // The cast to List<IReceiptFieldValues> must succeed; each row renders the
                    // whole block with that row as its field values, so fields inside the block
                    // resolve per row, and an empty list prints nothing.
                    foreach (IReceiptFieldValues repeaterFieldValues in (List<IReceiptFieldValues>)repeaterData)
                    {

                        if (!_ProcessBlock(currencySummationSet, receiptConfigurationItem, printJob, receiptBlock, repeaterFieldValues, printCommandSet, out error))
                        {

                            return false;
                        }
                    }
                    break;


                    default:
                    // Any command type not listed, including enum values added later, stops the
                    // whole receipt with this exception.
                    throw new NotSupportedException(string.Format("Print Command Type '{0}' is not yet supported", printCommandType.ToString()));
                }
            }  //  for: x:  commandCount

            if (workingLine != null)
            {

                // Flushes text still in the buffer when the group's last command did not end the
                // line; Encoding.ASCII turns characters outside ASCII into '?'.
                _AppendLineCommand(printCommandSet, Encoding.ASCII.GetBytes(new string(workingLine).TrimEnd()), receiptConfigurationItem, true);
                workingLine = null;
            }

            error = null;
            return true;
        }


        /// <summary>
        /// Renders a block's commands with the same line grouping as the top level, but resolves
        /// fields from blockFieldValues and names this block in error messages. Stops at the first
        /// failing line and passes its error back.
        /// </summary>
        private bool _ProcessBlock(Dictionary<string, decimal> currencySummationSet, ReceiptConfigurationItem receiptConfigurationItem, ReceiptPrintJob printJob, ReceiptBlockConfigurationItem blockConfigurationItem, IReceiptFieldValues blockFieldValues, MemoryStream printCommandSet, out string error)
        {

            error = null;

            List<ReceiptPrintCommandConfigurationItem> blockPrintCommands = blockConfigurationItem.PrintCommands.ToList();
            List<ReceiptPrintCommandConfigurationItem> linePrintCommands = new List<ReceiptPrintCommandConfigurationItem>();

            for (int z = 0; z < blockPrintCommands.Count(); z++)
            {

                ReceiptPrintCommandConfigurationItem printCommand = blockPrintCommands[z];

                linePrintCommands.Add(printCommand);

                if (printCommand.HasLineFeed || (z == (blockPrintCommands.Count() - 1)))
                {

                    if (!_BuildReceiptLinePrintCommand(currencySummationSet, printJob, blockFieldValues, receiptConfigurationItem, blockConfigurationItem.Name, linePrintCommands, printCommandSet, out error))
                    {

                        return false;
                    }


                    linePrintCommands = new List<ReceiptPrintCommandConfigurationItem>();
                }
            }


            return true;
        }


        private byte[] _BuildBarcodeCommand(BarcodeBasedFieldReceiptPrintCommandConfigurationItem configurationItem)
        {

            // Any Alignment value not matched below keeps the centred default.
            byte[] alignment = AlignCenter;

            switch (configurationItem.Alignment)
            {

                case (ReceiptAlignment.LeftAligned):
                alignment = AlignLeft;
                break;

                case (ReceiptAlignment.Centered):
                alignment = AlignCenter;
                break;

                case (ReceiptAlignment.RightAligned):
                alignment = AlignRight;
                break;
            }


            // Height, width multiplier, human-readable text location and font are each cast to one
            // byte, so configured values must fit in 0–255.
            byte[] settingsCommand = { GS, 0x68, ((byte)configurationItem.HeightInDots), GS, 0x77, ((byte)configurationItem.WidthMultiplier), GS, 0x48, ((byte)configurationItem.HumanReadableLocation), GS, 0x66, ((byte)configurationItem.HumanReadableFont) };

            byte[] barCodeValue = Encoding.ASCII.GetBytes(configurationItem.PrintValue);
            // Code39 items use type 0x45 and all others 0x49, the same type byte the Code128
            // string spells as 'I'; the length travels as one byte, so the value must stay within
            // 255 ASCII bytes.
            byte barCodeType = (configurationItem is Code39BarcodeFieldReceiptPrintCommandConfigurationItem) ? (byte)0x45 : (byte)0x49;
            byte[] barCodeCommand = { GS, 0x6b, barCodeType, ((byte)barCodeValue.Length) };

            MemoryStream stb = new MemoryStream();

            // Alignment is set just before the barcode and reset to left after it so following
            // text is unaffected.
            stb.Append(settingsCommand)
                .Append(alignment)
                .Append(barCodeCommand)
                .Append(barCodeValue)
                .Append(AlignLeft);

            return stb.ToArray();
        }


        private string _BuildCode128BarcodeCommand(Code128BarcodeFieldReceiptPrintCommandConfigurationItem configurationItem)
        {

            byte[] alignment = AlignCenter;

            switch (configurationItem.Alignment)
            {

                case (ReceiptAlignment.LeftAligned):
                alignment = AlignLeft;
                break;

                case (ReceiptAlignment.Centered):
                alignment = AlignCenter;
                break;

                case (ReceiptAlignment.RightAligned):
                alignment = AlignRight;
                break;
            }


            string code128BarCodeString = string.Format(
                "\u001Dh{0}\u001Dw{1}\u001DH{2}\u001Df{3}{4}\u001DkI{5}{{B{6}{7}",
                (char)configurationItem.HeightInDots,
                (char)configurationItem.WidthMultiplier,
                (char)configurationItem.HumanReadableLocation,
                (char)configurationItem.HumanReadableFont,
                Encoding.ASCII.GetString(alignment),
                (char)(configurationItem.PrintValue.Length + 2),
                configurationItem.PrintValue,
                Encoding.ASCII.GetString(AlignLeft)
            );

            return code128BarCodeString;
        }


        /// <summary>
        /// Places a currency amount so its decimal character lands on a fixed column, 1-based,
        /// taken from the item when positive and otherwise from the receipt. Example: column 40
        /// (index 39) and value "($12.50)" with '.' at index 4 gives offset 35, so the string fills
        /// indices 35–42.
        /// </summary>
        private bool _ApplyLineCommandValue(string decimalPointCharacter, ReceiptConfigurationItem receiptConfigurationItem, CurrencyReceiptPrintCommandConfigurationItem currencyPrintCommand, MemoryStream printCommandSet, ref char[] workingLine)
        {

            int currencyAlignmentColumn = receiptConfigurationItem.DecimalPointColumn - 1;

            if (currencyPrintCommand.DecimalPointColumn > 0)
            {

                currencyAlignmentColumn = currencyPrintCommand.DecimalPointColumn - 1;
            }


            string valueFragment = currencyPrintCommand.PrintValue;
            // If the decimal character does not occur, LastIndexOf returns -1 and the value starts
            // one column right of the alignment column. The column must leave room for the
            // characters before the decimal, since a negative offset makes Array.Copy throw.
            int relativeDecimalPosition = valueFragment.LastIndexOf(decimalPointCharacter);
            int workingLineOffset = currencyAlignmentColumn - relativeDecimalPosition;


            // Reuses text already placed on this line, so a label and its amount can share one
            // line.
            workingLine = workingLine == null ? _CreateBlankLineCommand(receiptConfigurationItem.WidthInColumns) : workingLine;


            // Negative padding means the value would run past the last column, and the copy is
            // shortened to what fits. In the example with width 42, padding = 42 - 8 - 35 = -1 and
            // only 7 characters are copied, dropping the closing bracket.
            int padding = workingLine.Length - valueFragment.Length - workingLineOffset;
            int strLength = Math.Min(valueFragment.Length, valueFragment.Length + padding);
            Array.Copy(valueFragment.ToCharArray(), 0, workingLine, workingLineOffset, strLength);


            string line = new string(workingLine);

            //  trim off the trailing blanks
            line = line.TrimEnd();

            // Currency always ends the line, whatever HasLineFeed says, and the buffer is cleared
            // for the next command.
            _AppendLineCommand(printCommandSet, Encoding.ASCII.GetBytes(line), receiptConfigurationItem, true);

            workingLine = null;

            return true;
        }


        /// <summary>
        /// Lays a text value out on the working line: the value gets LeftPaddingWidth copies of
        /// LeftPaddingCharacter in front, is split by _CreateValueFragments using fieldWidth, and
        /// each fragment is positioned by Alignment around one column.
        /// </summary>
        private bool _ApplyLineCommandValue(ReceiptConfigurationItem receiptConfigurationItem, TextBasedReceiptPrintCommandConfigurationItem textPrintCommand, MemoryStream printCommandSet, ref char[] workingLine)
        {

            //  Calculate the left padding and offset the value and total width for where they begin
            string left = string.Empty;

            if (textPrintCommand.LeftPaddingWidth > 0)
            {
                left = new string(textPrintCommand.LeftPaddingCharacter, textPrintCommand.LeftPaddingWidth);
            }

            string value = left + textPrintCommand.PrintValue;



            int receiptWidth = receiptConfigurationItem.WidthInColumns;
            int fieldWidth = textPrintCommand.FieldWidth;


            // A FieldWidth of zero or less means the full receipt width.
            if (fieldWidth <= 0)
            {

                fieldWidth = receiptWidth;
            }


            //  What is the computed alignment column, in literal, index zero base?
            int alignmentColumn = textPrintCommand.AlignmentColumn - 1;

            // A configured AlignmentColumn is 1-based; zero or less derives the column from
            // Alignment. For a 42-column receipt, centred gives index 20 and right-aligned gives
            // 41.
            if (alignmentColumn < 0)
            {

                switch (textPrintCommand.Alignment)
                {

                    case (ReceiptAlignment.LeftAligned):

                    alignmentColumn = 0;
                    break;

                    case (ReceiptAlignment.Centered):

                    alignmentColumn = receiptWidth / 2 - 1;
                    break;

                    case (ReceiptAlignment.RightAligned):

                    alignmentColumn = receiptWidth - 1;
                    break;
                }
            }


            List<string> valueFragments = ReceiptPrinter._CreateValueFragments(value, fieldWidth);;

        
            int totalFragments = valueFragments.Count();

            //  Iterate over fragments
            
            for (int k = 0; k < totalFragments; k++)
            {

                int workingLineOffset = 0;

                string valueFragment = valueFragments[k];

                switch (textPrintCommand.Alignment)
                {

                    case (ReceiptAlignment.LeftAligned):

                    workingLineOffset = alignmentColumn;
                    break;

                    case (ReceiptAlignment.Centered):

                    // Centres on alignmentColumn, odd lengths exactly and even lengths one column
                    // to the right: at column 20, "TOTAL" starts at 20 - 2 + 0 = 18 (covering
                    // 18–22) and "TAX1" starts at 20 - 2 + 1 = 19 (covering 19–22).
                    workingLineOffset = alignmentColumn - (valueFragment.Length / 2) + (1 - valueFragment.Length % 2);
                    break;

                    case (ReceiptAlignment.RightAligned):

                    // Right alignment ends the fragment on alignmentColumn: column 41 and a
                    // 5-character fragment start at 37.
                    workingLineOffset = alignmentColumn - valueFragment.Length + 1;
                    break;
                }


                // A fragment wider than the space left of its column starts at column 0 instead of
                // before the line.
                if (workingLineOffset < 0)
                {

                    workingLineOffset = 0;
                }


                //  Start it off...  This happens for multi line print commands!!!!
                workingLine = workingLine == null ? _CreateBlankLineCommand(receiptConfigurationItem.WidthInColumns) : workingLine;


                // As with currency, text running past the right edge is cut off, not wrapped.
                int padding = workingLine.Length - valueFragment.Length - workingLineOffset;
                int strLength = Math.Min(valueFragment.Length, valueFragment.Length + padding);
                Array.Copy(valueFragment.ToCharArray(), 0, workingLine, workingLineOffset, strLength);


                string line = new string(workingLine);


                // A line ends when the buffer holds a newline character or when the last fragment
                // belongs to a command with HasLineFeed. Otherwise the buffer stays open: an
                // earlier fragment has the next one written into the same buffer over it, and the
                // last one waits for later commands or the final flush.
                if (line.Contains('\n') || ((k == totalFragments - 1) && textPrintCommand.HasLineFeed))
                {

                    //  trim off the trailing blanks
                    line = line.TrimEnd();

                    _AppendLineCommand(printCommandSet, Encoding.ASCII.GetBytes(line), receiptConfigurationItem, true);

                    workingLine = null;
                }
            }

            return true;
        }

        #endregion

        #region "Private Helper Methods"

        /// <summary>
        /// Returns a receipt-width buffer of spaces; trailing spaces are trimmed when the line is
        /// flushed.
        /// </summary>
        private char[] _CreateBlankLineCommand(int receiptWidthInColumns)
        {

            char[] line = new char[receiptWidthInColumns];

            for (int x = 0; x < receiptWidthInColumns; x++)
            {

                line[x] = ' ';
            }

            return line;
        }

        private void _AppendLineCommand(MemoryStream printCommandSet, byte[] lineCommand, ReceiptConfigurationItem receiptConfigurationItem, bool appendLineFeed)
        {

            _AppendLineCommand(printCommandSet, lineCommand, receiptConfigurationItem, appendLineFeed, false);
        }

        /// <summary>
        /// Left-margin spaces are skipped for barcodes, which pass ignoreMargin, and whenever the
        /// printer configuration is LowDpi.
        /// </summary>
        private void _AppendLineCommand(MemoryStream printCommandSet, byte[] lineCommand, ReceiptConfigurationItem receiptConfigurationItem, bool appendLineFeed, bool ignoreMargin)
        {

            if (!ignoreMargin && !_printerConfigurationItem.LowDpi)
            {

                _ApplyLeftMargin(printCommandSet, receiptConfigurationItem);
            }

            printCommandSet.Append(lineCommand);

            if (appendLineFeed)
            {

                printCommandSet.Append(LF);
            }
        }

        private void _ApplyLeftMargin(MemoryStream stb, ReceiptConfigurationItem receiptConfigurationItem)
        {

            // The margin is LeftMargin ASCII spaces (byte 32); zero or negative adds none.
            int leftMargin = receiptConfigurationItem.LeftMargin;

            if (leftMargin <= 0)
            {

                return;
            }

            for (int x = 0; x < leftMargin; x++)
            {

                stb.Append(((byte)32));
            }
        }

        #endregion

        #region "Ping Checks"

        /// <summary>
        /// Returns the ClearPrintModes field array itself, so a ping resets print modes.
        /// </summary>
        public override byte[] PingCommand
        {

            get
            {

                return (ClearPrintModes);
            }
        }


        private void _ProcessLineCommands()
        {
        }

        /// <summary>
        /// Reports success with a null error every time; the printer is not asked for its status
        /// here.
        /// </summary>
        protected override bool GetStatus(out string error)
        {

            error = null;

            return true;
        }
        #endregion
    }
}

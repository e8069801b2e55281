/*
 * Turns a receipt layout configuration and a print job's field values into a stream of printer
 * command bytes written to a MemoryStream. The top-level commands are split into lines: each group
 * ends at a command with HasLineFeed or at the last command. Each group goes to
 * _BuildReceiptLinePrintCommand, which dispatches on command type, formats values, places text in
 * a space-filled character buffer and appends the finished lines as ASCII bytes. Blocks and
 * repeater blocks recurse through _ProcessBlock with their own field values. A single currency
 * summation dictionary per receipt is shared along the whole path, so a sum can only see
 * summations formatted before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;

using BrisaLio.Core;
using BrisaLio.Core.Strings;

namespace BrisaLio.TPS.PrintServer.ReceiptPrinters
{
	/// <summary>
	/// Implements the base class's command-set build. It relies on the base members Config,
	/// _printerConfigurationItem and _CreateValueFragments, whose code lies outside this class.
	/// </summary>
	public class StarLineReceiptPrinter : ReceiptPrinter
    {
        /// <summary>
        /// Returns true when any name in ConditionalValueNames is absent from the field values. An
        /// empty list never fails. For example, names {"Tip","Card"} with only "Tip" present return
        /// true, and the caller then skips the command.
        /// </summary>
        private bool _FailsCondition(ReceiptPrintCommandConfigurationItem printCommand, IReceiptFieldValues fieldValues)
        {
            // With no conditions the command is unconditional, so it never fails.
            if (printCommand.ConditionalValueNames.Count == 0)
            {
                return false;
            }

            foreach (var valueName in printCommand.ConditionalValueNames)
            {
                if (!fieldValues.ContainsValue(valueName))
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Currency overload: reads a decimal field by ValueName, formats it and stores the text on
        /// the command with SetPrintValue. Returns false when the condition fails or the value is
        /// missing, and the line builder then abandons the rest of the line.
        /// </summary>
        private bool _PreprocessField(ReceiptConfigurationItem receiptConfigurationItem, ReceiptPrintJob receiptPrintJob, IReceiptFieldValues fieldValues, CurrencyReceiptPrintCommandConfigurationItem currencyPrintCommand, Dictionary<string, decimal> currencySummationSet)
        {
            if (_FailsCondition(currencyPrintCommand, fieldValues))
            {
                return false;
            }

            var currency = 0.0m;
            object fieldValue;
            if (!fieldValues.TryGetValue(currencyPrintCommand.ValueName, out fieldValue))
            {
                return false;
            }

            // This is an unboxing cast, so the stored field value must be a boxed decimal.
            currency = (decimal)fieldValue;
            // Formatting also records the signed value under the command's SummationName, if it
            // has one, for later sums.
            currencyPrintCommand.SetPrintValue(_FormatCurrency(currencyPrintCommand, currency, receiptPrintJob, currencySummationSet));
            return true;
        }

        /// <summary>
        /// Repeater-sum overload: the value comes from the print job's repeater totals via
        /// TryGetRepeaterSum, not from the field values. A missing total returns false.
        /// </summary>
        private bool _PreprocessField(ReceiptConfigurationItem receiptConfigurationItem, ReceiptPrintJob receiptPrintJob, IReceiptFieldValues fieldValues, CurrencyRepeaterSumReceiptPrintCommandConfigurationItem currencyPrintCommand, Dictionary<string, decimal> currencySummationSet)
        {
            if (_FailsCondition(currencyPrintCommand, fieldValues))
            {
                return false;
            }
            
            decimal currencyValue;
            if (!receiptPrintJob.TryGetRepeaterSum(currencyPrintCommand.ValueName, out currencyValue))
            {
                return false;
            }

            currencyPrintCommand.SetPrintValue(_FormatCurrency(currencyPrintCommand, currencyValue, receiptPrintJob, currencySummationSet));
            return true;
        }
        
        /// <summary>
        /// Sum overload: adds up earlier recorded summations named in SummationNames. A name
        /// prefixed with "-" is subtracted. For example, ["Subtotal","-Discount"] with
        /// Subtotal=10.00 and Discount=2.00 gives 8.00. Names not yet recorded are skipped and
        /// count as zero, so the order of commands in the configuration decides what a sum can see.
        /// </summary>
        private bool _PreprocessField(ReceiptConfigurationItem receiptConfigurationItem, ReceiptPrintJob receiptPrintJob, IReceiptFieldValues fieldValues, CurrencySumReceiptPrintCommandConfigurationItem currencyPrintCommand, Dictionary<string, decimal> currencySummationSet)
        {
            if (_FailsCondition(currencyPrintCommand, fieldValues))
            {
                return false;
            }
            
            var currency = 0.0m;
            foreach (var singleCurrencySummationName in currencyPrintCommand.SummationNames)
            {
                var summationName = singleCurrencySummationName;
                decimal summationValue;
                var negate = false;
                // The leading "-" only marks negation; it is stripped before the dictionary
                // lookup.
                if (summationName.StartsWith("-"))
                {
                    negate = true;
                    summationName = summationName.Substring(1);
                }

                if (currencySummationSet.TryGetValue(summationName, out summationValue))
                {
                    currency += negate ? -summationValue : summationValue;
                }
            }

            // The result can itself carry a SummationName, so sums can feed later sums.
            currencyPrintCommand.SetPrintValue(_FormatCurrency(currencyPrintCommand, currency, receiptPrintJob, currencySummationSet));
            return true;
        }
        
        /// <summary>
        /// Records the signed value first, then builds the text from the absolute value rounded to
        /// two places. Math.Round on decimal defaults to banker's rounding. Trace with -12.345: Abs
        /// gives 12.345 and rounding gives 12.34; dollars=1234/100=12 and cents=34. With "." the
        /// text is "12.34", and with the symbol it is "$12.34". Because the value is negative, it
        /// becomes "($12.34)" or "-$12.34" depending on NegativeValueIndicator.
        /// </summary>
        private string _FormatCurrency(CurrencyReceiptPrintCommandConfigurationItem currencyPrintCommand, decimal currency, ReceiptPrintJob receiptPrintJob, Dictionary<string, decimal> currencySummationSet)
        {
            if (!String.IsNullOrWhiteSpace(currencyPrintCommand.SummationName))
            {
                // The unrounded, signed value is stored, so sums work on exact amounts rather than
                // on the printed text.
                currencySummationSet[currencyPrintCommand.SummationName] = currency;
            }

            var rounded = Math.Round(Math.Abs(currency), 2);
            // The cast truncates rounded*100 to whole cents, and the integer division by 100
            // leaves the whole-currency part.
            var dollars = (Int32)(rounded * 100) / 100;
            // What remains after removing the whole part, times 100, gives the two cent digits,
            // which the {2:00} format pads.
            var cents = (Int32)((rounded - dollars) * 100);
            var amt = String.Format("{0:0}{1}{2:00}", dollars, receiptPrintJob.DecimalCharacter, cents);
            if (currencyPrintCommand.ShowCurrencySymbol)
            {
                amt = receiptPrintJob.CurrencySymbol + amt;
            }

            // Zero and positive values need no sign decoration.
            if (currency >= 0.0m)
            {
                return amt;
            }

            switch (receiptPrintJob.NegativeValueIndicator)
            {
                case NegativeValueIndicator.NegativeSign:
                    amt = "-" + amt;
                    break;
                // Parentheses is also the fallback for any other indicator value.
                case NegativeValueIndicator.Parentheses:
                default:
                    amt = "(" + amt + ")";
                    break;
            }

            return amt;
        }
        
        /// <summary>
        /// Date overload: converts the DateTime field to local time before formatting it with the
        /// command's FormatString. The field must hold a boxed DateTime.
        /// </summary>
        private bool _PreprocessField(ReceiptConfigurationItem receiptConfigurationItem, ReceiptPrintJob receiptPrintJob, IReceiptFieldValues fieldValues, DateTimeFieldReceiptPrintCommandConfigurationItem datePrintCommand)
        {
            if (_FailsCondition(datePrintCommand, fieldValues))
            {
                return false;
            }

            object valueObj;
            if (!fieldValues.TryGetValue(datePrintCommand.ValueName, out valueObj))
            {
                return false;
            }
            var value = (DateTime) valueObj;
            datePrintCommand.SetPrintValue(value.ToLocalTime().ToString(datePrintCommand.FormatString));
            return true;
        }
        
        /// <summary>
        /// Treats ValueName as a template and replaces each {name} placeholder with the string
        /// field of that name. Placeholders with no matching field stay in the text as written. For
        /// "Table {Tbl}" with Tbl="7", the result is "Table 7". Always returns true unless the
        /// condition fails.
        /// </summary>
        private bool _PreprocessField(IReceiptFieldValues fieldValues, TextFieldReceiptPrintCommandConfigurationItem formattedTextPrintCommand)
        {
            if (_FailsCondition(formattedTextPrintCommand, fieldValues))
            {
                return false;
            }

            // The template copy is only scanned for placeholder names, while the second copy
            // receives the replacements, so a replacement never changes which names are scanned.
            var fieldTemplate = new StringBuilder(formattedTextPrintCommand.ValueName);
            var formattedField = new StringBuilder(formattedTextPrintCommand.ValueName);
            var fields = fieldTemplate.GetDelimitedFields("{", "}");
            foreach (var fieldName in fields)
            {
                object fieldValue;
                if (fieldValues.TryGetValue(fieldName, out fieldValue))
                {
                    // Field values used here must be strings, because of the cast.
                    formattedField.Replace("{" + fieldName + "}", (string) fieldValue);
                }
            }

            formattedTextPrintCommand.SetPrintValue(formattedField.ToString());
            return true;
        }
        
        /// <summary>
        /// Command byte sequences are assembled from the control-byte constants declared below.
        /// Instance field initializers can use those constants because const values are fixed at
        /// compile time, regardless of their position in the class.
        /// </summary>
        private readonly byte[] InitializePrinter = new byte[] {ESC, 0x40};
        private readonly byte[] QuitRasterMode = new byte[] {ESC, 0x2A, 0x72, 0x42};
        private readonly byte[] SelectFontA = new byte[] {ESC, RS, 0x46, 0x00};
        private readonly byte[] SelectNormalCodePage = new byte[] {ESC, GS, 0x74, 0x00};
        private readonly byte[] Cut = new byte[] {ESC, 0x61, 5, ESC, 0x64, 0x00};
        private readonly byte[] SetCashDrawer1PulseWidth = new byte[] {ESC, BEL, 0x20, 0x20};
        private readonly byte[] SetCashDrawer2PulseWidth = new byte[] {ESC, SUB, 0x20, 0x20};
        private readonly byte[] CashDrawer1 = new byte[] {BEL};
        private readonly byte[] CashDrawer2 = new byte[] {SUB};
        private readonly byte[] InitBitImageMode = new byte[] { ESC, 0x58 };
        private readonly byte[] ZeroLineFeed = new byte[] { ESC, 0x33, 0x00 };
        private readonly byte[] ResetLineFeed = new byte[] { ESC, 0x33, 0x35 };
        private readonly byte[] TransmitPrinterStatus = new byte[] {EOT};
        private readonly byte[] TransmitPrinterOffLineStatus = new byte[] {DLE, EOT, 0x02};
        private readonly byte[] TransmitPrinterErrorStatus = new byte[] {DLE, EOT, 0x03};
        private readonly byte[] TransmitPrinterPaperRollSensorStatus = new byte[] {DLE, EOT, 0x04};
        private readonly byte[] PrintLogo = new byte[] {ESC, FS, 0x70, 0x01, 0x00};
        private readonly byte[] AlignLeft = new byte[] {ESC, GS, 0x61, 0x00};
        private readonly byte[] AlignCenter = new byte[] {ESC, GS, 0x61, 0x01};
        private readonly byte[] AlignRight = new byte[] {ESC, GS, 0x61, 0x02};

        /// <summary>
        /// The standard ASCII control-character codes used to build the sequences above and written
        /// directly in several methods.
        /// </summary>
        private const byte DLE = 0x10;
        private const byte EOT = 0x04;
        private const byte ESC = 0x1b;
        private const byte GS = 0x1d;
        private const byte LF = 0x0a;
        private const byte FF = 0x0c;
        private const byte CAN = 0x18;
        private const byte RS = 0x1e;
        private const byte BEL = 0x07;
        private const byte SUB = 0x1a;
        private const byte FS = 0x1c;

        /// <summary>
        /// Starts the stream with InitializePrinter and SelectNormalCodePage, then emits the
        /// receipt line by line. The print job is passed both as the job and as the field-value
        /// source, so top-level commands read their values from the job itself. The first failing
        /// line stops the build and its error is returned.
        /// </summary>
        protected override bool BuildReceiptPrintCommandSet(ReceiptPrintJob printJob, ReceiptConfigurationItem receiptConfigurationItem, MemoryStream printCommandSet, out string error)
        {
            XArgumentChecker.ThrowIfNull(printCommandSet, "printCommandSet");
            // A single summation set serves the whole receipt, including every nested block and
            // repeater iteration.
            var currencySummationSet = new Dictionary<string, decimal>();
            var printCommands = new List<ReceiptPrintCommandConfigurationItem>();
            var configurationCommands = receiptConfigurationItem.PrintCommands;
            printCommandSet.Append(InitializePrinter).Append(SelectNormalCodePage);
            // The pre-increment loop visits indices 0 to Count-1.
            for (var idx = -1;++idx < configurationCommands.Count();)
            {
                var printCommand = configurationCommands[idx];
                printCommands.Add(printCommand);
                // The last command closes a line even without HasLineFeed, so trailing commands
                // are never dropped.
                if (printCommand.HasLineFeed || idx == configurationCommands.Count()-1)
                {
                    if (!_BuildReceiptLinePrintCommand(currencySummationSet,printJob,printJob, receiptConfigurationItem, null, printCommands, printCommandSet, out error))
                    {
                        return false;
                    }
                    
                    // A new list is started for the next line; the finished list has already been
                    // consumed.
                    printCommands = new List<ReceiptPrintCommandConfigurationItem>();
                }
            }

            error = null;
            return true;
        }
        
        /// <summary>
        /// Emits one configuration line. Commands that place text share the workingLine buffer,
        /// while device commands such as cut, logo, drawer and barcode write straight to the
        /// stream. When a command's condition fails or its value is missing, the method returns
        /// true at once, which skips the rest of the line, including anything left unflushed in the
        /// buffer. It returns false only when a block reference or repeater data cannot be
        /// resolved. An unknown command type throws NotSupportedException.
        /// </summary>
        private bool _BuildReceiptLinePrintCommand(Dictionary<string, decimal> currencySummationSet,ReceiptPrintJob printJob, IReceiptFieldValues fieldValues, ReceiptConfigurationItem receiptConfigurationItem, string parentBlockName, IList<ReceiptPrintCommandConfigurationItem> linePrintCommands, MemoryStream printCommandSet, out string error)
        {
            error = null;
            var cnt = linePrintCommands.Count;
            var idx = 0;
            char[] workingLine = null;
            for (idx = 0;idx<cnt;idx++)
            {
                var printCommand = linePrintCommands[idx];
                var printCommandType = printCommand.PrintCommandType;
                switch (printCommandType)
                {
                    case ReceiptPrintCommandType.Cut:
                        printCommandSet.Append(Cut);
                        break;

                    case ReceiptPrintCommandType.Logo:
                        // The logo is centred, and alignment is then set back to left for the text
                        // that follows.
                        printCommandSet.Append(AlignCenter).Append(PrintLogo).Append(AlignLeft);
                        break;
                    case ReceiptPrintCommandType.Signature:
                        var signatureCommand = (SignatureReceiptPrintCommandConfigurationItem)printCommand;
                        if (_FailsCondition(signatureCommand, fieldValues))
                        {
                            // Returning here skips the remaining commands of this line without
                            // reporting an error.
                            return true;
                        }
                        
                        object value;
                        if (fieldValues.TryGetValue(signatureCommand.ValueName,out value))
                        {
                            // If the value is missing, the signature is still drawn from whatever
                            // PrintValue the command already holds.
                            signatureCommand.SetPrintValue((string)value);
                        }
                        DrawSignature(printCommandSet, signatureCommand);
                        break;

                    case ReceiptPrintCommandType.CashDrawer:
                        printCommandSet.Append(CashDrawer1).Append(CashDrawer2);
                        break;

                    case ReceiptPrintCommandType.LineFeed:
                        var lineFeedPrintCommand = (LineFeedReceiptPrintCommandConfigurationItem)printCommand;
                        if (_FailsCondition(lineFeedPrintCommand, fieldValues))
                        {
                            return true;
                        }
                        
                        // Emits Repeat bare LF bytes. A Repeat of zero or less emits none.
                        for (var repeat = 0; repeat < lineFeedPrintCommand.Repeat;repeat++)
                        {
                            printCommandSet.Append(LF);
                        }
                        break;

                    case ReceiptPrintCommandType.Currency_NS:
                        var currencyPrintCommand = (CurrencyReceiptPrintCommandConfigurationItem)printCommand;
                        if (!_PreprocessField(receiptConfigurationItem, printJob, fieldValues, currencyPrintCommand, currencySummationSet))
                        {
                            return true;
                        }
                        
                        // The currency placement flushes the buffer immediately, so text placed
                        // earlier on this line is printed together with the amount.
                        _ApplyLineCommandValue(printJob.DecimalCharacter, receiptConfigurationItem, currencyPrintCommand, printCommandSet, ref workingLine);
                        break;

                    case ReceiptPrintCommandType.CurrencySum_NS:
                        var currencySumPrintCommand = (CurrencySumReceiptPrintCommandConfigurationItem)printCommand;
                        if (!_PreprocessField(receiptConfigurationItem, printJob, fieldValues, currencySumPrintCommand, currencySummationSet))
                        {
                            // error is still null at this point, so this evaluates to true, the
                            // same result as the other skipped commands.
                            return String.IsNullOrWhiteSpace(error);
                        }

                        _ApplyLineCommandValue(printJob.DecimalCharacter, receiptConfigurationItem, currencySumPrintCommand, printCommandSet, ref workingLine);
                        break;

                    case ReceiptPrintCommandType.RepeaterCurrencySum:
                        var currencyRepeaterSumPrintCommand = (CurrencyRepeaterSumReceiptPrintCommandConfigurationItem)printCommand;
                        if (!_PreprocessField(receiptConfigurationItem, printJob, fieldValues, currencyRepeaterSumPrintCommand, currencySummationSet))
                        {
                            return true;
                        }

                        _ApplyLineCommandValue(printJob.DecimalCharacter, receiptConfigurationItem, currencyRepeaterSumPrintCommand, printCommandSet, ref workingLine);
                        break;
                        
                    case ReceiptPrintCommandType.StaticText:
                    case ReceiptPrintCommandType.FormattedTextField:
                        // StaticText and FormattedTextField both go through template substitution,
                        // so static text may also contain {name} placeholders.
                        var formattedTextPrintCommand = (FormattedTextFieldReceiptPrintCommandConfigurationItem)printCommand;
                        if (!_PreprocessField(fieldValues, formattedTextPrintCommand))
                        {
                            return true;
                        }
                        _ApplyLineCommandValue(receiptConfigurationItem, formattedTextPrintCommand, printCommandSet, ref workingLine);
                        break;
                        
                    case ReceiptPrintCommandType.LiteralText:
                    case ReceiptPrintCommandType.OptionalBlock:
                        // LiteralText and OptionalBlock use PrintValue as already set on the
                        // command, with no field lookup or condition check.
                        var textPrintCommand = (TextBasedReceiptPrintCommandConfigurationItem)printCommand;
                        _ApplyLineCommandValue(receiptConfigurationItem, textPrintCommand, printCommandSet, ref workingLine);
                        break;

                    case ReceiptPrintCommandType.TextField:
                    case ReceiptPrintCommandType.TextFieldOptional:
                        var textFieldPrintCommand = (TextFieldReceiptPrintCommandConfigurationItem)printCommand;
                        if (_FailsCondition(textFieldPrintCommand, fieldValues))
                        {
                            return true;
                        }
                        
                        if (fieldValues.TryGetValue(textFieldPrintCommand.ValueName, out value))
                        {
                            textFieldPrintCommand.SetPrintValue((string)value);
                        }

                        _ApplyLineCommandValue(receiptConfigurationItem, textFieldPrintCommand, printCommandSet, ref workingLine);
                        break;
                        
                    case ReceiptPrintCommandType.BarcodeField_Code39:
                        var barcodeCode39FieldPrintCommand = (Code39BarcodeFieldReceiptPrintCommandConfigurationItem)printCommand;
                        if (_FailsCondition(barcodeCode39FieldPrintCommand, fieldValues))
                        {
                            return true;
                        }

                        if (fieldValues.TryGetValue(barcodeCode39FieldPrintCommand.ValueName, out value))
                        {
                            barcodeCode39FieldPrintCommand.SetPrintValue((string)value);
                        }

                        // Barcodes pass ignoreMargin=true, so no left-margin spaces precede them,
                        // and a line feed follows each barcode.
                        _AppendLineCommand(printCommandSet, _BuildGenericBarcodeCommand(barcodeCode39FieldPrintCommand, 0x04), receiptConfigurationItem, true, true);
                        break;

                    case ReceiptPrintCommandType.BarcodeField_Code128:
                        var barcodeCode128FieldPrintCommand = (Code128BarcodeFieldReceiptPrintCommandConfigurationItem)printCommand;
                        if (_FailsCondition(barcodeCode128FieldPrintCommand, fieldValues))
                        {
                            return true;
                        }

                        if (fieldValues.TryGetValue(barcodeCode128FieldPrintCommand.ValueName, out value))
                        {
                            barcodeCode128FieldPrintCommand.SetPrintValue((string)value);
                        }

                        _AppendLineCommand(printCommandSet, _BuildGenericBarcodeCommand(barcodeCode128FieldPrintCommand, 0x06), receiptConfigurationItem, true, true);
                        break;
                        
                    case ReceiptPrintCommandType.DateTimeField:
                    case ReceiptPrintCommandType.DateTimeFieldOptional:
                        var dateTimePrintCommand = (DateTimeFieldReceiptPrintCommandConfigurationItem)printCommand;
                        // The Optional and non-optional date types are handled the same way: a
                        // missing value skips the rest of the line.
                        if (!_PreprocessField(receiptConfigurationItem, printJob, fieldValues, dateTimePrintCommand))
                        {
                            return true;
                        }

                        _ApplyLineCommandValue(receiptConfigurationItem, dateTimePrintCommand, printCommandSet, ref workingLine);
                        break;
                        
                    case ReceiptPrintCommandType.Block:
                        var blockPrintCommand = (ReceiptBlockPrintCommandConfigurationItem)printCommand;
                        if (_FailsCondition(blockPrintCommand, fieldValues))
                        {
                            return true;
                        }

                        // The block is matched by exact name in the base configuration; the first
                        // match wins.
                        var blockConfigurationItem = Config.ReceiptBlocks.FirstOrDefault(b => b.Name == blockPrintCommand.ValueName);
                        if (blockConfigurationItem == null)
                        {
                            // The error names the enclosing block, or the receipt itself at top
                            // level, so the faulty reference can be found.
                            error = String.Format("Unknown Receipt Block '{0}' referenced in '{1}'", blockPrintCommand.ValueName, String.IsNullOrWhiteSpace(parentBlockName) ? receiptConfigurationItem.Name : parentBlockName);
                            return false;
                        }
                        // The block uses the current field values, so within a repeater it sees
                        // the element's values.
                        if (!_ProcessBlock(currencySummationSet,receiptConfigurationItem, printJob, blockConfigurationItem, fieldValues, printCommandSet, out error))
                        {
                            return false;
                        }
                        break;

                    case ReceiptPrintCommandType.RepeaterBlock:
                        var repeaterBlockPrintCommand = (ReceiptRepeaterBlockPrintCommandConfigurationItem)printCommand;
                        if (_FailsCondition(repeaterBlockPrintCommand, fieldValues))
                        {
                            return true;
                        }

                        var repeaterBlockConfigurationItem = Config.ReceiptRepeaterBlocks.FirstOrDefault(b => b.Name == repeaterBlockPrintCommand.ValueName);
                        if (repeaterBlockConfigurationItem == null)
                        {
                            error = String.Format("Unknown Receipt Repeater Block '{0}' referenced in '{1}'", repeaterBlockPrintCommand.ValueName, String.IsNullOrWhiteSpace(parentBlockName) ? receiptConfigurationItem.Name : parentBlockName);
                            return false;
                        }

                        object repeatData;
                        // Repeater data always comes from the print job, even inside nested blocks
                        // whose own field values differ.
                        if (!printJob.TryGetValue(repeaterBlockPrintCommand.RepeaterDataName, out repeatData))
                        {
                            error = String.Format("Unknown Receipt Repeater Data '{0}' referenced in '{1}'", repeaterBlockPrintCommand.RepeaterDataName, String.IsNullOrWhiteSpace(parentBlockName) ? receiptConfigurationItem.Name : parentBlockName);
                            return false;
                        }

                        var rpt = (RepeaterData) repeatData;
                        // Each element's field values drive one pass of the block. The summation
                        // set is shared, so amounts recorded in one element can be read by later
                        // ones.
                        foreach (var repeaterElementValues in (List<IReceiptFieldValues>)rpt)
                        {
                            if (!_ProcessBlock(currencySummationSet, receiptConfigurationItem, printJob, repeaterBlockConfigurationItem, repeaterElementValues, printCommandSet, out error))
                            {
                                return false;
                            }
                        }
                        break;
                        
                    default:
                        throw new NotSupportedException(String.Format("Print Command Type '{0}' is not yet supported", printCommandType.ToString()));
                }
            }

            // Text left in the buffer without a line feed is flushed here, with trailing spaces
            // trimmed.
            if (workingLine != null)
            {
                _AppendLineCommand(printCommandSet, Encoding.ASCII.GetBytes(new string(workingLine).TrimEnd()), receiptConfigurationItem, true);
            }

            error = null;
            return true;
        }
        
        /// <summary>
        /// Prints the signature as bands 24 dots tall, centred, each band preceded by the column
        /// count split into two bytes. A width of 300 (0x012C) gives low 0x2C and high 0x01. The
        /// band count is Height/24 with integer division, so a height of 50 draws 2 bands covering
        /// rows 0 to 47. ZeroLineFeed is sent before the bands and ResetLineFeed after them, and
        /// alignment returns to left.
        /// </summary>
        private void DrawSignature(MemoryStream printCommandSet, SignatureReceiptPrintCommandConfigurationItem signatureItem)
        {
            var signature = new SignatureLines(signatureItem.PrintValue);
            var width = signature.Width;
            var widthLo = (byte)(width & 0x00ff);
            var widthHi = (byte)(((width & 0xff00) >> 8) & 0x00ff);
            
            printCommandSet.Append(ZeroLineFeed).Append(LF).Append(AlignCenter);
            for (var yOffset = 0; yOffset < signature.Height/24; yOffset++)
            {
                printCommandSet.Append(InitBitImageMode).
                                Append(widthLo).
                                Append(widthHi).
                                Append(DrawSignatureLine(signature, yOffset)).
                                Append(ESC).
                                Append((byte)'I').
                                Append(CAN);
            }

            printCommandSet.Append(AlignLeft).Append(ResetLineFeed);
        }

        /// <summary>
        /// Packs one 24-row band into Width*3 bytes: three bytes per column, each holding 8
        /// vertical dots with the top dot in the high bit. For yoffset 1, cnt 2 and bit 3, the row
        /// read is 24+16+3=43, and a set point there ORs in 0x10.
        /// </summary>
        private byte[] DrawSignatureLine(SignatureLines signature, int yoffset)
        {
            var result = new byte[signature.Width * 3];
            for (var x = 0;x < signature.Width; x++)
            {
                for (var cnt = 0; cnt < 3; cnt++)
                {
                    var value = (byte) 0x00;
                    for (var bit = 0; bit < 8; bit++)
                    {
                        if (signature.GetPoint(x,(yoffset * 24) + (cnt * 8) + bit))
                        {
                            value |= (byte)(0x01 << (byte)(7-bit));
                        }
                    }

                    result[(x * 3) + cnt] = value;
                }
            }

            return result;
        }
        
        /// <summary>
        /// Emits a block by applying the top-level line grouping to the block's commands. It passes
        /// the block's field values and the block's name, which is used in error messages for
        /// nested references. Stops at the first failing line.
        /// </summary>
        private bool _ProcessBlock(Dictionary<string, decimal> currencySummationSet, ReceiptConfigurationItem receiptConfigurationItem, ReceiptPrintJob printJob, ReceiptBlockConfigurationItem blockConfigurationItem, IReceiptFieldValues blockFieldValues, MemoryStream printCommandSet, out string error)
        {
            error = null;
            // The commands are copied to a list so they can be indexed and counted in the loop.
            var blockPrintCommands = blockConfigurationItem.PrintCommands.ToList();
            var printCommands = new List<ReceiptPrintCommandConfigurationItem>();
            var idx = -1;
            while (++idx < blockPrintCommands.Count())
            {
                var printCommand = blockPrintCommands[idx];
                printCommands.Add(printCommand);
                if (printCommand.HasLineFeed || idx == blockPrintCommands.Count()-1)
                {
                    if (!_BuildReceiptLinePrintCommand(currencySummationSet, printJob, blockFieldValues, receiptConfigurationItem, blockConfigurationItem.Name, printCommands, printCommandSet, out error))
                    {
                        return false;
                    }
                    printCommands = new List<ReceiptPrintCommandConfigurationItem>();
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a single barcode command: an alignment sequence (Center unless Left or Right is
        /// set), then ESC 'b' with the type byte supplied by the caller, a human-readable flag
        /// byte, a font byte and the height, then the ASCII data and RS. Asterisks are removed from
        /// PrintValue before encoding.
        /// </summary>
        private byte[] _BuildGenericBarcodeCommand(BarcodeBasedFieldReceiptPrintCommandConfigurationItem configurationItem, byte type)
        {
            var align = AlignCenter;
            switch (configurationItem.Alignment)
            {
                case ReceiptAlignment.Left:
                    align = AlignLeft;
                    break;
                case ReceiptAlignment.Center:
                    align = AlignCenter;
                    break;
                case ReceiptAlignment.Right:
                    align = AlignRight;
                    break;
                default:
                    break;
            }
            
            // HeightInDots is cast to a single byte, so only its low 8 bits are sent.
            return new MemoryStream().Append(align).
                                   Append(new byte[] {ESC, (byte)'b', type,
                                                      (configurationItem.HumanReadableLocation == HumanReadableLocation.None ? (byte)1 : (byte)2),
                                                      (configurationItem.HumanReadableFont == HumanReadableFont.FontB2 ? (byte)1 : (byte)2), 
                                                      (byte)configurationItem.HeightInDots}).
                                   Append(Encoding.ASCII.GetBytes(configurationItem.PrintValue.Replace("*",""))).
                                   Append(RS).
                                   ToArray();
        }

        /// <summary>
        /// Places a currency amount so that its decimal character falls in a 1-based column; the
        /// command's DecimalPointColumn overrides the receipt's when it is positive. With column 30
        /// and "$12.34", the offset is 29 and the decimal index is 3, so writing starts at 26 and
        /// "." lands at index 29. The amount has to fit inside the line buffer for these writes.
        /// Text already in the buffer is kept, and the line is flushed and reset at once.
        /// </summary>
        private bool _ApplyLineCommandValue(string decimalPointCharacter, ReceiptConfigurationItem receiptConfigurationItem, CurrencyReceiptPrintCommandConfigurationItem currencyPrintCommand, MemoryStream printCommandSet, ref char[] workingLine)
        {
            var decimalPointOffset = receiptConfigurationItem.DecimalPointColumn - 1;
            if (currencyPrintCommand.DecimalPointColumn > 0)
            {
                decimalPointOffset = currencyPrintCommand.DecimalPointColumn - 1;
            }

            var amt = currencyPrintCommand.PrintValue;
            // If the decimal character is absent, LastIndexOf returns -1 and the amount starts one
            // column to the right of the decimal column.
            var decimalPointIndex = amt.LastIndexOf(decimalPointCharacter);
            var startIndex = decimalPointOffset - decimalPointIndex;
            
            workingLine = workingLine == null ? _CreateBlankLineCommand(receiptConfigurationItem.WidthInColumns) : workingLine;
            int idx;
            for (idx = 0; idx < amt.Length; idx++)
            {
                workingLine[startIndex + idx] = amt[idx];
            }
            
            var ln = new string(workingLine);
            ln = ln.TrimEnd();

            _AppendLineCommand(printCommandSet, Encoding.ASCII.GetBytes(ln), receiptConfigurationItem, true);
            workingLine = null;
            return true;
        }

        /// <summary>
        /// Adds optional left padding, splits the value into fragments of at most the field width
        /// (the full line width when FieldWidth is 0 or less), and copies each fragment into the
        /// buffer at an offset set by alignment. A positive AlignmentColumn (1-based) is the
        /// anchor. Otherwise, with a width of 42, the anchor is 0 for Left, 20 for Center and 41
        /// for Right. The buffer is flushed when it contains a newline or when the last fragment's
        /// command has HasLineFeed; otherwise it stays open for the next command on the line.
        /// </summary>
        private bool _ApplyLineCommandValue(ReceiptConfigurationItem receiptConfigurationItem, TextBasedReceiptPrintCommandConfigurationItem textPrintCommand, MemoryStream printCommandSet, ref char[] workingLine)
        {
            var leftPrefix =string.Empty;
            if (textPrintCommand.LeftPaddingWidth > 0)
            {
                leftPrefix = new string(textPrintCommand.LeftPaddingCharacter, textPrintCommand.LeftPaddingWidth);
            }

            var value = leftPrefix + textPrintCommand.PrintValue;
            var totalLineWidth = receiptConfigurationItem.WidthInColumns;
            var fieldWidth = textPrintCommand.FieldWidth;
            if (fieldWidth <= 0)
            {
                fieldWidth = totalLineWidth;
            }

            int alignmentStartOffset = textPrintCommand.AlignmentColumn - 1;
            if (alignmentStartOffset < 0)
            {
                switch (textPrintCommand.Alignment)
                {
                    case ReceiptAlignment.Left:
                        alignmentStartOffset = 0;
                        break;
                    case ReceiptAlignment.Center:
                        alignmentStartOffset = (totalLineWidth / 2) - 1;
                        break;
                    case ReceiptAlignment.Right:
                        alignmentStartOffset = totalLineWidth - 1;
                        break;
                }
            }

            var valueFragments = ReceiptPrinter._CreateValueFragments(value, fieldWidth); 
            for (var idx=0; idx < valueFragments.Count; idx++)
            {
                var valueFragment = valueFragments[idx];
                int startOffset = 0;
                switch (textPrintCommand.Alignment)
                {
                    case ReceiptAlignment.Left:
                        startOffset = alignmentStartOffset;
                        break;
                    case ReceiptAlignment.Center:
                        // For Center, a fragment of length 6 at anchor 20 starts at 20-3+1=18, and
                        // one of length 5 starts at 20-2+0=18, so odd and even lengths share the
                        // same left edge.
                        startOffset = alignmentStartOffset - (valueFragment.Length / 2) + (1 - (valueFragment.Length % 2));
                        break;
                    case ReceiptAlignment.Right:
                        // For Right, the last character lands on the anchor: length 5 at anchor 41
                        // starts at 37.
                        startOffset = alignmentStartOffset - valueFragment.Length + 1;
                        break;
                }

                workingLine = workingLine == null ? _CreateBlankLineCommand(receiptConfigurationItem.WidthInColumns) : workingLine;
                var leftoverLineWidth = workingLine.Length - valueFragment.Length - startOffset;
                // leftover is negative when the fragment runs past the right edge, which shortens
                // the copy. With width 42, start 40 and length 5, leftover is -3 and only 2
                // characters are copied.
                var copyLength = Math.Min(valueFragment.Length, valueFragment.Length + leftoverLineWidth);
                Array.Copy(valueFragment.ToCharArray(), 0, workingLine, startOffset, copyLength);
            
                var ln = new string(workingLine);
                if (ln.Contains('\n') || (idx == valueFragments.Count - 1 && textPrintCommand.HasLineFeed))
                {
                    ln = ln.TrimEnd();
                    _AppendLineCommand(printCommandSet, Encoding.ASCII.GetBytes(ln), receiptConfigurationItem, true);
                    workingLine = null;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Returns a line buffer of the given width filled with spaces, so positions never written
        /// print as blanks and TrimEnd can remove the unused tail.
        /// </summary>
        private char[] _CreateBlankLineCommand(int receiptWidthInColumns)
        {
            var blankLine = new char[receiptWidthInColumns];
            for (var idx = 0;idx < receiptWidthInColumns;idx++)
            {
                blankLine[idx] = ' ';
            }
            
            return blankLine;
        }

        /// <summary>
        /// Convenience overload that applies the left margin.
        /// </summary>
        private void _AppendLineCommand(MemoryStream printCommandSet, byte[] lineCommand, ReceiptConfigurationItem receiptConfigurationItem, bool appendLineFeed)
        {
            _AppendLineCommand(printCommandSet, lineCommand, receiptConfigurationItem, appendLineFeed, false);
        }
        
        /// <summary>
        /// Left-margin spaces are written only when the caller does not ignore the margin and the
        /// printer configuration is not LowDpi. Then the line bytes are written, followed by an
        /// optional LF.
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

    	/// <summary>
    	/// Writes LeftMargin space bytes to the stream; a margin of zero or less writes nothing.
    	/// </summary>
    	private void _ApplyLeftMargin(MemoryStream stb, ReceiptConfigurationItem receiptConfigurationItem)
		{
			var marginSpaces = receiptConfigurationItem.LeftMargin;
            if (marginSpaces <= 0)
            {
                return;
            }
			for (var idx = 0; idx<marginSpaces; idx++)
			{
				stb.Append((byte)' ');
			}
		}
		
        /// <summary>
        /// Reports success with no error and sends nothing to the printer.
        /// </summary>
        protected override bool GetStatus(out string error)
        {
            error = null;
            return true;
        }

		/// <summary>
		/// Returns a new single-byte array holding CAN each time it is read, so callers cannot
		/// alter a shared array.
		/// </summary>
		public override byte[] PingCommand
		{
			get { return new byte[] {CAN}; } //Cancel
		}
	}
}

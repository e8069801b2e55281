using System;

namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes the print command types supported for receipt printing.
    /// </summary>
    [Flags]
    public enum ReceiptPrintCommandType
    {
        /// <summary>
        /// Bits 0x40000000 and 0x20000000 combine with low type bits; for example TextFieldLine
        /// 0x60000002 is TextLine and TextField together.
        /// </summary>
        LineFeed = 0x40000000,
        Field = 0x20000000,
        /// <summary>
        /// Cut shares the line-feed bit, so a flag test for LineFeed also matches Cut.
        /// </summary>
        Cut = 0x40000001,
        Text = 0x00000002,
        TextField = 0x20000002,
        TextLine = 0x40000002,
        TextFieldLine = 0x60000002,
        FormattedTextField = 0x20000004,
        FormattedTextFieldLine = 0x60000004,
        Currency = 0x60000008,
        CurrencyRepeaterSum = 0x60000010,
        CurrencySum = 0x60000020,
        ReceiptBlock = 0x40001000,
        ReceiptRepeaterBlock = 0x40002000,
        Code39Field = 0x60000100,
        Code128Field = 0x60000200,
        DateTimeField = 0x20000400,
        DateTimeFieldLine = 0x60000400,
        /// <summary>
        /// CashDrawer carries neither high bit.
        /// </summary>
        CashDrawer = 0x00000800,
        Signature = 0x40004000,
        Logo = 0x40008000,
        // The receipt printers' names for the same commands. Within one printer's switch every
        // name stands for a different command; the two names below match no configured command.
        Checker = 0x00100000,
        Code39BarCode = 0x00200000,
        BlankLines = LineFeed,
        StaticText = FormattedTextFieldLine,
        StaticField = TextLine,
        LiteralText = Text,
        OptionalBlock = TextLine,
        TextFieldOptional = TextFieldLine,
        Signature2 = TextFieldLine,
        Currency_NS = Currency,
        CurrencySum_NS = CurrencySum,
        RepeaterCurrencySum = CurrencyRepeaterSum,
        Code39BarCodeField = Code39Field,
        BarcodeField_Code39 = Code39Field,
        Code128BarCodeField = Code128Field,
        BarcodeField_Code128 = Code128Field,
        DateTime = DateTimeField,
        DateField = DateTimeFieldLine,
        DateTimeFieldOptional = DateTimeFieldLine,
        Block = ReceiptBlock,
        ReceiptRepeater = ReceiptRepeaterBlock,
        RepeaterBlock = ReceiptRepeaterBlock
    }
}

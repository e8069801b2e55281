namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes the print command types supported for tag printing.
    /// </summary>
    public enum TagPrintCommandType
    {
        /// <summary>
        /// Prints a single line of plain text.
        /// </summary>
        Text,
        /// <summary>
        /// Prints a text block with an optional background logo.
        /// </summary>
        TextBlock,
        /// <summary>
        /// Prints a single line of plain text with the text portion being formattable.
        /// </summary>
        TextField,
        /// <summary>
        /// Prints a text block with an optional background logo, where the text portion is formattable.
        /// </summary>
        TextBlockField,
        /// <summary>
        /// Prints a code 39 barcode.
        /// </summary>
        Code39,
        /// <summary>
        /// Prints a code 39 barocde, where the value is formattable.
        /// </summary>
        Code39Field,
        /// <summary>
        /// Prints a barcode.
        /// </summary>
        Barcode,
        /// <summary>
        /// Prints a barcode, where the barcode value is formattable.
        /// </summary>
        BarcodeField,
        /// <summary>
        /// Prints a horizontal or vertical line.
        /// </summary>
        Line,
        /// <summary>
        /// Prints a diagonal line between two points.
        /// </summary>
        DiagonalLine,
        /// <summary>
        /// Prints a box by drawing four lines between four points.
        /// </summary>
        Box,
        /// <summary>
        /// Prints a circle defined by a center point and a radius.
        /// </summary>
        Circle,
        /// <summary>
        /// Prints an ellipse defined by a center point, an x-axis radius and a y-axis radius.
        /// </summary>
        Ellipse,
        // The text-based commands under the names the font repository uses.
        TextBox1 = TextBlock,
        TextBox2 = TextField,
        TextBox3 = TextBlockField
    }
}

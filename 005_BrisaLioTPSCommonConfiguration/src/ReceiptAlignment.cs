namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes the alignment of the receipt label stock.
    /// </summary>
    public enum ReceiptAlignment
    {
        /// <summary>
        /// The printing of the label content is aligned to the left of the printable label area.
        /// </summary>
        Left,
        /// <summary>
        /// The printing of the label content is aligned to the center of the printable label area.
        /// </summary>
        Center,
        /// <summary>
        /// The printing of the label content is aligned to the right of the printable label area.
        /// </summary>
        Right,
        // The same alignments under the names their callers use.
        LeftAligned = Left,
        Centered = Center,
        RightAligned = Right
    }
}

namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes the origin corner of the tag as it enters the printer print head.
    /// </summary>
    public enum TagOriginCorner
    {
        /// <summary>
        /// The default origin corner as it enters the printer print head is the leading edge left corner.
        /// </summary>
        LeadingLeft,
        /// <summary>
        /// The origin corner as it enters the printer print head is the leading edge right corner.
        /// </summary>
        LeadingRight,
        /// <summary>
        /// The origin corner as it enters the printer print head is the trailing edge left corner.
        /// </summary>
        TrailingLeft,
        /// <summary>
        /// The origin corner as it enters the printer print head is the trailing edge right corner.
        /// </summary>
        TrailingRight,
        /// <summary>
        /// The origin corner as it enters the printer print head is the the default of the printer.
        /// </summary>
        Default = LeadingLeft,
        // The same corners under the names their callers use: the leading edge is the top (low Y),
        // left is low X.
        TopLeft = LeadingLeft,
        TopRight = LeadingRight,
        BottomLeft = TrailingLeft,
        BottomRight = TrailingRight,
        XLowYLow = LeadingLeft,
        XHighYLow = LeadingRight,
        XLowYHigh = TrailingLeft,
        XHighYHigh = TrailingRight
    }
}

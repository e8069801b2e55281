namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes the media separator used by receipt printers.
    /// </summary>
    public enum MediaSeparator
    {
        /// <summary>
        /// The printer advances to the next label based on the gap between labels.
        /// </summary>
        Gap,
        /// <summary>
        /// The printer advances to the next label based on the detection of the black line between labels.
        /// </summary>
        BlackLine,
        /// <summary>
        /// The printer advances to the next label based on the detection of the white line printed below the printed label itself.
        /// </summary>
        WhiteLine,
        BlackMark = BlackLine,
        Blackmark = BlackLine
    }
}

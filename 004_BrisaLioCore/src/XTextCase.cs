namespace BrisaLio.Core
{
    /// <summary>
    /// Specifies the letter case of text.
    /// </summary>
    public enum XTextCase
    {
        /// <summary>
        /// Default is zero, so an unset XTextCase reads as Default.
        /// </summary>
        Default = 0,
        Lower = 1,
        Upper = 2
    }
}

namespace BrisaLio.Core
{
    /// <summary>
    /// Specifies the radix (number base) of a numeric representation.
    /// </summary>
    public enum XRadix
    {
        /// <summary>
        /// Each value equals its base, so casting to int yields the radix itself.
        /// </summary>
        Binary = 2,
        Octal = 8,
        Decimal = 10,
        Hexadecimal = 16,
        Base36 = 36,
        Base64 = 64
    }
}

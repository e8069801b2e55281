using System.Globalization;

namespace QuataVik.Services;

/// <summary>
/// Structural shape check for a Czech rodné číslo (birth number): exactly ten ASCII decimal
/// digits, with the month (positions 3-4, where female holders add 50) in 1-12 and the day
/// (positions 5-6) in 1-31. Only the shape is verified; the modulo-11 check digit is
/// not validated.
/// </summary>
internal static class BirthNumberShape
{
    internal const int Length = 10;

    internal static bool Looks(string candidate)
    {
        if (candidate == null || candidate.Length != Length)
        {
            return false;
        }

        foreach (char ch in candidate)
        {
            if (!char.IsAsciiDigit(ch))
            {
                return false;
            }
        }

        // Parsing cannot fail here: the loop above has already proved all ten characters are ASCII
        // digits, so each two-digit slice is 00 to 99.
        int month = int.Parse(candidate.AsSpan(2, 2), CultureInfo.InvariantCulture);
        int day = int.Parse(candidate.AsSpan(4, 2), CultureInfo.InvariantCulture);
        // A month field of 51-62 maps back to 1-12; 00, 13-50 and 63-99 all fail the range check
        // below. The day is not checked against the month, so 0231 passes.
        if (month > 50)
        {
            month -= 50; // Female holders: month + 50
        }

        return month is >= 1 and <= 12 && day is >= 1 and <= 31;
    }
}

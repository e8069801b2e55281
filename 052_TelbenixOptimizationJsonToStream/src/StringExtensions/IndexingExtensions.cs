/*
 * Search helpers that treat a character directly preceded by a backslash as escaped.
 */
namespace Telbenix.Optimization.JsonToStreamOperations.StringExtensions;

public static class IndexingExtensions
{
    /// <summary>
    /// Searches again past each escaped match and adds the consumed length to offset, so the result
    /// indexes the original string; a\"b" gives 4.
    /// </summary>
    public static int NonEscapedIndexOf(this string input, char searchCharacter, int offset = 0)
    {
        var escapedCharIndex = input.IndexOf($"\\{searchCharacter}", StringComparison.InvariantCulture);
        var charIndex = input.IndexOf(searchCharacter);

        if (charIndex < 0)
        {
            return charIndex;
        }

        if (escapedCharIndex < 0 || charIndex != escapedCharIndex + 1)
        {
            return charIndex + offset;
        }

        return NonEscapedIndexOf(input[(charIndex + 1)..], searchCharacter, charIndex + 1 + offset);
    }

    /// <summary>
    /// Searches backwards and cuts off the backslash and character of each escaped match; indices
    /// stay valid because only the tail is removed.
    /// </summary>
    public static int LastNonEscapedIndexOf(this string input, char searchCharacter)
    {
        var escapedCharIndex = input.LastIndexOf($"\\{searchCharacter}", StringComparison.InvariantCulture);
        var charIndex = input.LastIndexOf(searchCharacter);

        if (charIndex <= 0)
        {
            return charIndex;
        }

        if (escapedCharIndex < 0 || charIndex != escapedCharIndex + 1)
        {
            return charIndex;
        }

        charIndex -= 1;

        return LastNonEscapedIndexOf(input[..charIndex], searchCharacter);
    }

    /// <summary>
    /// Counts the pieces before each occurrence that do not end with a backslash.
    /// </summary>
    public static int NonEscapedCharCount(this string input, char searchCharacter)
        => input
            .Split(searchCharacter)
            .Take(input.Split(searchCharacter).Length - 1)
            .Count(str => !str.EndsWith('\\'));
}

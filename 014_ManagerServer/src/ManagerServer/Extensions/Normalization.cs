/*
 * Case-insensitive ordinal string matching helpers that treat null or blank input as no match.
 */
namespace ManagerServer.Extensions;

using System;

public static class Normalization
{
    public static int IndexOf2(this string value, string term)
    {
        if (value == null)
        {
            return -1;
        }

        return value.IndexOf(term, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Every keyword must appear somewhere in value, in any order; an empty keywords array returns
    /// true for any non-null value.
    /// </summary>
    public static bool ContainsKeywords(this string value, string[] keywords)
    {
        if (value == null)
        {
            return false;
        }

        foreach (var keyword in keywords)
        {
            if (value.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) == -1)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A blank value or a blank term returns false, so an empty search box matches nothing.
    /// </summary>
    public static bool Search(this string value, string term)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(term))
        {
            return false;
        }

        return value.IndexOf2(term) != -1;
    }
}

/*
 * Breaks text into lines that each stay within a character limit and a caller-measured width,
 * moving cuts back to whitespace so words are not split. Split trims the text and repeatedly takes
 * a segment from FindSegmentLength. FindSegmentLength binary-searches the widest fitting prefix,
 * caps it by the character limit, then snaps the cut to a word boundary.
 */
using System;
using System.Collections.Generic;

namespace QuataVik.Services.UI;

internal static class UiTextOverflowSplitter
{
    internal static IReadOnlyList<string> Split(string? text, double maxWidth, int maxCharacters, Func<string, double> measureWidth)
    {
        ArgumentNullException.ThrowIfNull(measureWidth);

        // Null or blank text, or a non-positive limit, skips splitting and returns the input
        // unchanged as one line, even when it is null.
        if (string.IsNullOrWhiteSpace(text) || maxWidth <= 0 || maxCharacters <= 0)
        {
            return [text!];
        }

        var normalizedText = text.Trim();
        if (normalizedText.Length <= maxCharacters && measureWidth(normalizedText) <= maxWidth)
        {
            return [normalizedText];
        }

        var lines = new List<string>();
        var remainingText = normalizedText;

        while (!string.IsNullOrWhiteSpace(remainingText))
        {
            var segmentLength = FindSegmentLength(remainingText, maxWidth, maxCharacters, measureWidth);
            var segment = remainingText[..segmentLength].Trim();
            // A segment that trims to nothing is replaced by one character so the loop always
            // advances.
            if (segment.Length == 0)
            {
                segment = remainingText[..1];
                segmentLength = 1;
            }

            lines.Add(segment);

            if (segmentLength >= remainingText.Length)
            {
                break;
            }

            remainingText = remainingText[segmentLength..].TrimStart();
        }

        return lines;
    }

    private static int FindSegmentLength(
        string text,
        double maxWidth,
        int maxCharacters,
        Func<string, double> measureWidth)
    {
        var fittingLength = FindLargestFittingLength(text, maxWidth, measureWidth);
        // Example: "hello world foo" with 8 characters and ample width cuts at 8, which is not a
        // boundary, so the cut snaps to the space at 5; the lines become hello, world, foo.
        var constrainedLength = Math.Min(Math.Min(text.Length, maxCharacters), fittingLength);
        if (constrainedLength >= text.Length)
        {
            return text.Length;
        }

        if (ConstrainedLengthEndsOnWordBoundary(text, constrainedLength))
        {
            return constrainedLength;
        }

        // Cortes por ancho/medida sí se reajustan a espacios para no partir palabras a mitad.
        var wordBreakIndex = FindLastWhitespaceIndexBefore(text, constrainedLength);
        // With no whitespace, or whitespace only at index 0, the cut falls back to the hard cut,
        // which splits the word.
        if (wordBreakIndex > 0)
        {
            return wordBreakIndex;
        }

        return constrainedLength;
    }

    private static bool ConstrainedLengthEndsOnWordBoundary(string text, int constrainedLength)
    {
        if (constrainedLength <= 0)
        {
            return false;
        }

        if (constrainedLength >= text.Length)
        {
            return true;
        }

        // True when the cut falls just after or just before whitespace, as with length 5 in "hello
        // world".
        return char.IsWhiteSpace(text[constrainedLength - 1])
               || char.IsWhiteSpace(text[constrainedLength]);
    }

    private static int FindLastWhitespaceIndexBefore(string text, int endExclusive)
    {
        for (var index = endExclusive - 1; index >= 0; index--)
        {
            if (char.IsWhiteSpace(text[index]))
            {
                return index;
            }
        }

        return -1;
    }

    private static int FindLargestFittingLength(string text, double maxWidth, Func<string, double> measureWidth)
    {
        var left = 1;
        var right = text.Length;
        // Starts at 1 so even a single too-wide character is taken and each pass makes progress;
        // the search assumes width grows with length.
        var bestLength = 1;

        while (left <= right)
        {
            var middle = left + ((right - left) / 2);
            if (measureWidth(text[..middle]) <= maxWidth)
            {
                bestLength = middle;
                left = middle + 1;
            }
            else
            {
                right = middle - 1;
            }
        }

        return bestLength;
    }
}

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace QuataVik.Services;

/// <summary>
/// One stretch of the preview value, coloured either as a match or as ordinary text.
/// </summary>
/// <param name="Text">The stretch of the preview value.</param>
/// <param name="IsMatch">True when the pattern matches this stretch; false when it is ordinary text.</param>
public sealed record PairingRegexSegment(string Text, bool IsMatch);

/// <summary>
/// One line of the plain-language explanation: a token of the pattern and what it means.
/// </summary>
/// <param name="Token">The token exactly as it is written in the pattern.</param>
/// <param name="Meaning">What the token does, in everyday words.</param>
public sealed record PairingRegexExplanationLine(string Token, string Meaning);

/// <summary>
/// Everything the live preview shows for one pattern and test value.
/// </summary>
/// <param name="Problem">Null when the pattern is usable; otherwise the reason it is rejected.</param>
/// <param name="StatusText">The validity line shown above the preview box.</param>
/// <param name="HintText">The short hint under the preview box, or an empty string when there is nothing to add.</param>
/// <param name="Segments">The preview value split into matched and ordinary stretches.</param>
/// <param name="Explanation">The plain-language reading of the pattern.</param>
/// <param name="MatchCount">How many non-empty matches the pattern makes in the test value; 0 when the pattern is unusable.</param>
/// <param name="HasPattern">False while the pattern is empty, so the preview reads as "type a pattern" rather than as an error.</param>
internal sealed record PairingRegexPreviewResult(
    string? Problem,
    string StatusText,
    string HintText,
    IReadOnlyList<PairingRegexSegment> Segments,
    IReadOnlyList<PairingRegexExplanationLine> Explanation,
    int MatchCount,
    bool HasPattern)
{
    /// <summary>
    /// A pattern must be present as well as problem-free. An empty pattern is neither valid nor a
    /// problem.
    /// </summary>
    internal bool IsValid => Problem is null && HasPattern;
    internal bool HasProblem => Problem is not null;
}

/// <summary>
/// Pure logic behind the regular expression editor's plain-language preview. It validates a
/// pattern with the same .NET rules the server applies, colours the test value by what the
/// pattern matches, and walks the pattern token by token into a reading a sysadmin can follow.
/// </summary>
internal static class PairingRegexPreview
{
    /// <summary>The standard identifier the practice's system ID looks like.</summary>
    internal const string DefaultSample = "PATIENT-000123";

    /// <summary>
    /// Caps the explanation so a pattern that tokenizes into a deep nest can never grow the panel
    /// without bound; anything cut off is reported as elided rather than silently dropped.
    /// </summary>
    private const int MaxExplanationLines = 40;

    internal static PairingRegexPreviewResult Build(string? pattern, string? sample)
    {
        // The explanation is built before any check, so it appears even when the pattern is empty,
        // rejected or too slow. For an empty pattern it is an empty list.
        var explanation = Explain(pattern);

        if (string.IsNullOrEmpty(pattern))
        {
            return new PairingRegexPreviewResult(
                Problem: null,
                StatusText: "No pattern yet: type a regular expression to see what it matches.",
                HintText: "Type a pattern to see the matches here.",
                Segments: Array.Empty<PairingRegexSegment>(),
                explanation,
                MatchCount: 0,
                HasPattern: false);
        }

        // This rejects the pattern with the validator's rules before a Regex is built. The preview
        // then refuses exactly what the server would refuse, and the message is the validator's
        // wording rather than an exception's.
        string? problem = PairingPolicyValidator.DescribeRegexProblem(pattern);
        if (problem is not null)
        {
            return new PairingRegexPreviewResult(
                problem,
                StatusText: "Not a usable pattern: " + problem + ".",
                HintText: "Fix the pattern to preview matches.",
                Segments: Array.Empty<PairingRegexSegment>(),
                explanation,
                MatchCount: 0,
                HasPattern: true);
        }

        // A null sample is treated as empty. Any non-empty pattern then yields no segments and a
        // count of 0.
        string value = sample ?? string.Empty;
        try
        {
            // The validator's timeout bounds every match attempt. A pattern with catastrophic
            // backtracking therefore lands in the timeout branch instead of freezing the editor.
            var regex = new Regex(pattern, RegexOptions.CultureInvariant, PairingPolicyValidator.RegexTimeout);
            // MatchCollection is evaluated lazily, so the timeout can be thrown during the foreach
            // below. That is why the whole loop sits inside the try.
            MatchCollection matches = regex.Matches(value);

            var segments = new List<PairingRegexSegment>();
            int matchCount = 0;
            // Cursor marks the end of the last matched stretch. Text before it is already covered
            // by segments, so segments never overlap and always appear in value order.
            int cursor = 0;
            foreach (Match match in matches)
            {
                // An empty match colours nothing, so it neither opens nor extends a segment;
                // the text around it stays ordinary.
                if (match.Length == 0)
                {
                    continue;
                }

                // The gap between the previous match and this one becomes an ordinary segment. For
                // example, \d+ on "PATIENT-000123" gives "PATIENT-" as ordinary and "000123" as a
                // match.
                if (match.Index > cursor)
                {
                    segments.Add(new PairingRegexSegment(value[cursor..match.Index], IsMatch: false));
                }

                segments.Add(new PairingRegexSegment(match.Value, IsMatch: true));
                cursor = match.Index + match.Length;
                matchCount++;
            }

            // Any text after the last match is kept as a trailing ordinary segment. Together, the
            // segments spell out the whole value whenever the value is non-empty.
            if (cursor < value.Length)
            {
                segments.Add(new PairingRegexSegment(value[cursor..], IsMatch: false));
            }

            // One match reads "1 match"; any other count reads "N matches".
            string times = matchCount == 1 ? string.Empty : "es";
            string statusText = matchCount == 0
                ? "Valid pattern; nothing in the test value matches."
                : $"Valid pattern; {matchCount} match{times} highlighted below.";

            return new PairingRegexPreviewResult(
                Problem: null,
                statusText,
                HintText: matchCount == 0 ? "Nothing in the test value matches this pattern." : string.Empty,
                segments,
                explanation,
                matchCount,
                HasPattern: true);
        }
        catch (RegexMatchTimeoutException)
        {
            // A timeout discards any segments built so far. The result is reported as a problem,
            // so IsValid is false even though the pattern compiled.
            return new PairingRegexPreviewResult(
                "the pattern took too long to evaluate",
                StatusText: "The pattern did not finish within the match timeout, so the server treats every value as not matching.",
                HintText: "This pattern is too slow to preview.",
                Segments: Array.Empty<PairingRegexSegment>(),
                explanation,
                MatchCount: 0,
                HasPattern: true);
        }
        catch (ArgumentException exception)
        {
            // This covers a pattern the validator let through but the Regex constructor still
            // rejects. The exception message becomes the Problem text unchanged.
            return new PairingRegexPreviewResult(
                exception.Message,
                StatusText: "Not a usable pattern: " + exception.Message,
                HintText: "Fix the pattern to preview matches.",
                Segments: Array.Empty<PairingRegexSegment>(),
                explanation,
                MatchCount: 0,
                HasPattern: true);
        }
    }

    /// <summary>
    /// Walks the pattern token by token. The reading is best-effort: a token it does not model is
    /// still named, in its own words, so the explanation never shows a blank line.
    /// </summary>
    private static IReadOnlyList<PairingRegexExplanationLine> Explain(string? pattern)
    {
        // An empty or null pattern gets no explanation lines at all.
        var lines = new List<PairingRegexExplanationLine>();
        if (string.IsNullOrEmpty(pattern))
        {
            return lines;
        }

        int index = 0;
        // The cap is checked once per line, so at most MaxExplanationLines lines are produced
        // before the elision marker.
        while (index < pattern.Length && lines.Count < MaxExplanationLines)
        {
            char token = pattern[index];

            if (IsLiteral(token))
            {
                // A literal run is handled as one line, and the loop continues from just past that
                // run.
                lines.Add(ExplainLiterals(pattern, ref index));
                continue;
            }

            lines.Add(ExplainToken(pattern, ref index));
        }

        // Text left over means the cap stopped the walk. One "..." line is added, so the list can
        // hold MaxExplanationLines + 1 entries.
        if (index < pattern.Length)
        {
            lines.Add(new PairingRegexExplanationLine("...", "the rest of the pattern is not expanded here"));
        }

        return lines;
    }

    /// <summary>
    /// Every character outside this metacharacter set counts as literal, including '-' and spaces.
    /// ExplainToken depends on this set to decide what reaches it.
    /// </summary>
    private static bool IsLiteral(char token) =>
        token is not ('$' or '(' or ')' or '*' or '+' or '.' or '?' or '[' or '\\' or ']' or '^' or '{' or '|' or '}');

    /// <summary>Consumes a literal stretch together, so "PAT" reads as "the literal text 'PAT'" rather than three lines.</summary>
    private static PairingRegexExplanationLine ExplainLiterals(string pattern, ref int index)
    {
        int start = index;
        while (index < pattern.Length && IsLiteral(pattern[index]))
        {
            index++;
        }

        string text = pattern[start..index];
        string meaning = text.Length == 1
            ? "the literal character '" + text + "'"
            : "the literal text '" + text + "'";
        return new PairingRegexExplanationLine(text, meaning);
    }

    private static PairingRegexExplanationLine ExplainToken(string pattern, ref int index)
    {
        char token = pattern[index];
        // Index moves past the token before the helpers run, so each helper starts reading at the
        // character after '\\', '(', '{' or '['.
        index++;

        switch (token)
        {
            case '\\':
                return ExplainEscape(pattern, ref index);

            case '^':
                return new PairingRegexExplanationLine("^", "the start of the value");
            case '$':
                return new PairingRegexExplanationLine("$", "the end of the value");
            case '.':
                return new PairingRegexExplanationLine(".", "any single character");

            case '|':
                return new PairingRegexExplanationLine("|", "either the part before it or the part after it");
            case '(':
                return ExplainGroup(pattern, ref index);
            case ')':
                return new PairingRegexExplanationLine(")", "the end of the group opened earlier");

            case '*':
                return new PairingRegexExplanationLine("*", "the previous element, zero or more times");
            case '+':
                return new PairingRegexExplanationLine("+", "the previous element, one or more times");
            case '?':
                return new PairingRegexExplanationLine("?", "the previous element, optional");
            case '{':
                return ExplainQuantifier(pattern, ref index);

            case '[':
                return ExplainClass(pattern, ref index);

            default:
                // Every other metacharacter has its own case, so only a stray ']' or '}' arrives
                // here.
                return new PairingRegexExplanationLine(token.ToString(), "the literal character '" + token + "'");
        }
    }

    private static PairingRegexExplanationLine ExplainEscape(string pattern, ref int index)
    {
        if (index >= pattern.Length)
        {
            // A backslash as the last character has nothing to escape. Index is left at the end,
            // which ends the walk.
            return new PairingRegexExplanationLine("\\", "a trailing backslash, which cannot be a valid pattern");
        }

        char escape = pattern[index];
        index++;

        string meaning = escape switch
        {
            'd' => "any digit",
            'D' => "any character that is not a digit",
            'w' => "any word character: a letter, digit or underscore",
            'W' => "any character that is not a word character",
            's' => "any whitespace character",
            'S' => "any character that is not whitespace",
            'b' => "a word boundary",
            'B' => "a position that is not a word boundary",
            'A' => "the start of the value",
            'z' or 'Z' => "the end of the value",
            'n' => "a line feed",
            'r' => "a carriage return",
            't' => "a tab",
            'f' => "a form feed",
            'v' => "a vertical tab",
            _ when escape >= '1' && escape <= '9' => $"the text captured by group {escape}",
            _ => $"the literal character '{escape}'",
        };

        // Only one character after the backslash is read. Multi-character escapes such as \x41
        // show their remaining characters as literal text on the next line.
        return new PairingRegexExplanationLine("\\" + escape, meaning);
    }

    private static PairingRegexExplanationLine ExplainGroup(string pattern, ref int index)
    {
        // A '(' not followed by '?' is a plain capturing group. Index is not advanced, so the
        // group's contents are explained as tokens of their own.
        if (index >= pattern.Length || pattern[index] != '?')
        {
            return new PairingRegexExplanationLine("(", "a capturing group");
        }

        index++;
        if (index >= pattern.Length)
        {
            return new PairingRegexExplanationLine("(?", "a group with an incomplete prefix");
        }

        char prefix = pattern[index];
        index++;
        switch (prefix)
        {
            case ':':
                return new PairingRegexExplanationLine("(?:", "a group that captures nothing");
            case '=':
                return new PairingRegexExplanationLine("(?=", "a position followed by what comes next");
            case '!':
                return new PairingRegexExplanationLine("(?!", "a position not followed by what comes next");
            case '<':
                return ExplainAngleGroup(pattern, ref index);
            default:
                // Any other prefix character is read as inline options. Only that one character is
                // consumed, and the rest of the option text is explained as ordinary tokens.
                return new PairingRegexExplanationLine("(?" + prefix, "inline options that apply to the rest of the pattern");
        }
    }

    private static PairingRegexExplanationLine ExplainAngleGroup(string pattern, ref int index)
    {
        if (index < pattern.Length && (pattern[index] == '=' || pattern[index] == '!'))
        {
            char look = pattern[index];
            index++;
            return look == '='
                ? new PairingRegexExplanationLine("(?<=", "a position preceded by what comes next")
                : new PairingRegexExplanationLine("(?<!", "a position not preceded by what comes next");
        }

        // The name runs up to '>'. If there is no '>', the rest of the pattern becomes the name
        // and the walk ends.
        int start = index;
        while (index < pattern.Length && pattern[index] != '>')
        {
            index++;
        }

        string name = pattern[start..index];
        // The '>' is consumed so it does not show up as a literal on the next line.
        if (index < pattern.Length)
        {
            index++;
        }

        return new PairingRegexExplanationLine("(?<" + name + ">", "a capturing group named '" + name + "'");
    }

    private static PairingRegexExplanationLine ExplainQuantifier(string pattern, ref int index)
    {
        int start = index;
        while (index < pattern.Length && pattern[index] != '}')
        {
            index++;
        }

        // The body excludes both braces. If there is no closing '}', it runs to the end of the
        // pattern.
        string body = pattern[start..index];
        if (index < pattern.Length)
        {
            index++;
        }

        // A '?' straight after the closing brace makes the quantifier lazy. It is consumed here so
        // it is not explained again as "optional".
        bool lazy = index < pattern.Length && pattern[index] == '?';
        if (lazy)
        {
            index++;
        }

        // With one comma, {2,5}? splits into "2" and "5" and reads as between 2 and 5 times. {3,}
        // splits into "3" and "", which reads as at least 3 times.
        string[] parts = body.Split(',');
        string lazyNote = lazy ? ", as few times as possible" : string.Empty;
        string meaning = parts.Length switch
        {
            1 => "the previous element exactly " + parts[0] + " time(s)" + lazyNote,
            2 when parts[1].Length == 0 => "the previous element at least " + parts[0] + " time(s)" + lazyNote,
            _ => $"the previous element between {parts[0]} and {parts[1]} times{lazyNote}",
        };

        return new PairingRegexExplanationLine("{" + body + "}" + (lazy ? "?" : string.Empty), meaning);
    }

    private static PairingRegexExplanationLine ExplainClass(string pattern, ref int index)
    {
        int start = index;
        // A leading '^' is kept inside the body. The negation is detected from the body
        // afterwards.
        if (index < pattern.Length && pattern[index] == '^')
        {
            index++;
        }

        // A closing bracket straight after the opening one (or the negation) is a literal member, not the end.
        if (index < pattern.Length && pattern[index] == ']')
        {
            index++;
        }

        // The class ends at the first ']' after any literal leading one. The members are shown as
        // written and are not itemised.
        while (index < pattern.Length && pattern[index] != ']')
        {
            index++;
        }

        string body = pattern[start..index];
        // The closing ']' is consumed when present. Without it, the class takes the rest of the
        // pattern.
        if (index < pattern.Length)
        {
            index++;
        }

        bool negated = body.StartsWith("^", StringComparison.Ordinal);
        string members = negated ? body[1..] : body;
        return new PairingRegexExplanationLine(
            "[" + body + "]",
            negated
                ? "any single character that is not one of: " + members
                : "any single character from: " + members);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using QuataVik.Services.Abstractions;

namespace QuataVik.Views;

internal sealed class LaunchArgumentWindowAvailabilityMessageService
{
    public string Get(string key)
    {
        // A missing resource shows its key rather than null.
        return QuataVik.Properties.Resources.ResourceManager.GetString(key) ?? key;
    }

    public string BuildLaneDetail(UpdateAvailabilityStatus status)
    {
        var lines = new List<string>();
        if (!string.IsNullOrWhiteSpace(status.SelectedLane))
        {
            lines.Add(string.Format(
                Get("UPDATE_FEED_LANE_SELECTED_DETAIL"),
                status.SelectedLane));
        }

        if (!string.IsNullOrWhiteSpace(status.CurrentLane))
        {
            lines.Add(string.Format(
                Get("UPDATE_FEED_LANE_CURRENT_DETAIL"),
                status.CurrentLane));
        }

        if (!string.IsNullOrWhiteSpace(status.TargetLane))
        {
            lines.Add(string.Format(
                Get("UPDATE_FEED_LANE_TARGET_DETAIL"),
                status.TargetLane));
        }

        if (status.IsLaneSwitch)
        {
            lines.Add(status.RequiresDowngrade
                ? Get("UPDATE_FEED_LANE_SWITCH_YES_DOWNGRADE")
                : Get("UPDATE_FEED_LANE_SWITCH_YES"));
        }

        if (!string.IsNullOrWhiteSpace(status.PolicyMessage))
        {
            lines.Add(status.PolicyMessage);
        }

        // Returns an empty string when no field is set, so callers test for blank.
        return string.Join(Environment.NewLine, lines);
    }

    public string FormatErrorMessage(string? message)
    {
        if (string.IsNullOrWhiteSpace(message))
        {
            return "-";
        }

        // Line breaks of any style become single spaces, and blank or whitespace-only lines
        // disappear. For example, "a", an empty line and " b" become "a b".
        var normalized = string.Join(
            ' ',
            message
                .Replace("\r\n", "\n", StringComparison.Ordinal)
                .Replace('\r', '\n')
                .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));

        // Caps the text at 150 characters: 147 are kept and "..." is added, giving exactly 150.
        if (normalized.Length > 150)
        {
            normalized = normalized.Substring(0, 147) + "...";
        }

        return WrapText(normalized, 40);
    }

    /// <summary>
    /// Greedy wrap on spaces. A word longer than the limit stays whole on its own line.
    /// </summary>
    private static string WrapText(string text, int maxLineLength)
    {
        if (string.IsNullOrWhiteSpace(text) || text.Length <= maxLineLength)
        {
            return text;
        }

        var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var lines = new System.Collections.Generic.List<string>();
        var currentLine = string.Empty;
        foreach (var word in words)
        {
            if (string.IsNullOrEmpty(currentLine))
            {
                currentLine = word;
            }
            else if (currentLine.Length + 1 + word.Length > maxLineLength)
            {
                lines.Add(currentLine);
                currentLine = word;
            }
            else
            {
                currentLine += " " + word;
            }
        }
        if (!string.IsNullOrEmpty(currentLine))
        {
            lines.Add(currentLine);
        }
        return string.Join(Environment.NewLine, lines);
    }
}

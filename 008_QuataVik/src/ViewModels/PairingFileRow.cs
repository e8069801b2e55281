using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Media;

namespace QuataVik.ViewModels;

/// <summary>
/// The evaluation record for one file — the why, not just the outcome.
/// A single file can carry several rules, so the pairing-rule evaluations arrive together:
/// the deciding one first, and every other rule that evaluated this file after it.
/// </summary>
public sealed record PairingFileRow(
    string DisplayName, string RelativePath, long? SizeBytes,
    string Status, IBrush StatusBrush,
    string DecidingRule, string WhenGate, string MatchedClient,
    string ExtractedText, string Diagnostic)
{
    /// <summary>True when the file was assigned to a client.</summary>
    public bool HasMatchedClient => !string.IsNullOrWhiteSpace(MatchedClient);

    /// <summary>The matched client id, or the not-compared label.</summary>
    public string MatchedClientText => this.HasMatchedClient ? MatchedClient : "no client";

    /// <summary>
    /// The matched client id cut to its first eight characters for compact display; empty without a client.
    /// </summary>
    public string MatchedClientShort => this.HasMatchedClient
        ? (MatchedClient.Length <= 8 ? MatchedClient : string.Concat(MatchedClient.AsSpan(0, 8), "…"))
        : string.Empty;

    /// <summary>
    /// The files-list Identifiers cell: the file's captured values. Empty when nothing was captured.
    /// </summary>
    public string IdentifierText { get; init; } = string.Empty;

    /// <summary>
    /// The files-list Pairing use cell: which rules consumed the values, and with what outcome.
    /// </summary>
    public string PairingUseText { get; init; } = string.Empty;

    /// <summary>The Identifiers cell rendered into tinted spans.</summary>
    public IReadOnlyList<PairingTextSegment> IdentifierSegments { get; init; } = [];

    /// <summary>
    /// The record's sub-table: every pairing-rule evaluation for this file, winner first then in
    /// evaluation order — more than one when a file carries several identifiers.
    /// </summary>
    public IReadOnlyList<PairingRuleUseRow> RuleUseRows { get; init; } = [];

    /// <summary>
    /// Header for the rules table: how many rules evaluated this file, so a multi-identifier file
    /// shows its whole trail rather than one row.
    /// </summary>
    public string RulesHeader => "Pairing rules · " + RuleUseRows.Count.ToString(CultureInfo.InvariantCulture);

    /// <summary>The rules table's wording for additional evaluations, including truncation.</summary>
    public IReadOnlyList<PairingTextSegment> RulesNote { get; init; } = [];

    /// <summary>
    /// The scanned client-container metadata, one row per serialized metadata object. Empty when
    /// the file was not a parsed client container, or when the container serialized no metadata.
    /// </summary>
    public IReadOnlyList<PairingMetadataRow> MetadataRows { get; init; } = [];

    /// <summary>Wording displayed with <see cref="MetadataRows"/>.</summary>
    public IReadOnlyList<PairingTextSegment> MetadataNote { get; init; } = [];

    /// <summary>Header for the metadata table, including row count when metadata was retained.</summary>
    public string MetadataHeader =>
        this.MetadataRows.Count > 0
            ? "Extracted metadata · " + this.MetadataRows.Count.ToString(CultureInfo.InvariantCulture)
            : "Extracted metadata";

    /// <summary>The size formatted for display.</summary>
    public string SizeText => PairingFileTreeNode.FormatSize(this.SizeBytes);

    /// <summary>
    /// The deciding rule as a branch line: empty without one (ignored, or no match) — the bracketed
    /// prefix already spells the outcome.
    /// </summary>
    public string DecidingRuleText =>
        this.DecidingRule.Length != 0 && this.DecidingRule != "-"
            ? "decided by " + this.DecidingRule
            : string.Empty;

    /// <summary>
    /// The gate-not-satisfied branch line; empty when the gate was not the reason the rule failed.
    /// </summary>
    public string SignalsText =>
        this.WhenGate.Contains("not satisfied", StringComparison.Ordinal)
            ? "When gate not satisfied for the deciding rule, so pairing could not use its value."
            : string.Empty;

    /// <summary>True when <see cref="SignalsText"/> has something to show.</summary>
    public bool HasSignals => this.SignalsText.Length > 0;

    /// <summary>True when <see cref="RuleUseRows"/> has something to show.</summary>
    public bool HasRuleRows => this.RuleUseRows.Count > 0;

    /// <summary>True when <see cref="MetadataRows"/> has something to show.</summary>
    public bool HasMetadataRows => this.MetadataRows.Count > 0;

    /// <summary>True when <see cref="RulesNote"/> has something to show.</summary>
    public bool HasRulesNote => this.RulesNote.Count > 0;

    /// <summary>True when <see cref="MetadataNote"/> has something to show.</summary>
    public bool HasMetadataNote => this.MetadataNote.Count > 0;

    /// <summary>
    /// The tree's compact matched-client value as a single segment, tinted like any other
    /// compared value.
    /// </summary>
    public IReadOnlyList<PairingTextSegment> MatchedClientSegments =>
        this.HasMatchedClient
            ? [new PairingTextSegment(MatchedClient, PairingValueKind.Matched)]
            : [new PairingTextSegment("no client", PairingValueKind.NotCompared)];
}

using System;
using System.Collections.Generic;

namespace QuataVik.ViewModels;

/// <summary>
/// One rule's view of one file's metadata, laid out as segments, lines and per-file items.
/// </summary>
/// <param name="InFileSegments">What this file provides at the rule's selector.</param>
/// <param name="InFileLines">The same in the file's metadata shape.</param>
/// <param name="InFileItems">The files' metadata rows that answer the selector.</param>
/// <param name="PairingValueSegments">The value the other folder supplies for this rule.</param>
/// <param name="WhenGateText">The rule's when gate, or empty when it has none.</param>
public sealed record PairingRuleUseRow(
	string RuleId,
	bool Matched,
	string SelectsText,
	IReadOnlyList<PairingTextSegment> InFileSegments,
	IReadOnlyList<PairingTextLine> InFileLines,
	IReadOnlyList<PairingEvidenceItem> InFileItems,
	IReadOnlyList<PairingTextSegment> PairingValueSegments,
	bool HasValueInFile,
	string WhenGateText)
{
	/// <summary>
	/// Plain-text forms of the segment lists for summaries and prose, where styling is dropped.
	/// </summary>
	public string InFileText => PairingTextSegment.Concat(InFileSegments);

	public string PairingValueText => PairingTextSegment.Concat(PairingValueSegments);

	public string MatchedText => Matched ? "matched" : string.Empty;

	/// <summary>Selector head: the part of the selects chain before the first " -&gt; ".</summary>
	public string SelectsCellText =>
		SelectsText.Contains(" -> ", StringComparison.Ordinal)
			? SelectsText[..SelectsText.IndexOf(" -> ", StringComparison.Ordinal)]
			: SelectsText;

	/// <summary>
	/// Detects a failed gate by the literal phrase in the gate text, so changing that wording
	/// changes this result.
	/// </summary>
	public bool GateFailed => WhenGateText.Contains("not satisfied", StringComparison.Ordinal);

	/// <summary>
	/// When the file has no value at the selector, a fixed phrase replaces the empty InFileText; an
	/// empty gate adds no separator.
	/// </summary>
	public string Summary =>
		RuleId
		+ (Matched ? " — matched this file" : string.Empty)
		+ " · selects: " + SelectsText
		+ " · in this file: " + (HasValueInFile ? InFileText : "no value for that selector")
		+ " · pairing value: " + PairingValueText
		+ (WhenGateText.Length == 0 ? string.Empty : " · " + WhenGateText);

	/// <summary>The same facts as prose lines.</summary>
	public IEnumerable<string> ProseLines()
	{
		yield return RuleId + (Matched ? " — matched this file" : string.Empty);
		yield return "   selects: " + SelectsText;
		yield return "   in this file: " + (HasValueInFile ? InFileText : "no value for that selector");
		// The gate shares the pairing value line rather than getting its own line.
		yield return "   pairing value: " + PairingValueText + (WhenGateText.Length == 0 ? string.Empty : " · " + WhenGateText);
	}
}

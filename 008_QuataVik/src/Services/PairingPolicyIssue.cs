namespace QuataVik.Services;

/// <summary>
/// Represents an issue found in a pairing policy, optionally tied to a rule.
/// </summary>
internal sealed record PairingPolicyIssue(string Message, int? RuleIndex, string? RuleId);

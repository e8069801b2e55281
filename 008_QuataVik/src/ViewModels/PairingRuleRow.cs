namespace QuataVik.ViewModels;

/// <summary>One row of the pairing-rules table.</summary>
public sealed record PairingRuleRow(string RuleId, string Priority, string SelectorSummary, string Target, string Reason, string Coverage);

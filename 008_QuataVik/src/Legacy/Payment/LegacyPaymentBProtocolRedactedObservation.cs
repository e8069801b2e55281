namespace QuataVik.Legacy.Payment;

// Legacy-fixed: keeps B-protocol transport logging redaction outside the legacy adaptor.
internal sealed record LegacyPaymentBProtocolRedactedObservation(string B, string S, string F);

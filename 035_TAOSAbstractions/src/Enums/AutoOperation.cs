namespace TA.OS.Abstractions.Enums;

/// <summary>
/// Kind of automatic operation that usage is counted for.
/// </summary>
public enum AutoOperation
{
	Import,
	Sign,
	// The names its callers use (034, 031).
	ImportHistory = Import,
	ConfirmationSign = Sign,
	SignSending = Sign
}

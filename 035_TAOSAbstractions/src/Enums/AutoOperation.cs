namespace TA.OS.Abstractions.Enums;

/// <summary>
/// Kind of automatic operation that usage is counted for.
/// </summary>
public enum AutoOperation
{
	Import,
	Sign
}

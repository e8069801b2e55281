namespace QuataVik.Helpers;

/// <summary>
/// The base of the transfer options records; it holds no member of its own.
/// </summary>
public record Options;

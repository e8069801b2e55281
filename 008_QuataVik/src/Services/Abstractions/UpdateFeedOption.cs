
namespace QuataVik.Services.Abstractions;

/// <summary>An update lane offered for choice, with its display name.</summary>
public sealed record UpdateFeedOption(string Lane, string DisplayName);

using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Runtime;

/// <summary>
/// Concrete <see cref="ILegacyRuntimeState"/>. Process-level flags.
/// </summary>
public sealed class LegacyRuntimeState : ILegacyRuntimeState
{
    public bool IsUnitTestContext { get; set; }
    /// <summary>
    /// Starts as an empty array rather than null, so callers can enumerate it without a null check.
    /// </summary>
    public string[] UnitTestArgs { get; set; } = System.Array.Empty<string>();
}

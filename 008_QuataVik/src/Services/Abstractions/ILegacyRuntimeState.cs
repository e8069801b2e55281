namespace QuataVik.Services.Abstractions;

/// <summary>
/// Neutral runtime test/state surface for legacy-compatible code. Keeps test host
/// coupling behind a single runtime contract instead of touching global state directly.
/// </summary>
public interface ILegacyRuntimeState
{
    /// <summary>
    /// Settable so tests can switch the runtime into unit test mode and supply arguments.
    /// </summary>
    bool IsUnitTestContext { get; set; }
    string[] UnitTestArgs { get; set; }
}

using QuataVik.Services.Abstractions;
using QuataVik.Services.Diagnostics;

namespace QuataVik.Services.Diagnostics;

/// <summary>
/// Diagnostics service exposed through DI as the default runtime information provider.
/// </summary>
public sealed class AppDiagnosticsService : IAppDiagnostics
{
    /// <summary>
    /// Collects runtime diagnostics and identifies executable, versioning, and network context.
    /// </summary>
    public AppDiagnostics.Info Collect() => AppDiagnostics.Collect();
}

using Avalonia.Controls;
using QuataVik.Legacy;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Neutral orchestration contract for mode routing. Tests can implement this
/// without inheriting the full MainWindow or referencing legacy MainFunc.
/// </summary>
internal interface ILegacyModeHost
{
    /// <summary>
    /// Window that mode routing shows, hides and closes.
    /// </summary>
    Window Window { get; }
    ModeFlag Mode { get; }
    string CurrentLanguage { get; }
    bool IsApiCoreMode { get; }
    /// <summary>
    /// Set only when running in Api.Core mode; null otherwise.
    /// </summary>
    string? ApiCoreRequestId { get; }

    /// <summary>
    /// Ends the program for the given mode; errorInitExit marks an exit caused by a failed
    /// initialization, and data carries an optional result payload.
    /// </summary>
    Task ExitPrg(
        bool errorInitExit,
        ModeFlag mode,
        bool checkStatus,
        string language,
        object? data = null);

    /// <summary>
    /// Settings entry points, one per mode.
    /// </summary>
    Task SettingsRvg();
    Task SettingsSign();
    Task SettingsPrescription();
    Task SettingsEpoukaz();
    Task SettingsPayment();
    Task SettingsFiskalPro();
    Task SettingsCSSZePodani();

    /// <summary>
    /// Process entry points, one per mode; the orchestrator picks one from the current mode.
    /// </summary>
    Task ProcessRvg();
    Task ProcessSign();
    Task ProcessPrescription();
    Task ProcessPrescriptionNew();
    Task ProcessEpoukaz();
    Task ProcessGetCurrentConfiguration();
    Task ProcessPayment();
    Task ProcessFiskalPro();
    Task ProcessCSSZePodani();
    Task ProcessInit();
    Task ProcessAgentSetup();
    Task RunCheckCertificateDiagnostics();
}

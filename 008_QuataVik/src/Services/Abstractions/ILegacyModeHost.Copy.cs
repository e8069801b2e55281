using System.Threading.Tasks;
using Avalonia.Controls;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Mode settings loaders and processors the mode orchestrator dispatches to, plus exit.
/// </summary>
public interface ILegacyModeHost
{
    Window Window { get; }
    ModeFlag Mode { get; }
    string CurrentLanguage { get; }
    bool IsApiCoreMode { get; }
    string? ApiCoreRequestId { get; }

    Task ExitPrg(bool errorInitExit, ModeFlag mode, bool checkStatus, string language, object? data);

    Task SettingsRvg();
    Task SettingsSign();
    Task SettingsPrescription();
    Task SettingsEpoukaz();
    Task SettingsPayment();
    Task SettingsFiskalPro();
    Task SettingsCSSZePodani();

    Task ProcessInit();
    Task ProcessAgentSetup();
    Task ProcessRvg();
    Task ProcessSign();
    Task ProcessPrescription();
    Task ProcessPrescriptionNew();
    Task ProcessEpoukaz();
    Task ProcessPayment();
    Task ProcessFiskalPro();
    Task ProcessCSSZePodani();
    Task RunCheckCertificateDiagnostics();
}

/*
 * Maps legacy modes to calls on the host form. Most handlers load a settings group and then run
 * the matching process step, in that order, and report success with "OK". None of them catches
 * exceptions, so a failing host call propagates to the caller instead of producing a failed
 * result. Some handlers share the same body: the terminal and payment handlers both run the
 * payment steps, and the disabled and S3 setup handlers only exit the program.
 */
using System.Threading.Tasks;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Startup;

internal static class ModeHandlerActions
{
  /// <summary>
  /// Exits straight away through the host with the current mode and language; no settings are
  /// loaded.
  /// </summary>
  internal static async Task<OperationResult> HandleDisabledAsync(ILegacyModeHost mainForm)
  {
    await mainForm.ExitPrg(false, mainForm.Mode, true, mainForm.CurrentLanguage, null);
    return OperationResult.Ok("OK");
  }

  /// <summary>
  /// Runs initialisation alone, with no settings step before it.
  /// </summary>
  internal static async Task<OperationResult> HandleInitAsync(ILegacyModeHost mainForm)
  {
    await mainForm.ProcessInit();
    return OperationResult.Ok("OK");
  }

  /// <summary>
  /// Same sequence as HandleProcessPaymentAsync: payment settings first, then payment processing.
  /// </summary>
  internal static async Task<OperationResult> HandleTerminalAsync(ILegacyModeHost mainForm)
  {
    await mainForm.SettingsPayment();
    await mainForm.ProcessPayment();
    return OperationResult.Ok("OK");
  }

  internal static async Task<OperationResult> HandleProcessRvgAsync(ILegacyModeHost mainForm)
  {
    await mainForm.SettingsRvg();
    await mainForm.ProcessRvg();
    return OperationResult.Ok("OK");
  }

  internal static async Task<OperationResult> HandleProcessSignAsync(ILegacyModeHost mainForm)
  {
    await mainForm.SettingsSign();
    await mainForm.ProcessSign();
    return OperationResult.Ok("OK");
  }

  internal static async Task<OperationResult> HandleProcessPrescriptionAsync(ILegacyModeHost mainForm)
  {
    await mainForm.SettingsPrescription();
    await mainForm.ProcessPrescription();
    return OperationResult.Ok("OK");
  }

  /// <summary>
  /// In API core mode the prescription settings step is skipped and only the new prescription
  /// process runs. Outside that mode both run, settings first.
  /// </summary>
  internal static async Task<OperationResult> HandleProcessPrescriptionNewAsync(ILegacyModeHost mainForm)
  {
    if (!mainForm.IsApiCoreMode)
      await mainForm.SettingsPrescription();
    await mainForm.ProcessPrescriptionNew();
    return OperationResult.Ok("OK");
  }

  internal static async Task<OperationResult> HandleProcessEpoukazAsync(ILegacyModeHost mainForm)
  {
    await mainForm.SettingsEpoukaz();
    await mainForm.ProcessEpoukaz();
    return OperationResult.Ok("OK");
  }

  internal static async Task<OperationResult> HandleProcessGetCurrentConfigurationAsync(ILegacyModeHost mainForm)
  {
    await mainForm.ProcessGetCurrentConfiguration();
    return OperationResult.Ok("OK");
  }

  internal static async Task<OperationResult> HandleProcessAgentSetupAsync(ILegacyModeHost mainForm)
  {
    await mainForm.ProcessAgentSetup();
    return OperationResult.Ok("OK");
  }

  /// <summary>
  /// Only exits the program, with the same arguments as HandleDisabledAsync.
  /// </summary>
  internal static async Task<OperationResult> HandleProcessS3SetupAsync(ILegacyModeHost mainForm)
  {
    await mainForm.ExitPrg(false, mainForm.Mode, true, mainForm.CurrentLanguage, null);
    return OperationResult.Ok("OK");
  }

  internal static async Task<OperationResult> HandleProcessPaymentAsync(ILegacyModeHost mainForm)
  {
    await mainForm.SettingsPayment();
    await mainForm.ProcessPayment();
    return OperationResult.Ok("OK");
  }

  internal static async Task<OperationResult> HandleProcessFiskalProAsync(ILegacyModeHost mainForm)
  {
    await mainForm.SettingsFiskalPro();
    await mainForm.ProcessFiskalPro();
    return OperationResult.Ok("OK");
  }

  internal static async Task<OperationResult> HandleProcessCsszAsync(ILegacyModeHost mainForm)
  {
    await mainForm.SettingsCSSZePodani();
    await mainForm.ProcessCSSZePodani();
    return OperationResult.Ok("OK");
  }

  /// <summary>
  /// Loads six settings groups in a fixed order and runs the certificate diagnostics only when the
  /// host mode is Check. It then always exits the program, so for any other mode the handler only
  /// loads settings and exits. FiskalPro settings are not among the groups loaded.
  /// </summary>
  internal static async Task<OperationResult> HandleCheckOrTestAsync(ILegacyModeHost mainForm, System.Threading.CancellationToken token)
  {
    await mainForm.SettingsRvg();
    await mainForm.SettingsSign();
    await mainForm.SettingsPrescription();
    await mainForm.SettingsEpoukaz();
    await mainForm.SettingsPayment();
    await mainForm.SettingsCSSZePodani();

    if (mainForm.Mode == QuataVik.Legacy.ModeFlag.Check)
      await mainForm.RunCheckCertificateDiagnostics();

    await mainForm.ExitPrg(false, mainForm.Mode, true, mainForm.CurrentLanguage, null);
    return OperationResult.Ok("OK");
  }
}

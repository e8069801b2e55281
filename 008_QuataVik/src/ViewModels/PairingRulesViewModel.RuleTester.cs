using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services;
using QuataVik.Services.Abstractions;

namespace QuataVik.ViewModels;

/// <summary>
/// Rule tester of the Pairing rules window: the policy in the editor is dry run over a real sample
/// of the selected profile's folder, without writing anything.
/// </summary>
public sealed partial class PairingRulesViewModel : ViewModelBase
{
    /// <summary>
    /// Dry runs the selected profile's pairing policy, or the unsaved editor policy when there is
    /// one, against a sample of the profile folder. Returns null when nothing can be tested; the
    /// status text then says why. Nothing is sent and nothing is written.
    /// </summary>
    private async Task<(PairingProfileOption Profile, SampleComposition Composition, bool UsedPolicy)?>
        PrepareRunAsync(
            CancellationToken token,
            bool refusePolicyIssues,
            Action<PairingProfileOption, SampledEnvelope>? onEnvelope = null)
    {
        // Clears the previous run first, so an early return below never leaves stale results next
        // to the new status text.
        ResetRunState();
        LoadProfilesIfNeeded();
        var profile = SelectedProfile;
        if (profile is null)
        {
            StatusText = "No external data profile is configured.";
            return null;
        }

        var folder = ResolveScanFolder(profile, out var folderError);
        if (folderError is not null)
        {
            StatusText = folderError;
            return null;
        }

        // Read once, so the policy checked here is the same one the run uses even if the editor
        // changes while awaiting.
        var usedPolicy = HasUnsavedEditorPolicy;
        if (usedPolicy && _composedPolicy is null)
        {
            StatusText = "The editor has no policy to dry run.";
            return null;
        }

        // Only the editor policy is blocked on issues; the saved profile policy runs as it stands.
        if (refusePolicyIssues && usedPolicy && PolicyIssues.Count > 0)
        {
            ErrorText = "The dry run would send the editor policy, but it has " +
                PolicyIssues.Count.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                " unsolved problem(s), starting with: " + PolicyIssues[0];
            StatusText = "Dry run blocked; fix the policy or import the saved one.";
            return null;
        }

        // Settings that fail to parse or validate stop the run and report why.
        if (!TryBuildScanSettings(out var scanSettings, out var scanMaxFiles, out var scanError))
        {
            ErrorText = scanError;
            StatusText = "Dry run blocked; fix the scan settings.";
            return null;
        }
        var runProfile = usedPolicy ? profile with { Pairing = _composedPolicy } : profile;
        var pairingSettings = runProfile.Pairing;
        var selectorRegistry = MetadataSourceBounds.ActiveSelectorRegistry.Create(pairingSettings);
        var sidecarSelectors = selectorRegistry?.SidecarSelectors ?? [];

        StatusText = "Sampling the profile folder...";
        // The scan runs on the thread pool; ConfigureAwait(true) resumes on the UI context because
        // properties are set after it.
        var scan = await Task.Run(
            () => _autoDetectService.DetectAsync(
                new PairingAutoDetectRequest(folder, scanMaxFiles, Scan: scanSettings),
                token),
            token).ConfigureAwait(true);
        SampleSummary = BuildSampleSummary(scan);
        StatusText = "Reading the sampled files...";
        SampleComposition composition;
        // The selector registry is active only while the sample is composed, and is released even
        // if composing throws or is cancelled.
        using (MetadataSourceBounds.UseActiveSelectorRegistry(selectorRegistry))
        {
            composition = await ComposeSampleAsync(
                folder,
                scanMaxFiles,
                pairing: pairingSettings,
                legacyPairing: runProfile.LegacyPairing,
                sidecarSelectors: sidecarSelectors,
                token: token,
                onEnvelope: onEnvelope is null
                    ? null
                    : sampled => onEnvelope(runProfile, sampled));
        }

        PopulateRules(runProfile, composition.Envelopes, null);
        return (runProfile, composition, usedPolicy);
    }
}

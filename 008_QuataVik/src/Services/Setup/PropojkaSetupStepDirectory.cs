/*
 * Turns one snapshot of setup evidence into an ordered list of wizard steps. Each step gets a
 * state, a readable detail, failure guidance and an optional inline input. Build walks the
 * Descriptors array in its declared order and asks Evaluate for each step's state and detail. It
 * lets the worker's running marker replace any state except Done, and remembers the first step
 * that is not Done. After the loop, that step is copied with IsCurrent set. The evaluators for
 * Device through Proof each check their recorded error before any saved facts; the final step
 * looks only at the steps already built.
 */
using System.Globalization;
using QuataVik.Model;

namespace QuataVik.Services.Setup;

/// <summary>
/// Ordered catalogue of the first-run wizard's checkpoints.
///
/// The order is deliberate: each step is evaluated in turn, the proof step
/// comes second to last, and the final step only counts as done once every
/// earlier step is done.
/// </summary>
public static class PropojkaSetupStepDirectory
{
    /// <summary>
    /// Evaluates every step against the observed evidence.
    ///
    /// The first incomplete step, in order, becomes the CURRENT one even
    /// when evidence marks it NotStarted rather than Ready.
    /// </summary>
    public static IReadOnlyList<PropojkaSetupStep> Build(
        S3SetupSnapshot assessment,
        string daemonRealtimeHealth)
    {
        // Converts the snapshot and the daemon's realtime health string into evidence, then takes
        // the same path as the evidence overload.
        return Build(PropojkaSetupEvidence.FromAssessment(assessment, daemonRealtimeHealth));
    }

    public static IReadOnlyList<PropojkaSetupStep> Build(PropojkaSetupEvidence evidence)
    {
        ArgumentNullException.ThrowIfNull(evidence);

        // Sized to the descriptor count, because exactly one step is added per descriptor.
        var steps = new List<PropojkaSetupStep>(Descriptors.Length);
        // Stays null until the loop meets the first step whose state, after the running override,
        // is not Done. Later steps read it, so they see the id of the earliest incomplete step
        // ahead of them.
        PropojkaSetupStepId? firstIncomplete = null;

        foreach (var descriptor in Descriptors)
        {
            // The list built so far holds only earlier steps. This is what lets the final Done
            // step count unfinished predecessors; it works only while Done is the last descriptor.
            var (state, detail) = Evaluate(descriptor.Id, evidence, steps);

            // Running is owned by the worker, not derived from data: a step
            // is mid-probe for reasons no saved setting expresses. A done
            // step stays done even if someone also has a probe in flight.
            if (evidence.RunningStep == descriptor.Id && state != PropojkaSetupStepState.Done)
            {
                // Applied before the incomplete check below, so a step marked Running is never
                // treated as complete and can become the current step.
                state = PropojkaSetupStepState.Running;
            }

            // Order is the numeric value of the step id, not the position in Descriptors.
            // FirstIncomplete therefore ranks by enum value even if the array were reordered.
            steps.Add(new PropojkaSetupStep(
                Id: descriptor.Id,
                Order: (int)descriptor.Id,
                Title: descriptor.Title,
                Description: descriptor.Description,
                PrimaryActionLabel: descriptor.PrimaryActionLabel,
                State: state,
                Detail: detail,
                FailureGuidance: PropojkaSetupFailureGuidance.For(descriptor.Id, evidence),
                firstIncomplete is null,
                firstIncomplete,
                false,
                InlineInput: descriptor.Id switch
                {
                    PropojkaSetupStepId.DataFolder => PropojkaSetupInlineInput.DataFolder,
                    PropojkaSetupStepId.SignIn => PropojkaSetupInlineInput.ManualSignIn,
                    PropojkaSetupStepId.Extraction => PropojkaSetupInlineInput.Extraction,
                    _ => PropojkaSetupInlineInput.None,
                }));

            // Only the first non-Done step is recorded. For example, with Device Done, SignIn
            // Ready and DataFolder Failed, the id kept is SignIn.
            if (state != PropojkaSetupStepState.Done && firstIncomplete is null)
            {
                firstIncomplete = descriptor.Id;
            }
        }

        // When every step is Done, no step is marked current and the list is returned unchanged.
        if (firstIncomplete is { } current)
        {
            // with-expression over a freshly built list: the steps already
            // added describe the same facts, so replacing one in place
            // lets each keep its own detail and failure guidance instead
            // of recomputing everything.
            steps = steps.Select(step =>
                step.Id == current ? step with { IsCurrent = true } : step)
            .ToList();
        }

        // Returned in Descriptors order: Device, SignIn, DataFolder, Storage, PairingPolicy,
        // Extraction, DaemonAndWatcher, Proof, Done.
        return steps;
    }

    /// <summary>
    /// The lowest-ordered step that is not done yet.
    ///
    /// Null only when every step is already Done.
    /// </summary>
    public static PropojkaSetupStep? FirstIncomplete(IEnumerable<PropojkaSetupStep> steps)
    {
        // Works on any enumeration order because it compares Order values instead of trusting
        // position. An empty sequence also yields null.
        ArgumentNullException.ThrowIfNull(steps);

        PropojkaSetupStep? first = null;
        foreach (var step in steps)
        {
            if (step.IsDone)
            {
                continue;
            }

            // The strict less-than keeps the earlier-enumerated step when two undone steps share
            // an Order.
            if (first is null || step.Order < first.Order)
            {
                first = step;
            }
        }

        return first;
    }

    // ---- per-step evidence evaluation -------------------------------------

    private static (PropojkaSetupStepState State, string Detail) Evaluate(
        PropojkaSetupStepId id,
        PropojkaSetupEvidence evidence,
        IReadOnlyList<PropojkaSetupStep> completed) => id switch
    {
        PropojkaSetupStepId.Device => EvaluateDevice(evidence),
        PropojkaSetupStepId.SignIn => EvaluateSignIn(evidence),
        PropojkaSetupStepId.DataFolder => EvaluateDataFolder(evidence),
        PropojkaSetupStepId.Storage => EvaluateStorage(evidence),
        PropojkaSetupStepId.PairingPolicy => EvaluatePairingPolicy(evidence),
        PropojkaSetupStepId.Extraction => EvaluateExtraction(evidence),
        PropojkaSetupStepId.DaemonAndWatcher => EvaluateDaemonAndWatcher(evidence),
        PropojkaSetupStepId.Proof => EvaluateProof(evidence),
        _ => EvaluateDone(completed),
        };

    private static (PropojkaSetupStepState, string) EvaluateDevice(PropojkaSetupEvidence evidence)
    {
        // A recorded fetch error wins over any profile name that is also present, so the step
        // shows Failed with the trimmed error text.
        if (!string.IsNullOrWhiteSpace(evidence.DeviceProfileError))
        {
            return (PropojkaSetupStepState.Failed, evidence.DeviceProfileError.Trim());
        }

        var name = evidence.DeviceProfileName?.Trim();
        if (!string.IsNullOrWhiteSpace(name))
        {
            // For example, name "Laptop" with id 42 yields "Laptop (42)". Without an id, only the
            // name is used.
            var profile = evidence.DeviceProfileId is { } id
                ? string.Concat(name, " (", id.ToString(), ")")
                : name;
            // The note is added only for two or more profiles. A count of 3 appends " The machine
            // has 3 profiles." using invariant digits.
            var others = evidence.DeviceProfilesFound > 1
                ? " The machine has " + evidence.DeviceProfilesFound.ToString(CultureInfo.InvariantCulture) + " profiles."
                : string.Empty;

            return (PropojkaSetupStepState.Done, "The API returned the profile " + profile + "." + others);
        }

        // With no profile name, the API URL decides the state. A missing URL means nothing can be
        // fetched yet (NotStarted); a present URL means the fetch can run (Ready).
        var apiUrl = evidence.Assessment.ApiCoreUrl?.Trim();
        if (string.IsNullOrWhiteSpace(apiUrl))
        {
            return (PropojkaSetupStepState.NotStarted,
                "No API URL is configured, so no device profile can be fetched.");
        }

        return (PropojkaSetupStepState.Ready,
            "The device profile has not been fetched yet from " + apiUrl + ".");
    }

    private static (PropojkaSetupStepState, string) EvaluateSignIn(PropojkaSetupEvidence evidence)
    {
        if (!string.IsNullOrWhiteSpace(evidence.SignInError))
        {
            return (PropojkaSetupStepState.Failed, evidence.SignInError.Trim());
        }

        var snapshot = evidence.Assessment;
        // Done requires both token slots. One slot alone falls through to the Ready or NotStarted
        // messages below.
        if (snapshot.DaemonSlotPresent && snapshot.S3SlotPresent)
        {
            return (PropojkaSetupStepState.Done,
                "Both the daemon and the S3 slot hold a token, so daemon and storage calls authenticate.");
        }

        // Names the absent slots for the message. For example, daemon present and S3 absent gives
        // "the S3 slot"; both absent gives "the daemon and S3 slots".
        var missing = snapshot.DaemonSlotPresent ? snapshot.S3SlotPresent ? "no slot" : "the S3 slot"
            : snapshot.S3SlotPresent ? "the daemon slot" : "the daemon and S3 slots";
        var apiUrl = snapshot.ApiCoreUrl?.Trim();

        // The missing URL is reported as NotStarted, matching the Device step, because sign-in has
        // nowhere to go.
        return string.IsNullOrWhiteSpace(apiUrl)
            ? (PropojkaSetupStepState.NotStarted,
                "No API URL is configured and there is no token for " + missing + ".")
            : (PropojkaSetupStepState.Ready,
                "There is no token for " + missing + "; sign in against " + apiUrl + ".");
    }

    private static (PropojkaSetupStepState, string) EvaluateDataFolder(PropojkaSetupEvidence evidence)
    {
        if (!string.IsNullOrWhiteSpace(evidence.DataFolderError))
        {
            return (PropojkaSetupStepState.Failed, evidence.DataFolderError.Trim());
        }

        var path = evidence.DataFolderPath?.Trim();
        // An unsaved folder is Ready rather than Failed. The user simply has not chosen one yet.
        if (string.IsNullOrWhiteSpace(path))
        {
            return (PropojkaSetupStepState.Ready,
                "No data folder is saved on the profile yet.");
        }

        // The guard's verdict on the path is checked before any filesystem facts. A path it
        // rejects is Failed even if the folder exists and holds files.
        var problem = SyncFolderGuard.DescribeProblem(path);
        if (problem is not null)
        {
            return (PropojkaSetupStepState.Failed, problem);
        }

        // The checks run from weakest to strongest fact: exists, then readable, then non-empty.
        // The first one that does not hold produces the message.
        if (!evidence.DataFolderExists)
        {
            return (PropojkaSetupStepState.Failed,
                "The data folder " + path + " does not exist.");
        }

        if (!evidence.DataFolderReadable)
        {
            return (PropojkaSetupStepState.Failed,
                "The data folder " + path + " exists but cannot be read.");
        }

        // Zero files counts as a failure. Only a positive count, for example 12 files, reaches
        // Done.
        if (evidence.DataFolderFileCount <= 0)
        {
            return (PropojkaSetupStepState.Failed,
                "The data folder " + path + " is readable but empty.");
        }

        return (PropojkaSetupStepState.Done,
            "The data folder " + path + " is readable and holds " + evidence.DataFolderFileCount.ToString() + " files.");
    }

    private static (PropojkaSetupStepState, string) EvaluateStorage(PropojkaSetupEvidence evidence)
    {
        if (!string.IsNullOrWhiteSpace(evidence.StorageError))
        {
            return (PropojkaSetupStepState.Failed, evidence.StorageError.Trim());
        }

        var bucket = evidence.Assessment.Bucket?.Trim();
        // Both an unnamed bucket and an unconnected provider stay Ready, since either can be fixed
        // by running the step. Only a recorded error gives Failed.
        if (string.IsNullOrWhiteSpace(bucket))
        {
            return (PropojkaSetupStepState.Ready,
                "The external data profile names no bucket yet.");
        }

        if (!evidence.StorageConnected)
        {
            return (PropojkaSetupStepState.Ready,
                "Bucket " + bucket + " is configured but the provider is not connected yet.");
        }

        return (PropojkaSetupStepState.Done,
            "The provider connected to bucket " + bucket + " on the external data profile.");
    }

    private static (PropojkaSetupStepState, string) EvaluatePairingPolicy(PropojkaSetupEvidence evidence)
    {
        if (!string.IsNullOrWhiteSpace(evidence.PairingPolicyError))
        {
            return (PropojkaSetupStepState.Failed, evidence.PairingPolicyError.Trim());
        }

        // Only versions 2 and 3 complete the step. A saved version 1 policy, for example, is
        // reported as Ready with its version in the detail.
        if (evidence.PairingPolicyVersion is 2 or 3)
        {
            return (PropojkaSetupStepState.Done,
                "The saved policy round-trips with version " + evidence.PairingPolicyVersion.Value.ToString() + ".");
        }

        return evidence.PairingPolicyVersion is { } version
            ? (PropojkaSetupStepState.Ready,
                "A version " + version.ToString() + " policy is saved; the wizard needs a version 2 or 3 policy.")
            : (PropojkaSetupStepState.Ready,
                "No pairing policy is saved yet; the wizard offers the saved policy or a minimal valid v2 default.");
    }

    /// <summary>
    /// Completing extraction needs a saved configuration with at least one
    /// extractor family. Choosing to extract nothing is a real configuration
    /// rather than an unanswered one, and it reads back distinctly.
    /// </summary>
    private static (PropojkaSetupStepState, string) EvaluateExtraction(PropojkaSetupEvidence evidence)
    {
        if (!string.IsNullOrWhiteSpace(evidence.ExtractionError))
        {
            return (PropojkaSetupStepState.Failed, evidence.ExtractionError.Trim());
        }

        // Three outcomes are kept apart here: no saved configuration, a saved one with every
        // family off, and a saved one with at least one family. Only the last reaches Done.
        if (!evidence.ExtractionConfigured)
        {
            return (PropojkaSetupStepState.Ready,
                "No extraction configuration is saved yet; the wizard offers every extractor family.");
        }

        // An empty family set is a saved answer, but it still leaves the step Ready, so the wizard
        // keeps asking until at least one family is on.
        if (evidence.ExtractionFamilies.Count == 0)
        {
            return (PropojkaSetupStepState.Ready,
                "Extraction is saved with every extractor family off, so nothing would be extracted.");
        }

        return (PropojkaSetupStepState.Done,
            "Extraction is saved: " + PropojkaSetupExtraction.DescribeFamilies(evidence.ExtractionFamilies) + ".");
    }

    private static (PropojkaSetupStepState, string) EvaluateDaemonAndWatcher(PropojkaSetupEvidence evidence)
    {
        if (!string.IsNullOrWhiteSpace(evidence.WatcherError))
        {
            return (PropojkaSetupStepState.Failed,
                "The watcher reported: " + evidence.WatcherError.Trim());
        }

        // Null becomes empty, and the value is trimmed and lower-cased. For example, " OK "
        // becomes "ok", and a missing health value reaches the empty-string case.
        var normalised = (evidence.EffectiveDaemonHealth ?? string.Empty).Trim().ToLowerInvariant();
        var watcherFolder = evidence.WatcherFolder?.Trim();

        switch (normalised)
        {
            case "ok":
                // A healthy connection is not enough on its own. The watcher must also report a
                // folder before the step can be Done.
                if (string.IsNullOrWhiteSpace(watcherFolder))
                {
                    return (PropojkaSetupStepState.Ready,
                        "Realtime health is Ok, but the watcher reports no folder yet.");
                }

                // The watcher must watch the configured data folder.
                var configuredFolder = evidence.DataFolderPath?.Trim();
                // The folder comparison runs only when a data folder is configured. With none
                // saved, any reported watcher folder is accepted.
                if (!string.IsNullOrWhiteSpace(configuredFolder)
                    && !SameFolder(configuredFolder, watcherFolder))
                {
                    return (PropojkaSetupStepState.Failed,
                        "The watcher reports " + watcherFolder + " but the configured data folder is "
                        + configuredFolder + ".");
                }

                return (PropojkaSetupStepState.Done,
                    "Realtime health is Ok and the watcher reports " + watcherFolder + ".");

            // These three states mean the realtime link was up or tried and is not working now, so
            // they are Failed rather than Ready.
            case "reconnecting":
            case "disconnected":
            case "fail":
                return (PropojkaSetupStepState.Failed,
                    "The daemon realtime connection is " + normalised + ", so remote commands will not arrive right now.");

            case "skipped":
            case "stopped":
                return (PropojkaSetupStepState.Failed,
                    "The daemon realtime client never started (it reported \"" + normalised + "\").");

            // No reported state yet leaves the step Ready for a re-check instead of failing it.
            case "":
                return (PropojkaSetupStepState.Ready,
                    "The daemon realtime client has not reported a connection state yet.");

            // Any other value is echoed in lower case. For example, "Connecting" is shown as
            // "connecting" and stays Ready.
            default:
                return (PropojkaSetupStepState.Ready,
                    "The daemon realtime client reports \"" + normalised + "\", which is not a connected state.");
        }
    }

    private static (PropojkaSetupStepState, string) EvaluateProof(PropojkaSetupEvidence evidence)
    {
        if (!string.IsNullOrWhiteSpace(evidence.ProofError))
        {
            return (PropojkaSetupStepState.Failed, evidence.ProofError.Trim());
        }

        // Done here depends only on the snapshot's dry-run flag. The other steps' states play no
        // part.
        if (!evidence.Assessment.PairingDryRunConfirmed)
        {
            return (PropojkaSetupStepState.Ready,
                "No file has been dry run through pairing yet, so the chain is unproven.");
        }

        return (PropojkaSetupStepState.Done,
            "A file was dry run through pairing and the server returned a result row.");
    }

    private static (PropojkaSetupStepState, string) EvaluateDone(
        IReadOnlyList<PropojkaSetupStep> completed)
    {
        var undone = 0;
        foreach (var step in completed)
        {
            if (!step.IsDone)
            {
                undone++;
            }
        }

        // For example, one undone step gives "Waiting for 1 earlier step to finish." and three
        // give "Waiting for 3 earlier steps to finish."
        return undone == 0
            ? (PropojkaSetupStepState.Done,
                "Every wizard step is done, and each configured item names the surface that owns it.")
            : (PropojkaSetupStepState.NotStarted,
                "Waiting for " + undone.ToString() + " earlier step" + (undone == 1 ? string.Empty : "s") + " to finish.");
    }

    /// <summary>
    /// Trailing slashes and backslashes are trimmed and case is ignored. For example, "C:\Data\"
    /// and "c:\data" count as the same folder.
    /// </summary>
    private static bool SameFolder(string left, string right) =>
        string.Equals(
            left.TrimEnd('/', '\\'),
            right.TrimEnd('/', '\\'),
            StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Fixed text for one step: its id, title, description and the label of its main action.
    /// </summary>
    private sealed record StepDescriptor(
        PropojkaSetupStepId Id,
        string Title,
        string Description,
        string PrimaryActionLabel);

    /// <summary>
    /// Array order is the order in which Build evaluates the steps. Done must stay last, because
    /// its evaluation counts only the steps built before it.
    /// </summary>
    private static readonly StepDescriptor[] Descriptors =
    [
        new(PropojkaSetupStepId.Device, "Device",
            "Fetch this device's profiles from the API so their names and ids are known.",
            "Fetch device profile"),
        new(PropojkaSetupStepId.SignIn, "Sign-in",
            "Verify both session slots, or sign in with credentials so both are issued.",
            "Sign in"),
        new(PropojkaSetupStepId.DataFolder, "Data folder",
            "Persist the chosen folder on the profile and probe it for readable files.",
            "Choose data folder"),
        new(PropojkaSetupStepId.Storage, "Storage",
            "Write the bucket onto the external data profile, save it, and connect.",
            "Connect storage"),
        new(PropojkaSetupStepId.PairingPolicy, "Pairing policy",
            "Save the policy or a minimal valid v2 default and read it back.",
            "Save pairing policy"),
        new(PropojkaSetupStepId.Extraction, "Extraction",
            "Choose which extractor families run and whether the metadata document is written next to each file.",
            "Save extraction"),
        new(PropojkaSetupStepId.DaemonAndWatcher, "Daemon and watcher",
            "Verify daemon realtime health and that the watcher watches the configured folder.",
            "Re-check daemon"),
        new(PropojkaSetupStepId.Proof, "Proof",
            "Dry run one file through the pairing pipeline to prove the whole chain.",
            "Dry run one file"),
        new(PropojkaSetupStepId.Done, "Done",
            "Summarise what is now configured, each item naming the surface that owns it.",
            "Review summary"),
    ];
}

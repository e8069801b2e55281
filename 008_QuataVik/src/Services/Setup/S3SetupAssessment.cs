/*
 * Builds a five-step setup checklist from one snapshot. Each private check produces a step with a
 * title, a state, an explanation and a remedy, and the remedy is empty when the state is Ready.
 * The checks are independent, so a missing session does not hide later steps. AllReady evaluates
 * the snapshot again and requires every step to report IsOk.
 */
namespace QuataVik.Services.Setup;

/// <summary>
/// Pure assessment of the post-install setup chain. The inputs are the persisted configuration
/// and session state; nothing here touches the network. Evaluating the same snapshot always
/// yields the same checklist.
/// </summary>
public static class S3SetupAssessment
{
    /// <summary>
    /// The order is fixed: session, slots, bucket, daemon realtime, then pairing dry run, which
    /// differs from the order in which the methods are declared.
    /// </summary>
    public static IReadOnlyList<S3SetupStep> Evaluate(S3SetupSnapshot snapshot) =>
    [
        AssessSession(snapshot),
        AssessSlots(snapshot),
        AssessBucket(snapshot),
        AssessDaemonRealtime(snapshot),
        AssessPairingDryRun(snapshot),
    ];

    /// <summary>
    /// Returns on the first step whose IsOk is false; what counts as OK is defined on S3SetupStep.
    /// </summary>
    public static bool AllReady(S3SetupSnapshot snapshot)
    {
        foreach (var step in Evaluate(snapshot))
        {
            if (!step.IsOk)
                return false;
        }

        return true;
    }

    private static S3SetupStep AssessSession(S3SetupSnapshot snapshot)
    {
        // A blank URL is replaced by placeholder text only in the message and does not affect the
        // state.
        var server = string.IsNullOrWhiteSpace(snapshot.ApiCoreUrl) ? "(no API URL set)" : snapshot.ApiCoreUrl;
        if (!snapshot.SessionAuthenticated)
        {
            return new S3SetupStep(
                "API session",
                S3SetupStepState.Missing,
                $"This device has no authenticated session against {server}, so nothing can be fetched or sent.",
                "Sign in once; a successful sign-in fills both session slots.");
        }

        return new S3SetupStep("API session", S3SetupStepState.Ready, $"Signed in against {server}.", "");
    }

    private static S3SetupStep AssessSlots(S3SetupSnapshot snapshot)
    {
        if (snapshot.DaemonSlotPresent && snapshot.S3SlotPresent)
        {
            return new S3SetupStep(
                "Session slots",
                S3SetupStepState.Ready,
                "Both the daemon and the S3 slot hold a token, so daemon work and storage work authenticate.",
                "");
        }

        // At least one slot is missing here. For example, daemon present and S3 absent gives "S3",
        // while both absent gives "daemon and S3".
        var missing = snapshot.DaemonSlotPresent ? "S3" : snapshot.S3SlotPresent ? "daemon" : "daemon and S3";
        return new S3SetupStep(
            "Session slots",
            S3SetupStepState.Broken,
            $"No token for the {missing} slot, so those calls will be refused.",
            "Sign in again so both slots are issued; one sign-in normally fills both.");
    }

    private static S3SetupStep AssessBucket(S3SetupSnapshot snapshot)
    {
        // Only the presence of a non-blank name is checked; the bucket itself is not verified.
        if (!string.IsNullOrWhiteSpace(snapshot.Bucket))
        {
            return new S3SetupStep(
                "Upload bucket",
                S3SetupStepState.Ready,
                "Uploads target the bucket configured on the active external data profile.",
                "");
        }

        return new S3SetupStep(
            "Upload bucket",
            S3SetupStepState.Missing,
            "The active external data profile names no bucket, so there is nowhere to upload.",
            "Open the external data profile and fill in its bucket.");
    }

    private static S3SetupStep AssessPairingDryRun(S3SetupSnapshot snapshot)
    {
        if (!snapshot.PairingDryRunConfirmed)
        {
            return new S3SetupStep(
                "Pairing dry run",
                S3SetupStepState.Missing,
                "No file has been dry run through pairing yet, so the last link in the chain is still unproven.",
                "Open the pairing window, choose the data folder, and use the per-file dry run on one file.");
        }

        return new S3SetupStep(
            "Pairing dry run",
            S3SetupStepState.Ready,
            "A file was dry run through pairing, so the chain from the data folder to the server is proven.",
            "");
    }

    private static S3SetupStep AssessDaemonRealtime(S3SetupSnapshot snapshot)
    {
        // Null becomes empty, and matching ignores case and surrounding spaces, so " OK " counts
        // as ok. Empty or unrecognized text falls to Unknown.
        var health = (snapshot.DaemonRealtimeHealth ?? "").Trim();
        switch (health.ToLowerInvariant())
        {
            case "ok":
                return new S3SetupStep(
                    "Daemon realtime",
                    S3SetupStepState.Ready,
                    "The daemon realtime client is connected and registered, so remote commands reach this device.",
                    "");
            // A client that started but is not connected is Broken, while one that never started
            // ("skipped" or "stopped") is Missing.
            case "reconnecting":
            case "disconnected":
            case "fail":
                return new S3SetupStep(
                    "Daemon realtime",
                    S3SetupStepState.Broken,
                    $"The daemon realtime connection is {health.ToLowerInvariant()}, so remote commands will not arrive right now.",
                    "Check the API session and network, then Refresh; the client retries the connection on its own.");
            case "skipped":
            case "stopped":
                return new S3SetupStep(
                    "Daemon realtime",
                    S3SetupStepState.Missing,
                    $"The daemon realtime client never started (it reported \"{health.ToLowerInvariant()}\"), so this device cannot receive remote commands.",
                    "Restart the app so the daemon client starts; if it stays skipped, the hub URL or tenant id is missing from configuration.");
            default:
                return new S3SetupStep(
                    "Daemon realtime",
                    S3SetupStepState.Unknown,
                    "The daemon realtime client has not reported a connection state yet.",
                    "Use Refresh after the app has been running for a moment.");
        }
    }
}

/*
 * Builds the advice text shown for a failed setup step. For dispatches on the step id to one
 * private builder per step. Most builders pair a fixed sentence with that step's error field from
 * the evidence through Append. SignIn also names the empty slots, and DaemonAndWatcher builds its
 * text only from the health and watcher values.
 */
namespace QuataVik.Services.Setup
{
    /// <summary>
    /// Fixed advice shown for a failed step. It names the most likely cause and the one next thing to try; the
    /// server's own message from <see cref="PropojkaSetupEvidence"/>, when present, is appended after it.
    /// </summary>
    public static class PropojkaSetupFailureGuidance
    {
        public static string For(PropojkaSetupStepId id, PropojkaSetupEvidence evidence)
        {
            // Any id outside the listed cases, such as an undefined enum value cast from an int,
            // yields an empty string rather than throwing.
            return id switch
            {
                PropojkaSetupStepId.Device => Device(evidence),
                PropojkaSetupStepId.SignIn => SignIn(evidence),
                PropojkaSetupStepId.DataFolder => DataFolder(evidence),
                PropojkaSetupStepId.Storage => Storage(evidence),
                PropojkaSetupStepId.PairingPolicy => PairingPolicy(evidence),
                PropojkaSetupStepId.Extraction => Extraction(evidence),
                PropojkaSetupStepId.DaemonAndWatcher => DaemonAndWatcher(evidence),
                PropojkaSetupStepId.Proof => Proof(evidence),
                _ => string.Empty
            };
        }

        private static string Device(PropojkaSetupEvidence evidence)
            => Append(
                "API unreachable, credentials refused, or the device is unknown to the server. Check the API URL and the session, then re-check.",
                evidence.DeviceProfileError);

        private static string SignIn(PropojkaSetupEvidence evidence)
        {
            // Name only the slots still empty.
            var assessment = evidence.Assessment;
            // The two flags give four cases, traced as: daemon present and S3 absent gives "the S3
            // slot"; daemon absent and S3 present gives "the daemon slot"; both absent names both;
            // both present gives "none".
            var missing = assessment.DaemonSlotPresent
                ? (assessment.S3SlotPresent ? "none" : "the S3 slot")
                : (assessment.S3SlotPresent ? "the daemon slot" : "the daemon and S3 slots");
            return Append(
                $"Missing: {missing}. A successful sign-in fills both slots; for a manual login the server's own message is shown here.",
                evidence.SignInError);
        }

        private static string DataFolder(PropojkaSetupEvidence evidence)
            => Append(
                "The folder path is missing, not readable, or empty. Choose an existing, readable folder that holds files.",
                evidence.DataFolderError);

        private static string Storage(PropojkaSetupEvidence evidence)
            => Append(
                "The bucket is missing, the connection was refused, or the credentials were rejected. Check the external data profile and connect again.",
                evidence.StorageError);

        private static string PairingPolicy(PropojkaSetupEvidence evidence)
            => Append(
                "The pairing policy could not be saved as a valid version 2 policy. The validator names the failing member.",
                evidence.PairingPolicyError);

        private static string Extraction(PropojkaSetupEvidence evidence)
            => Append(
                "At least one extractor family must stay on, and the ceiling must be a whole number of bytes inside the metadata bound. Nothing was saved.",
                evidence.ExtractionError);

        private static string DaemonAndWatcher(PropojkaSetupEvidence evidence)
        {
            // A null health is treated as empty, so it reads "not reported yet"; a value like "
            // Healthy " becomes "healthy".
            var health = (evidence.EffectiveDaemonHealth ?? string.Empty).Trim();
            var healthText = health.Length == 0 ? "not reported yet" : health.ToLowerInvariant();
            // A reported folder wins over any watcher error. The error is inserted as-is, without
            // the word "reports", so the sentence reads "the watcher" followed directly by the
            // error text.
            var watcher = string.IsNullOrWhiteSpace(evidence.WatcherFolder)
                ? $"{(string.IsNullOrWhiteSpace(evidence.WatcherError) ? "reports no folder" : evidence.WatcherError)}"
                : $"reports {evidence.WatcherFolder}";
            // This text does not go through Append, so no separate server message is added after
            // it.
            return $"The daemon realtime health is {healthText} and the watcher {watcher}. Starting the daemon is torterex's daemon setup job, not this wizard's; re-check after it runs.";
        }

        private static string Proof(PropojkaSetupEvidence evidence)
            => Append(
                "The dry run returned no result row for the chosen file. The server's own message is shown verbatim.",
                evidence.ProofError);

        /// <summary>
        /// Whitespace-only evidence counts as absent. Otherwise it is trimmed and joined with one
        /// space, so "Check X." with "  denied " gives "Check X. denied".
        /// </summary>
        private static string Append(string text, string? evidence)
            => string.IsNullOrWhiteSpace(evidence) ? text : text + " " + evidence.Trim();
    }
}

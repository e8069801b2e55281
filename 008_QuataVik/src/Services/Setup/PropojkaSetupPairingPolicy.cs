using System;
using System.Linq;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Setup
{
    /// <summary>
    /// The pairing-policy wizard step: one explicit, validated version 2 policy.
    /// </summary>
    public static class PropojkaSetupPairingPolicy
    {
        public const string DicomPatientIdRuleId = "dicom-patient-id";
        public const string TiffImageDescriptionRuleId = "tiff-image-description";

        /// <summary>
        /// The default a fresh device starts from: DICOM PatientID first, then the TIFF image description tag, each
        /// with its own priority and targeting PersonalId.
        /// </summary>
        public static ExternalDataPairingSettings CreateDefault() => new()
        {
            Version = 2,
            TargetAllowlist =
            [
                new ExternalDataPairingV2TargetSettings { Kind = "PersonalId" },
            ],
            Normalization = new ExternalDataPairingV2NormalizationSettings { Mode = "trimOnlyExact" },
            Resolution = new ExternalDataPairingV2ResolutionSettings { Mode = "priorityTiers" },
            Rules =
            [
                PersonalIdRule(
                    ruleId: DicomPatientIdRuleId,
                    priority: 10,
                    selector: new ExternalDataPairingV2SelectorSettings
                    {
                        Kind = "dicomTag",
                        Keyword = "PatientID",
                    }),
                PersonalIdRule(
                    ruleId: TiffImageDescriptionRuleId,
                    priority: 20,
                    selector: new ExternalDataPairingV2SelectorSettings
                    {
                        Kind = "tiffTag",
                        Tag = 270,
                        IfdIndex = 0,
                        Type = 2,
                    }),
            ],
        };

        /// <summary>
        /// Every default rule gets an empty When list and the same PersonalId target, which is also
        /// the only kind in the allowlist.
        /// </summary>
        private static ExternalDataPairingRuleSettings PersonalIdRule(
            string ruleId,
            int priority,
            ExternalDataPairingV2SelectorSettings selector)
            => new()
            {
                RuleId = ruleId,
                Priority = priority,
                Selector = selector,
                When = [],
                Target = new ExternalDataPairingV2TargetSettings { Kind = "PersonalId" },
            };

        /// <summary>
        /// Runs a candidate policy through <see cref="PairingPolicyValidator"/>. Returns null when it is usable;
        /// otherwise the validator's own issue messages joined by a newline.
        /// </summary>
        public static string? Validate(ExternalDataPairingSettings? policy)
        {
            // A null policy is passed straight to the validator; this method adds no null check of
            // its own.
            var issues = PairingPolicyValidator.Validate(policy);
            // Issues are joined by the platform newline, so a multi-issue result spans several
            // lines in the display.
            return issues.Count == 0
                ? null
                : string.Join(Environment.NewLine, issues.Select(issue => issue.Message));
        }
    }
}

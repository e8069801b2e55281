namespace QuataVik.Services.Setup
{
    /// <summary>
    /// One wizard step as displayed: its place in the order, its state, and what blocks it.
    /// </summary>
    public sealed record PropojkaSetupStep(
        PropojkaSetupStepId Id,
        int Order,
        string Title,
        string Description,
        string? PrimaryActionLabel,
        PropojkaSetupStepState State,
        string? Detail,
        string? FailureGuidance,
        bool IsRunnable,
        PropojkaSetupStepId? BlockingStepId = null,
        bool IsCurrent = false,
        PropojkaSetupInlineInput InlineInput = PropojkaSetupInlineInput.None)
    {
        public bool IsDone => State == PropojkaSetupStepState.Done;

        /// <summary>
        /// This is the exact negation of IsDone: any state other than Done counts as incomplete.
        /// </summary>
        public bool IsIncomplete => State != PropojkaSetupStepState.Done;

        /// <summary>
        /// Blocked is decided only by whether a blocking step id is set, independent of State and
        /// IsRunnable.
        /// </summary>
        public bool IsBlocked => BlockingStepId.HasValue;

        /// <summary>
        /// True only for the step that shows the extraction inline editor.
        /// </summary>
        public bool IsExtraction => InlineInput == PropojkaSetupInlineInput.Extraction;

        /// <summary>
        /// Why the step cannot run yet: its guidance, which the wizard also shows when such a step
        /// is asked to run. Null when it can run.
        /// </summary>
        public string? BlockedReason => IsRunnable ? null : FailureGuidance;
    }
}

/*
 * Setup wizard vocabulary: steps numbered 1 to 9, each step's state, and which inline input the
 * wizard shows.
 */
namespace QuataVik.Services.Setup;

public enum PropojkaSetupStepId
{
    /// <summary>
    /// Values start at 1, so default(PropojkaSetupStepId) is 0 and matches no step.
    /// </summary>
    Device = 1,
    SignIn = 2,
    DataFolder = 3,
    Storage = 4,
    PairingPolicy = 5,
    Extraction = 6,
    DaemonAndWatcher = 7,
    Proof = 8,
    Done = 9
}

public enum PropojkaSetupStepState
{
    NotStarted,
    Ready,
    Running,
    Done,
    Failed
}

public enum PropojkaSetupInlineInput
{
    None,
    DataFolder,
    ManualSignIn,
    Extraction
}

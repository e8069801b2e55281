namespace QuataVik.Services.Setup;

/// <summary>One assessed step of the S3 setup: its name, state, what was found and what to do.</summary>
public sealed record S3SetupStep(string Name, S3SetupStepState State, string Detail, string Action)
{
    public bool IsOk => State == S3SetupStepState.Ready;
}

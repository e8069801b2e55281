/*
 * State of an S3 setup step: unknown, ready, missing or broken.
 */
namespace QuataVik.Services.Setup;

public enum S3SetupStepState
{
    Unknown,
    Ready,
    Missing,
    Broken
}

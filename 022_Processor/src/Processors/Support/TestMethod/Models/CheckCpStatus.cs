namespace Processor.Processors.Support.TestMethod.Models;

/// <summary>Outcome of the crypto provider check.</summary>
public enum CheckCpStatus
{
    Unknown,
    Ok,
    ServiceError,
    IntServiceCheckError,
    NeedRestart,
    IntServiceError
}

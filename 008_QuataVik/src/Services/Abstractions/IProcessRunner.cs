/*
 * Declares starting a process from a request, returning either a plain bool or a detailed
 * ProcessStartResult.
 */
namespace QuataVik.Services.Abstractions;

public interface IProcessRunner
{
    bool TryStart(ProcessStartRequest request);
    ProcessStartResult TryStartWithResult(ProcessStartRequest request);
}

/*
 * Declares asynchronous shutdown handling through a host object, with a flag for an exit caused by
 * an initialization error.
 */
namespace QuataVik.Services.Abstractions;

internal interface ILegacyShutdownOrchestrator
{
    Task HandleAsync(ILegacyShutdownHost host, bool errorInitExit);
}

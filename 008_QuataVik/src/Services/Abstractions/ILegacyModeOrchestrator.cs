/*
 * Declares the asynchronous application-start step, driven through a host object and cancellable
 * by token.
 */
namespace QuataVik.Services.Abstractions;

internal interface ILegacyModeOrchestrator
{
    Task ProcessApplicationStartAsync(ILegacyModeOrchestratorHost host, CancellationToken token);
}

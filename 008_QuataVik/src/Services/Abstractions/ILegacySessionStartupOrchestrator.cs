/*
 * Declares one asynchronous initialization attempt, configured entirely through a
 * LegacySessionStartupContext.
 */
namespace QuataVik.Services.Abstractions;

internal interface ILegacySessionStartupOrchestrator
{
    Task TryInitializeAsync(LegacySessionStartupContext context);
}

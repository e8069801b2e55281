/*
 * Entry points for dispatching an activation from a startup request, from raw arguments or from a
 * protocol URI. The argument and URI forms are tagged with their activation source, and every form
 * takes a cancellation token.
 */
namespace QuataVik.Services.Startup;

public interface IActivationService
{
    Task DispatchAsync(StartupRequest request, CancellationToken token);
    Task DispatchArgsAsync(string[] args, ActivationSource source, CancellationToken token);
    Task DispatchProtocolAsync(string uri, ActivationSource source, bool markLegacy, bool isMacOs, CancellationToken token);
}

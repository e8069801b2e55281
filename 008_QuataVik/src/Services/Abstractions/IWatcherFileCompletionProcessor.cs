/*
 * Handles a watched file once it completes, given its pairing info, its remote path and a
 * cancellation token.
 */
namespace QuataVik.Services.Abstractions;

public interface IWatcherFileCompletionProcessor
{
    Task ProcessAsync(Thumbs.PairingFileInfo info, string remotePath, CancellationToken token);
}

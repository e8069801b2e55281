/*
 * Declares one asynchronous transport run driven by an S3WatchTransportRequest and cancelled
 * through the token.
 */
namespace QuataVik.Services.Abstractions;

internal interface IS3WatchTransport
{
    Task RunAsync(S3WatchTransportRequest request, CancellationToken token);
}

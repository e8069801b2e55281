/*
 * Declares the asynchronous contract that turns a folder-scan request into pairing detection
 * results.
 */
namespace QuataVik.Services.Abstractions;

public interface IPairingAutoDetectService
{
    Task<PairingAutoDetectResult> DetectAsync(PairingAutoDetectRequest request, CancellationToken cancellationToken = default);
}

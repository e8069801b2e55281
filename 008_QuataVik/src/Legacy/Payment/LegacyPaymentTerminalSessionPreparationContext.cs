/*
 * Holds the inputs and result of session preparation: a log-status callback and an endpoint
 * resolver, and a result carrying fresh update request and response objects plus the resolved
 * endpoint and port.
 */
using System.Net;

namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentTerminalSessionPreparationContext
{
    internal required Action<LogFlag> WriteLogItemStatus { get; init; }
    internal required Legacy.Fiskal.TryResolveTerminalEndpointDelegate<PaymentProcessInfo> TryResolveRemoteEndpoint { get; init; }
}

/// <summary>
/// Built only through CreateSuccess or Failure. Both carry the update request and response, so
/// callers get them even when preparation fails.
/// </summary>
internal readonly struct LegacyPaymentTerminalSessionPreparationResult
{
    internal bool Success { get; }
    internal UpdatePaymentTerminalRequest UpdateRequest { get; }
    internal UpdatePaymentTerminalResponse UpdateResponse { get; }
    internal IPEndPoint? RemoteEndpoint { get; }
    internal int ResolvedPort { get; }

    private LegacyPaymentTerminalSessionPreparationResult(
        bool success,
        UpdatePaymentTerminalRequest updateRequest,
        UpdatePaymentTerminalResponse updateResponse,
        IPEndPoint? remoteEndpoint,
        int resolvedPort)
    {
        Success = success;
        UpdateRequest = updateRequest;
        UpdateResponse = updateResponse;
        RemoteEndpoint = remoteEndpoint;
        ResolvedPort = resolvedPort;
    }

    internal static LegacyPaymentTerminalSessionPreparationResult CreateSuccess(
        UpdatePaymentTerminalRequest updateRequest,
        UpdatePaymentTerminalResponse updateResponse,
        IPEndPoint remoteEndpoint,
        int resolvedPort)
    {
        return new LegacyPaymentTerminalSessionPreparationResult(true, updateRequest, updateResponse, remoteEndpoint, resolvedPort);
    }

    /// <summary>
    /// A failed result has a null endpoint and port 0; check Success before using either.
    /// </summary>
    internal static LegacyPaymentTerminalSessionPreparationResult Failure(
        UpdatePaymentTerminalRequest updateRequest,
        UpdatePaymentTerminalResponse updateResponse)
    {
        return new LegacyPaymentTerminalSessionPreparationResult(false, updateRequest, updateResponse, null, 0);
    }
}

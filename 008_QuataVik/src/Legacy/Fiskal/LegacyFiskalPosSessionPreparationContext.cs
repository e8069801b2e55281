/*
 * Bundles the callbacks a POS session preparation step needs: loading request data, logging
 * status, resolving the terminal endpoint and exiting. It returns its outcome as an immutable
 * result. A success result carries an endpoint and port. A failure keeps the request and response
 * objects but leaves the endpoint null and the port zero.
 */
using System.Net;
using QuataVik.Legacy.Transport;

namespace QuataVik.Legacy.Fiskal;

internal sealed class LegacyFiskalPosSessionPreparationContext
{
    internal required Func<PosProcessInfo, GetRequestDataResponse, Task<bool>> LoadRequestDataAsync { get; init; }
    internal required Action<LogFlag> WriteLogItemStatus { get; init; }
    internal required TryResolveTerminalEndpointDelegate<PosProcessInfo> TryResolveRemoteEndpoint { get; init; }
    internal required Func<Task> ExitAsync { get; init; }
}

/// <summary>
/// The constructor is private, so instances come from the two factory methods, except default,
/// which has Success false and all references null.
/// </summary>
internal readonly struct LegacyFiskalPosSessionPreparationResult
{
    internal bool Success { get; }
    internal GetRequestDataResponse Response { get; }
    internal UpdatePosRequest UpdateRequest { get; }
    internal UpdatePosResponse UpdateResponse { get; }
    internal IPEndPoint RemoteEndpoint { get; }
    internal int ResolvedPort { get; }

    private LegacyFiskalPosSessionPreparationResult(
        bool success,
        GetRequestDataResponse response,
        UpdatePosRequest updateRequest,
        UpdatePosResponse updateResponse,
        IPEndPoint remoteEndpoint,
        int resolvedPort)
    {
        Success = success;
        Response = response;
        UpdateRequest = updateRequest;
        UpdateResponse = updateResponse;
        RemoteEndpoint = remoteEndpoint;
        ResolvedPort = resolvedPort;
    }

    internal static LegacyFiskalPosSessionPreparationResult CreateSuccess(
        GetRequestDataResponse response,
        UpdatePosRequest updateRequest,
        UpdatePosResponse updateResponse,
        IPEndPoint remoteEndpoint,
        int resolvedPort)
    {
        return new LegacyFiskalPosSessionPreparationResult(true, response, updateRequest, updateResponse, remoteEndpoint, resolvedPort);
    }

    /// <summary>
    /// Check Success before reading RemoteEndpoint, which is null here, or ResolvedPort, which is
    /// zero.
    /// </summary>
    internal static LegacyFiskalPosSessionPreparationResult Failure(
        GetRequestDataResponse response,
        UpdatePosRequest updateRequest,
        UpdatePosResponse updateResponse)
    {
        return new LegacyFiskalPosSessionPreparationResult(false, response, updateRequest, updateResponse, null, 0);
    }
}

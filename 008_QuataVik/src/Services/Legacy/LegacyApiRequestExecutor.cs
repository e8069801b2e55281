/*
 * Sends one legacy API call over HTTP and returns a success flag with the response body.
 * ExecuteAsync resolves the URL and HTTP method once, then makes at most two attempts, and each
 * attempt builds fresh content, client and request. A success status returns the body. On the
 * first attempt only, a status the retry policy accepts or an HttpRequestException leads to one
 * more try. Any other outcome is logged with the mapped error and returned as a failure.
 */
using System;
using System.Net.Http;
using NLog;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy.Transport;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Legacy;

/// <summary>
/// Every collaborator is injected, so the only logic in this class is the step order and the
/// two-attempt limit in ExecuteAsync.
/// </summary>
internal sealed class LegacyApiRequestExecutor(
    ILegacyMainServerProvider mainServerProvider,
    ILegacyApiRequestContentFactory contentFactory,
    ILegacyApiRouteResolver routeResolver,
    ILegacyHttpClientFactory httpClientFactory,
    ILegacyApiRetryPolicy retryPolicy,
    ILegacyApiErrorMapper errorMapper,
    ILegacyAuthorizationHeaderApplier authorizationHeaderApplier)
{
    /// <summary>
    /// Like the five wrappers after it, this only takes AuthTokenType and AuthToken from its
    /// process info, and ExecuteAsync uses them only when authorize is true.
    /// </summary>
    public Task<(bool Success, string Response)> ExecuteSignAsync(
        QuataVik.Legacy.Api api,
        int type,
        object? sourceObject,
        bool authorize,
        SignProcessInfo processInfo)
    {
        return ExecuteAsync(
            api,
            type,
            sourceObject,
            authorize,
            processInfo.AuthTokenType,
            processInfo.AuthToken);
    }

    public Task<(bool Success, string Response)> ExecutePrescriptionAsync(
        QuataVik.Legacy.Api api,
        int type,
        object? sourceObject,
        bool authorize,
        PrescriptionProcessInfo processInfo)
    {
        return ExecuteAsync(
            api,
            type,
            sourceObject,
            authorize,
            processInfo.AuthTokenType,
            processInfo.AuthToken);
    }

    public Task<(bool Success, string Response)> ExecuteEpoukazAsync(
        QuataVik.Legacy.Api api,
        int type,
        object? sourceObject,
        bool authorize,
        EpoukazProcessInfo processInfo)
    {
        return ExecuteAsync(
            api,
            type,
            sourceObject,
            authorize,
            processInfo.AuthTokenType,
            processInfo.AuthToken);
    }

    public Task<(bool Success, string Response)> ExecutePaymentAsync(
        QuataVik.Legacy.Api api,
        int type,
        object? sourceObject,
        bool authorize,
        PaymentProcessInfo processInfo)
    {
        return ExecuteAsync(
            api,
            type,
            sourceObject,
            authorize,
            processInfo.AuthTokenType,
            processInfo.AuthToken);
    }

    public Task<(bool Success, string Response)> ExecuteCsszAsync(
        QuataVik.Legacy.Api api,
        int type,
        object? sourceObject,
        bool authorize,
        CSSZePodaniProcessInfo processInfo)
    {
        return ExecuteAsync(
            api,
            type,
            sourceObject,
            authorize,
            processInfo.AuthTokenType,
            processInfo.AuthToken);
    }

    public Task<(bool Success, string Response)> ExecutePosAsync(
        QuataVik.Legacy.Api api,
        int type,
        object? sourceObject,
        bool authorize,
        PosProcessInfo processInfo)
    {
        return ExecuteAsync(
            api,
            type,
            sourceObject,
            authorize,
            processInfo.AuthTokenType,
            processInfo.AuthToken);
    }

    public async Task<(bool Success, string Response)> ExecuteAsync(
        QuataVik.Legacy.Api api,
        int type,
        object? sourceObject,
        bool authorize,
        string authTokenType,
        string authToken)
    {
        // The route is resolved once, outside the retry loop, so a failed lookup returns (false,
        // empty) without any HTTP call, and both attempts reuse the same URL and method.
        if (!routeResolver.TryResolve(
                mainServerProvider.CurrentMainServer,
                api,
                type,
                out var url,
                out var method))
        {
            Log.Error("GetApiInfo failed for {LegacyApi}/{Type}", api, type);
            return (false, string.Empty);
        }

        var attempt = 1;
        while (attempt <= 2)
        {
            // Content is rebuilt on every attempt because the previous request, which owns it, has
            // been disposed, and a sent HttpRequestMessage cannot be sent again. A factory failure
            // or null content ends the call with (false, empty).
            if (!contentFactory.TryCreate(api, sourceObject, out var content) || content is null)
            {
                Log.Error("TryCreateRequestContent failed for {LegacyApi}.", api);
                return (false, string.Empty);
            }

            using var client = httpClientFactory.Create(url);
            using var request = new HttpRequestMessage(method, url);
            request.Content = content;

            // The header is set on the request rather than on the client, so the second attempt
            // applies it again.
            if (authorize)
            {
                authorizationHeaderApplier.Apply(request, authTokenType, authToken);
            }

            try
            {
                using var response = await client.SendAsync(request);
                // The body is read before the status is checked, so failures can return it too.
                var responseContent = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    return (true, responseContent);
                }

                // For example, a first attempt answered with a status the policy accepts logs a
                // warning, sets attempt to 2 and loops. On attempt 2 the same status skips this
                // branch and is returned as a failure.
                if (attempt < 2 && retryPolicy.ShouldRetry(response.StatusCode))
                {
                    Log.Warn(
                        "Transient API response {StatusCode} for {LegacyApi}/{Type}; retry {Attempt}/{Max}.",
                        (int)response.StatusCode,
                        api,
                        type,
                        attempt,
                        2);
                    attempt++;
                    continue;
                }

                Log.Error(
                    "API call failed for {LegacyApi}/{Type}: {Error}",
                    api,
                    type,
                    errorMapper.Map(response.StatusCode));
                // A failed call returns the response body, not an empty string.
                return (false, responseContent);
            }
            catch (HttpRequestException ex) when (attempt < 2)
            {
                Log.Warn(
                    ex,
                    "Transient HTTP exception for {LegacyApi}/{Type}; retry {Attempt}/{Max}.",
                    api,
                    type,
                    attempt,
                    2);
            }

            // This line is reached only after an HttpRequestException caught on attempt 1. On
            // attempt 2 the exception filter is false, so that exception, and any other exception
            // type, propagates to the caller.
            attempt++;
        }

        return (false, string.Empty);
    }

    private static readonly FastLog Log = FastLog.Wrap(LogManager.GetCurrentClassLogger());
}

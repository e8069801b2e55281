/*
 * Decides from an HTTP status code whether a request should be retried.
 */
using System.Net;

namespace QuataVik.Services.Legacy.Transport;

internal interface ILegacyApiRetryPolicy
{
    bool ShouldRetry(HttpStatusCode statusCode);
}

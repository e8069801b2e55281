/*
 * Adds authorization to a request from an optional token type and token.
 */
using System.Net.Http;

namespace QuataVik.Services.Legacy.Transport;

internal interface ILegacyAuthorizationHeaderApplier
{
    void Apply(HttpRequestMessage request, string? authTokenType, string? authToken);
}

/*
 * Resolves the address and HTTP method for an API kind and type on a given server, and returns
 * false when it can't.
 */
using System.Net.Http;
using QuataVik.Legacy;

namespace QuataVik.Services.Legacy.Transport;

internal interface ILegacyApiRouteResolver
{
    bool TryResolve(string mainServer, QuataVik.Legacy.Api api, int type, out string apiAddress, out HttpMethod httpMethod);
}

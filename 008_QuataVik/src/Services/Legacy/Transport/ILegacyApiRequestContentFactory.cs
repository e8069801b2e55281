/*
 * Tries to build HTTP request content for an API kind from a source object, and reports failure
 * through the bool.
 */
using System.Net.Http;
using QuataVik.Legacy;

namespace QuataVik.Services.Legacy.Transport;

internal interface ILegacyApiRequestContentFactory
{
    bool TryCreate(QuataVik.Legacy.Api api, object sourceObject, out HttpContent content);
}

/*
 * Produces an HttpClient for a given URL.
 */
using System.Net.Http;

namespace QuataVik.Services.Legacy.Transport;

internal interface ILegacyHttpClientFactory
{
    HttpClient Create(string url);
}

/*
 * Turns an HTTP status code into a message string.
 */
using System.Net;

namespace QuataVik.Services.Legacy.Transport;

internal interface ILegacyApiErrorMapper
{
    string Map(HttpStatusCode statusCode);
}

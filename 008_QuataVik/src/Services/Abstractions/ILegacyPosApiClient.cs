/*
 * Declares fetching POS request data through a legacy API gateway, passing process info, a request
 * and a response object, and returning a bool.
 */
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyPosApiClient
{
    Task<bool> GetRequestDataAsync(
        ILegacyApiGateway netFunc,
        QuataVik.Legacy.PosProcessInfo processInfo,
        QuataVik.Legacy.GetRequestDataRequest request,
        QuataVik.Legacy.GetRequestDataResponse response);
}

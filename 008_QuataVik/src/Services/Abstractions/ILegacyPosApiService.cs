/*
 * Declares the same POS request-data call as ILegacyPosApiClient, with identical parameters and a
 * bool result.
 */
using QuataVik.Legacy;
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyPosApiService
{
    Task<bool> GetRequestDataAsync(
        ILegacyApiGateway netFunc,
        PosProcessInfo processInfo,
        GetRequestDataRequest request,
        GetRequestDataResponse response);
}

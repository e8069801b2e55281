/*
 * Forwards the POS request-data call unchanged to the injected ILegacyPosApiClient and returns its
 * task without awaiting it. The response object passed in is the same one the client receives.
 */
using System.Threading.Tasks;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Legacy.Domain;

internal sealed class LegacyPosApiService : ILegacyPosApiService
{
    private readonly ILegacyPosApiClient _client;

    public LegacyPosApiService(ILegacyPosApiClient client)
    {
        _client = client;
    }

    public Task<bool> GetRequestDataAsync(ILegacyApiGateway netFunc, PosProcessInfo processInfo, global::QuataVik.Legacy.GetRequestDataRequest request, global::QuataVik.Legacy.GetRequestDataResponse response)
        => _client.GetRequestDataAsync(netFunc, processInfo, request, response);
}

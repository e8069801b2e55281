/*
 * Forwards each ePoukaz operation unchanged to the injected ILegacyEpoukazApiClient and returns
 * the client's task without awaiting it. Success flags and exceptions come straight from the
 * client.
 */
using System.Threading.Tasks;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Legacy.Domain;

internal sealed class LegacyEpoukazApiService : ILegacyEpoukazApiService
{
    private readonly ILegacyEpoukazApiClient _client;

    public LegacyEpoukazApiService(ILegacyEpoukazApiClient client)
    {
        _client = client;
    }

    /// <summary>
    /// The response object is handed to the client as is. Whatever the client fills in is visible
    /// to the caller, because this layer neither copies nor replaces it.
    /// </summary>
    public Task<bool> ReadDataAsync(ILegacyApiGateway netFunc, EpoukazProcessInfo processInfo, global::QuataVik.Legacy.EpoukazReadDataResponse response)
        => _client.ReadDataAsync(netFunc, processInfo, response);

    public Task<bool> UpdateRequestAsync(ILegacyApiGateway netFunc, EpoukazProcessInfo processInfo, global::QuataVik.Legacy.UpdateEpoukazRequest request)
        => _client.UpdateRequestAsync(netFunc, processInfo, request);

    public Task<bool> SaveSignatureSettingsAsync(ILegacyApiGateway netFunc, EpoukazProcessInfo processInfo, SignatureSettings settings)
        => _client.SaveSignatureSettingsAsync(netFunc, processInfo, settings);
}

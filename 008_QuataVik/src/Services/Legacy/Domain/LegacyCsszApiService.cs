/*
 * Forwards each CSSZ ePodani operation unchanged to the injected ILegacyCsszApiClient and returns
 * the client's task without awaiting it. Results and exceptions therefore come straight from the
 * client.
 */
using System.Threading.Tasks;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Legacy.Domain;

internal sealed class LegacyCsszApiService : ILegacyCsszApiService
{
    private readonly ILegacyCsszApiClient _client;

    public LegacyCsszApiService(ILegacyCsszApiClient client)
    {
        _client = client;
    }

    /// <summary>
    /// The gateway, process info and request pass through in the same order. No validation or
    /// mapping happens here, so a null argument reaches the client as is.
    /// </summary>
    public Task<bool> UpdateRequestAsync(ILegacyApiGateway netFunc, CSSZePodaniProcessInfo processInfo, global::QuataVik.Legacy.UpdateCSSZePodaniRequest request)
        => _client.UpdateRequestAsync(netFunc, processInfo, request);

    public Task<bool> ReadDataAsync(ILegacyApiGateway netFunc, CSSZePodaniProcessInfo processInfo, global::QuataVik.Legacy.CSSZePodaniReadDataResponse response)
        => _client.ReadDataAsync(netFunc, processInfo, response);

    public Task<bool> SaveSignatureSettingsAsync(ILegacyApiGateway netFunc, CSSZePodaniProcessInfo processInfo, SignatureSettings settings)
        => _client.SaveSignatureSettingsAsync(netFunc, processInfo, settings);
}

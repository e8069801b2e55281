/*
 * Forwards each prescription operation unchanged to the injected ILegacyPrescriptionApiClient and
 * returns the client's task without awaiting it. Success flags and exceptions come straight from
 * the client.
 */
using System.Threading.Tasks;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Legacy.Domain;

internal sealed class LegacyPrescriptionApiService : ILegacyPrescriptionApiService
{
    private readonly ILegacyPrescriptionApiClient _client;

    public LegacyPrescriptionApiService(ILegacyPrescriptionApiClient client)
    {
        _client = client;
    }

    public Task<bool> ReadDataAsync(ILegacyApiGateway netFunc, PrescriptionProcessInfo processInfo, PrescriptionReadDataResponse response)
        => _client.ReadDataAsync(netFunc, processInfo, response);

    /// <summary>
    /// The request goes through untouched, with no checks or mapping at this layer, so a null
    /// request reaches the client as is.
    /// </summary>
    public Task<bool> UpdateRequestAsync(ILegacyApiGateway netFunc, PrescriptionProcessInfo processInfo, UpdatePrescriptionRequest request)
        => _client.UpdateRequestAsync(netFunc, processInfo, request);

    public Task<bool> SaveSignatureSettingsAsync(ILegacyApiGateway netFunc, PrescriptionProcessInfo processInfo, SignatureSettings settings)
        => _client.SaveSignatureSettingsAsync(netFunc, processInfo, settings);
}

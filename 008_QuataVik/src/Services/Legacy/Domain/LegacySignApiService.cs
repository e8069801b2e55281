/*
 * Forwards every signing operation unchanged to the injected ILegacySignApiClient, keeping each
 * argument in the order it was received. Each method returns the client's task, or its result
 * tuple, without awaiting or inspecting it, so success flags, returned bytes, file ids and
 * exceptions all come straight from the client.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Legacy.Domain;

internal sealed class LegacySignApiService : ILegacySignApiService
{
    private readonly ILegacySignApiClient _client;

    public LegacySignApiService(ILegacySignApiClient client)
    {
        _client = client;
    }

    public Task<bool> GetSignatureIdListAsync(ILegacyApiGateway netFunc, SignProcessInfo processInfo, List<SignatureRequest> requests)
        => _client.GetSignatureIdListAsync(netFunc, processInfo, requests);

    /// <summary>
    /// The tuple is passed back as is. DataToSign holds whatever bytes the client returns for the
    /// given owner and document.
    /// </summary>
    public Task<(bool Success, byte[] DataToSign)> ReadDataAsync(ILegacyApiGateway netFunc, Guid idOwner, Guid idDocument, SignProcessInfo processInfo, byte[] data)
        => _client.ReadDataAsync(netFunc, idOwner, idDocument, processInfo, data);

    /// <summary>
    /// The caller's idFile goes to the client, and the IdFile in the returned tuple is the client's
    /// value, which may differ from the one passed in.
    /// </summary>
    public Task<(bool Success, Guid IdFile)> SaveDataAsync(ILegacyApiGateway netFunc, Guid idOwner, Guid idDocument, Guid idMaster, SignProcessInfo processInfo, byte[] outputData, Guid idFile)
        => _client.SaveDataAsync(netFunc, idOwner, idDocument, idMaster, processInfo, outputData, idFile);

    /// <summary>
    /// Works like SaveDataAsync, but adds the company and request ids. All five Guids pass through
    /// in the same order.
    /// </summary>
    public Task<(bool Success, Guid IdFile)> SaveContractDataAsync(ILegacyApiGateway netFunc, Guid idOwner, Guid idCompany, Guid idRequest, Guid idDocument, Guid idMaster, SignProcessInfo processInfo, byte[] outputData, Guid idFile)
        => _client.SaveContractDataAsync(netFunc, idOwner, idCompany, idRequest, idDocument, idMaster, processInfo, outputData, idFile);

    public Task<bool> SetRequestStateAsync(ILegacyApiGateway netFunc, Guid idRequest, SignProcessInfo processInfo, RequestState requestState)
        => _client.SetRequestStateAsync(netFunc, idRequest, processInfo, requestState);

    /// <summary>
    /// The tag codes array goes through uncopied, and processInfo stays in last position, matching
    /// the client's signature.
    /// </summary>
    public Task<bool> AddTagAsync(ILegacyApiGateway netFunc, Guid idFile, string[] tagCodes, SignProcessInfo processInfo)
        => _client.AddTagAsync(netFunc, idFile, tagCodes, processInfo);

    public Task<bool> SaveSignatureSettingsAsync(ILegacyApiGateway netFunc, SignProcessInfo processInfo, SignatureSettings settings)
        => _client.SaveSignatureSettingsAsync(netFunc, processInfo, settings);
}

/*
 * Declares the signing calls made through a legacy API gateway with SignProcessInfo. The calls
 * fill a list of signature requests, read document bytes, save output bytes as a file (plain or
 * contract), set a request state, tag a file and save signature settings.
 */
using QuataVik.Legacy;
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Abstractions;

internal interface ILegacySignApiClient
{
    Task<bool> GetSignatureIdListAsync(
        ILegacyApiGateway netFunc,
        SignProcessInfo signProcInfo,
        List<SignatureRequest> requests);

    /// <summary>
    /// Returns a bool paired with a byte array, in addition to the byte array passed in as data;
    /// the tuple elements have no names here.
    /// </summary>
    Task<(bool, byte[])> ReadDataAsync(
        ILegacyApiGateway netFunc,
        Guid idOwner,
        Guid idDocument,
        SignProcessInfo signProcInfo,
        byte[] data);

    /// <summary>
    /// Returns a bool paired with a Guid while also taking an idFile argument; the tuple elements
    /// have no names here.
    /// </summary>
    Task<(bool, Guid)> SaveDataAsync(
        ILegacyApiGateway netFunc,
        Guid idOwner,
        Guid idDocument,
        Guid idMaster,
        SignProcessInfo signProcInfo,
        byte[] outputData,
        Guid idFile);

    /// <summary>
    /// Adds company and request ids to the SaveDataAsync arguments and keeps the owner, document
    /// and master ids in the same relative order.
    /// </summary>
    Task<(bool, Guid)> SaveContractDataAsync(
        ILegacyApiGateway netFunc,
        Guid idOwner,
        Guid idCompany,
        Guid idRequest,
        Guid idDocument,
        Guid idMaster,
        SignProcessInfo signProcInfo,
        byte[] outputData,
        Guid idFile);

    Task<bool> SetRequestStateAsync(
        ILegacyApiGateway netFunc,
        Guid idRequest,
        SignProcessInfo signProcInfo,
        RequestState requestState);

    Task<bool> AddTagAsync(
        ILegacyApiGateway netFunc,
        Guid idFile,
        string[] tagCodes,
        SignProcessInfo signProcInfo);

    Task<bool> SaveSignatureSettingsAsync(
        ILegacyApiGateway netFunc,
        SignProcessInfo signProcInfo,
        SignatureSettings signSettings);
}

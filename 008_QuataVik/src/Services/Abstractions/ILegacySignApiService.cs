/*
 * Declares the same seven signing calls as ILegacySignApiClient, with parameters in the same
 * order. The tuple results here are named Success, DataToSign and IdFile, and the SignProcessInfo
 * parameter is named processInfo.
 */
using QuataVik.Legacy;
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Abstractions;

internal interface ILegacySignApiService
{
    Task<bool> GetSignatureIdListAsync(
        ILegacyApiGateway netFunc,
        SignProcessInfo processInfo,
        List<SignatureRequest> requests);

    Task<(bool Success, byte[] DataToSign)> ReadDataAsync(
        ILegacyApiGateway netFunc,
        Guid idOwner,
        Guid idDocument,
        SignProcessInfo processInfo,
        byte[] data);

    /// <summary>
    /// Returns the file id as IdFile and also accepts an idFile argument, so callers should check
    /// which one they read after the save.
    /// </summary>
    Task<(bool Success, Guid IdFile)> SaveDataAsync(
        ILegacyApiGateway netFunc,
        Guid idOwner,
        Guid idDocument,
        Guid idMaster,
        SignProcessInfo processInfo,
        byte[] outputData,
        Guid idFile);

    /// <summary>
    /// Adds company and request ids before the document and master ids, and otherwise follows the
    /// SaveDataAsync argument order.
    /// </summary>
    Task<(bool Success, Guid IdFile)> SaveContractDataAsync(
        ILegacyApiGateway netFunc,
        Guid idOwner,
        Guid idCompany,
        Guid idRequest,
        Guid idDocument,
        Guid idMaster,
        SignProcessInfo processInfo,
        byte[] outputData,
        Guid idFile);

    Task<bool> SetRequestStateAsync(
        ILegacyApiGateway netFunc,
        Guid idRequest,
        SignProcessInfo processInfo,
        RequestState requestState);

    /// <summary>
    /// This is the only call in this interface that puts processInfo last, after the file id and
    /// the tag codes, so positional calls must follow that order.
    /// </summary>
    Task<bool> AddTagAsync(
        ILegacyApiGateway netFunc,
        Guid idFile,
        string[] tagCodes,
        SignProcessInfo processInfo);

    Task<bool> SaveSignatureSettingsAsync(
        ILegacyApiGateway netFunc,
        SignProcessInfo processInfo,
        SignatureSettings settings);
}

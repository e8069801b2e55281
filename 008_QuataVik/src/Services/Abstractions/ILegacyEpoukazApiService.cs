/*
 * Declares the asynchronous Epoukaz calls made through a legacy API gateway: reading data,
 * updating a request and saving signature settings. Each call is keyed by the same
 * EpoukazProcessInfo and reports only a bool.
 */
namespace QuataVik.Services.Abstractions;

internal interface ILegacyEpoukazApiService
{
    /// <summary>
    /// The response object is passed in as an argument rather than returned; the bool is the only
    /// value that comes back.
    /// </summary>
    Task<bool> ReadDataAsync(
        QuataVik.Services.Legacy.Abstractions.ILegacyApiGateway netFunc,
        QuataVik.Legacy.EpoukazProcessInfo processInfo,
        QuataVik.Legacy.EpoukazReadDataResponse response);

    Task<bool> UpdateRequestAsync(
        QuataVik.Services.Legacy.Abstractions.ILegacyApiGateway netFunc,
        QuataVik.Legacy.EpoukazProcessInfo processInfo,
        QuataVik.Legacy.UpdateEpoukazRequest request);

    Task<bool> SaveSignatureSettingsAsync(
        QuataVik.Services.Legacy.Abstractions.ILegacyApiGateway netFunc,
        QuataVik.Legacy.EpoukazProcessInfo processInfo,
        QuataVik.Legacy.SignatureSettings settings);
}

/*
 * Declares the same three prescription calls as ILegacyPrescriptionApiClient: read data into a
 * response, update a request and save signature settings. Each call goes over a legacy API gateway
 * and returns a bool.
 */
using QuataVik.Legacy;
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyPrescriptionApiService
{
    Task<bool> ReadDataAsync(
        ILegacyApiGateway netFunc,
        PrescriptionProcessInfo processInfo,
        PrescriptionReadDataResponse response);

    Task<bool> UpdateRequestAsync(
        ILegacyApiGateway netFunc,
        PrescriptionProcessInfo processInfo,
        UpdatePrescriptionRequest request);

    Task<bool> SaveSignatureSettingsAsync(
        ILegacyApiGateway netFunc,
        PrescriptionProcessInfo processInfo,
        SignatureSettings settings);
}

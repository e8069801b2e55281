/*
 * Declares prescription gateway calls for reading data into a response object, updating a request
 * and saving signature settings. Each call is keyed by PrescriptionProcessInfo and returns a bool,
 * matching ILegacyEpoukazApiService in shape.
 */
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyPrescriptionApiClient
{
    Task<bool> ReadDataAsync(
        ILegacyApiGateway netFunc,
        QuataVik.Legacy.PrescriptionProcessInfo processInfo,
        QuataVik.Legacy.PrescriptionReadDataResponse response);

    Task<bool> UpdateRequestAsync(
        ILegacyApiGateway netFunc,
        QuataVik.Legacy.PrescriptionProcessInfo processInfo,
        QuataVik.Legacy.UpdatePrescriptionRequest request);

    Task<bool> SaveSignatureSettingsAsync(
        ILegacyApiGateway netFunc,
        QuataVik.Legacy.PrescriptionProcessInfo processInfo,
        QuataVik.Legacy.SignatureSettings settings);
}

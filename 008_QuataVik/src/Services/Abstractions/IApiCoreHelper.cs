/*
 * Declares the contract for talking to the core API. It covers storing session credentials,
 * sending JSON requests with untyped or typed results, posting external data requests, dry-running
 * pairing, reading and saving a device profile, loading settings and upserting audit snapshots.
 * Several operations come as overload pairs, where one form also takes a SessionSlot.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using static QuataVik.Services.Thumbs;
using QuataVik.DTO.Propojka;

namespace QuataVik.Services.Abstractions;

public partial interface IApiCoreHelper
{
    void SetSession(
        Guid idUser,
        string bearerToken,
        string refreshToken,
        string apiUrl,
        bool isRegistryBackedSession = false);

    void SetSession(
        SessionSlot slot,
        Guid idUser,
        string bearerToken,
        string refreshToken,
        string apiUrl,
        bool isRegistryBackedSession = false);

    /// <summary>
    /// The payload defaults to null for requests without a body, and idUser is optional.
    /// </summary>
    Task<object?> CallJsonAsync(
        HttpMethod method,
        string relativeUrl,
        object? payload = null,
        Guid? idUser = null,
        CancellationToken cancellationToken = default);

    Task<object?> CallJsonAsync(
        HttpMethod method,
        string relativeUrl,
        SessionSlot slot,
        object? payload = null,
        Guid? idUser = null,
        CancellationToken cancellationToken = default);

    Task<T?> CallJsonAsync<T>(
        HttpMethod method,
        string relativeUrl,
        object? payload = null,
        Guid? idUser = null,
        CancellationToken cancellationToken = default);

    Task<T?> CallJsonAsync<T>(
        HttpMethod method,
        string relativeUrl,
        SessionSlot slot,
        object? payload = null,
        Guid? idUser = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Callers read IsSuccessStatusCode and IsFileMetadataTooLarge on the returned record to tell
    /// success apart from a 413 metadata rejection.
    /// </summary>
    Task<ExternalDataRequestPostResult> PostExternalDataRequestAsync(
        ExternalDataRequestModel payload,
        CancellationToken cancellationToken = default);

    Task<PairingDryRunResponseDto> DryRunPairingAsync(
        PairingDryRunRequestDto request,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// This single-profile lookup by device has no default body, unlike the plural and
    /// by-profile-id lookups in the other part of this interface.
    /// </summary>
    Task<PropojkaDeviceProfileDto?> GetPropojkaDeviceProfileAsync(
        Guid idDevice,
        CancellationToken cancellationToken = default);

    Task<bool> SavePropojkaDeviceProfileAsync(
        PropojkaDeviceProfileDto profile,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// To pass quitOnServiceDisabled as false, callers must name that argument or also supply a
    /// token, because it comes after cancellationToken.
    /// </summary>
    Task<bool> LoadAndStoreSettingsAsync(
        Guid deviceId,
        string publicCert,
        X509Certificate2 cert,
        CancellationToken cancellationToken = default,
        bool quitOnServiceDisabled = true);

    Task<bool> LoadAndStoreSettingsAsync(
        Guid deviceId,
        string publicCert,
        X509Certificate2 cert,
        SessionSlot slot,
        CancellationToken cancellationToken = default,
        bool quitOnServiceDisabled = true);

    /// <summary>
    /// The snapshot arrives as an already-serialized JSON string, not as an object to serialize.
    /// </summary>
    Task<bool> UpsertDeviceAuditSnapshotAsync(
        Guid deviceId,
        string publicCert,
        string auditSnapshotJson,
        CancellationToken cancellationToken = default);
}

/*
 * Supplies default interface bodies, so an implementer can leave profile operations out. The
 * lookups return an empty list or null, endpoint setup reports false, and profile refresh throws
 * NotSupportedException unless overridden.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.DTO.Propojka;

namespace QuataVik.Services.Abstractions;

public partial interface IApiCoreHelper
{
    /// <summary>
    /// A caller cannot tell this empty default apart from a device that really has no profiles.
    /// </summary>
    Task<IReadOnlyList<PropojkaDeviceProfileDto>> GetPropojkaDeviceProfilesAsync(
        Guid idDevice,
        CancellationToken cancellationToken = default) =>
        Task.FromResult<IReadOnlyList<PropojkaDeviceProfileDto>>(Array.Empty<PropojkaDeviceProfileDto>());

    Task<PropojkaDeviceProfileDto?> GetPropojkaProfileAsync(
        Guid idExternalDataProfile,
        CancellationToken cancellationToken = default) => Task.FromResult<PropojkaDeviceProfileDto?>(null);

    Task<bool> EnsureStorageEndpointsAsync(
        CancellationToken cancellationToken = default) => Task.FromResult(false);

    /// <summary>
    /// Unlike the other defaults here, this one throws, so callers of a non-overriding
    /// implementation get NotSupportedException instead of a null result.
    /// </summary>
    Task<int?> RefreshExternalDataProfilesAsync(
        Guid deviceId,
        X509Certificate2 cert,
        string publicCert,
        CancellationToken cancellationToken = default) =>
        throw new NotSupportedException("This ApiCore helper cannot refresh external data profiles.");
}

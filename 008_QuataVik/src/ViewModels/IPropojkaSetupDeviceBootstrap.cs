/*
 * EnsureDeviceIdAsync yields a nullable Guid, the same type that
 * LoadAndStoreSettingsForDeviceAsync accepts, so one result can feed the other.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuataVik.ViewModels;

public interface IPropojkaSetupDeviceBootstrap
{
    Task<Guid?> EnsureDeviceIdAsync(CancellationToken cancellationToken);
    Task LoadAndStoreSettingsForDeviceAsync(Guid? deviceId, CancellationToken cancellationToken);
}

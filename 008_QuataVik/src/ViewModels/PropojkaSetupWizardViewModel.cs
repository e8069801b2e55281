/*
 * Two small adapters put the legacy device bootstrap service and the setup storage action behind
 * interfaces, and a record bundles the wizard's injectable dependencies. Each adapter stores its
 * one dependency and forwards every call to it unchanged, cancellation token included, with no
 * logic of its own. Every member of the record defaults to null, so a caller sets only the
 * services it wants to replace.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;
using ReactiveUI;
using QuataVik.Services;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Setup;

namespace QuataVik.ViewModels;

/// <summary>Zabalení legacy bootstrapu pro DI (bez přímé závislosti na static <see cref="QuataVik.App"/> v testech).</summary>
public interface IPropojkaSetupDeviceBootstrap
{
    Task<Guid?> EnsureDeviceIdAsync(CancellationToken cancellationToken);
    /// <summary>
    /// The nullable deviceId has the same type as the result of EnsureDeviceIdAsync, so that
    /// result, null included, can be passed straight in.
    /// </summary>
    Task LoadAndStoreSettingsForDeviceAsync(Guid? deviceId, CancellationToken cancellationToken);
}

/// <summary>
/// Each method passes its arguments and token to the same-named method of the wrapped service and
/// returns that service's task as is.
/// </summary>
internal sealed class PropojkaSetupDeviceBootstrap : IPropojkaSetupDeviceBootstrap
{
    private readonly ILegacyDeviceBootstrapService _bootstrap;

    public PropojkaSetupDeviceBootstrap(ILegacyDeviceBootstrapService bootstrap)
    {
        _bootstrap = bootstrap;
    }

    public Task<Guid?> EnsureDeviceIdAsync(CancellationToken cancellationToken) =>
        _bootstrap.EnsureDeviceIdAsync(cancellationToken);

    public Task LoadAndStoreSettingsForDeviceAsync(Guid? deviceId, CancellationToken cancellationToken) =>
        _bootstrap.LoadAndStoreSettingsForDeviceAsync(deviceId, cancellationToken);
}

/// <summary>Zabalení <see cref="PropojkaSetupStorageAction"/> pro testovatelnost wizardu.</summary>
public interface IPropojkaSetupStorageRunner
{
    Task<PropojkaSetupStorageResult> ApplyAsync(
        PropojkaSetupStorageRequest request,
        CancellationToken cancellationToken = default);
}

internal sealed class PropojkaSetupStorageRunner : IPropojkaSetupStorageRunner
{
    private readonly PropojkaSetupStorageAction _action;

    public PropojkaSetupStorageRunner(PropojkaSetupStorageAction action)
    {
        _action = action;
    }

    /// <summary>
    /// The default token can never be cancelled, so callers that omit it cannot stop the storage
    /// action.
    /// </summary>
    public Task<PropojkaSetupStorageResult> ApplyAsync(
        PropojkaSetupStorageRequest request,
        CancellationToken cancellationToken = default) =>
        _action.ApplyAsync(request, cancellationToken);
}

/// <summary>
/// Injektovatelné závislosti pro <see cref="PropojkaSetupWizardViewModel"/>.
/// </summary>
public sealed record PropojkaSetupWizardServices(
    IAppSettings? AppSettings = null,
    IProfileFolderResolver? FolderResolver = null,
    IApiCoreHelper? ApiCoreHelper = null,
    IDeviceCertificateService? DeviceCertificateService = null,
    IPropojkaSetupStorageRunner? StorageRunner = null,
    IWatcherManager? WatcherManager = null,
    IPropojkaSetupDeviceBootstrap? DeviceBootstrap = null);

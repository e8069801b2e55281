using System.Collections.ObjectModel;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Cryptography;
using ZenbeTra.Services.GlobalSettings;
using ZenbeTra.Services.Information;
using ZenbeTra.Services.Message;
using ZenbeTra.Services.Storage;
using ZenbeTra.Services.Storage.Exceptions;
using ZenbeTra.Services.Toast;

namespace ZenbeTra.Tests;

[CollectionDefinition("LocalApplicationData", DisableParallelization = true)]
public class LocalApplicationDataCollection
{
}

/// <summary>
/// Points LocalApplicationData (XDG_DATA_HOME here) at a temp folder for the settings files and
/// the database.
/// </summary>
[Collection("LocalApplicationData")]
public abstract class AppDataTest : IDisposable
{
    protected readonly string Folder = Directory.CreateTempSubdirectory("zenbetra-app").FullName;
    private readonly string _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

    protected AppDataTest() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
        SqliteConnection.ClearAllPools();
        Directory.Delete(Folder, true);
    }
}

public class GlobalSettingsTests : AppDataTest
{
    [Fact]
    public void SavesReadsAndRemovesEncryptedValues()
    {
        var settings = new FileGlobalSettingsService(new CryptographyService());
        settings.SetString("DatabaseKey", "key-123");
        settings.SetInt("LoggedUser", 7);

        var reopened = new FileGlobalSettingsService(new CryptographyService());
        Assert.Equal("key-123", reopened.GetString("DatabaseKey"));
        Assert.Equal(7, reopened.GetInt("LoggedUser"));
        Assert.DoesNotContain("key-123", File.ReadAllText(Path.Combine(Folder, "Callazo", "ZenbeTra", "DatabaseKey")));

        reopened.RemoveKey("LoggedUser");
        Assert.Throws<StorageKeyNotFoundException>(() => reopened.GetInt("LoggedUser"));
    }
}

public class StorageServiceTests : AppDataTest
{
    private static SQLiteStorageService Open()
        => new(new InformationService(), new FileGlobalSettingsService(new CryptographyService()));

    [Fact]
    public async Task KeepsUsersDevicesAndFavouritesAcrossRestarts()
    {
        var storage = Open();
        var user = await storage.GetDefaultUser();
        Assert.Equal(UserType.Local, user.Type);

        var device = new Device { Id = "dev-1", Name = "Hall", Serial = "AB123", UserId = user.Id, Address = "127.0.0.1", ServicePort = 37777 };
        device.Channels = new ObservableCollection<Channel>
        {
            new() { Name = "Door", Index = 1, DeviceId = "dev-1" },
            new() { Name = "Gate", Index = 0, DeviceId = "dev-1" }
        };
        await storage.AddDevice(device);
        await storage.AddFavoriteView(new FavoriteView { Name = "Front", UserId = user.Id });
        storage._context.Dispose();
        SqliteConnection.ClearAllPools();

        // A new start reads the database key from the settings and opens the same file.
        var restarted = Open();
        var stored = await restarted.GetDefaultUser();
        var storedDevice = Assert.Single(stored.Devices);
        Assert.Equal("Hall", storedDevice.Name);
        Assert.Equal(new[] { "Gate", "Door" }, storedDevice.Channels.Select(c => c.Name));
        Assert.Equal("Front", Assert.Single(stored.FavoriteViews).Name);
        restarted._context.Dispose();
    }

    [Fact]
    public async Task FailedDeviceSavesReachTheCallerAndLaterSavesStillWork()
    {
        var storage = Open();
        var user = await storage.GetDefaultUser();
        // No user 99 (a broken foreign key), and no stored device "gone" to update.
        await Assert.ThrowsAnyAsync<DbUpdateException>(() => storage.AddDevices(new List<Device> { new() { Id = "new", UserId = 99, Channels = new() } }));
        await Assert.ThrowsAnyAsync<DbUpdateException>(() => storage.UpdateDevices(new List<Device> { new() { Id = "gone", UserId = user.Id, Channels = new() } }));

        await storage.AddDevice(new Device { Id = "dev-1", UserId = user.Id });
        storage._context.Dispose();
    }

    [Fact]
    public async Task ALocalUserThatIsMissingLeavesTheLockFree()
    {
        var storage = Open();
        var user = await storage.GetDefaultUser();
        user.Type = UserType.CallazoAccount;
        await storage.UpdateUser(user);

        await Assert.ThrowsAsync<InvalidOperationException>(storage.GetDefaultUser);
        Assert.Null(await storage.GetUserByEmail("ana@example.test").WaitAsync(TimeSpan.FromSeconds(5)));
        storage._context.Dispose();
    }
}

public class MessageAndToastTests
{
    private class Receiver : IMessageReceiver, IToastReceiver
    {
        public List<object[]> Messages { get; } = new();
        public List<Toast> Toasts { get; } = new();
        public void OnMessageReceived(string message, params object[] parameters) => Messages.Add(parameters);
        public void Show(Toast toast) => Toasts.Add(toast);
    }

    [Fact]
    public void MessagesReachTheReceiversOfTheirName()
    {
        var service = new MessageService();
        var receiver = new Receiver();
        Assert.False(service.Send("SettingsUpdated"));

        service.Register(receiver, "SettingsUpdated");
        Assert.True(service.Send("SettingsUpdated", 1, "x"));
        Assert.Equal(new object[] { 1, "x" }, Assert.Single(receiver.Messages));

        service.Unregister(receiver, "SettingsUpdated");
        Assert.False(service.Send("SettingsUpdated"));
    }

    [Fact]
    public async Task ToastsAreKeptCountedAndShownWithoutRepeats()
    {
        var messages = new MessageService();
        var counter = new Receiver();
        messages.Register(counter, "ToastSent");
        var toasts = new ToastService(messages);
        var overlay = new Receiver();
        toasts.Register(overlay);

        await toasts.ShowQueue("Offline", MessageType.Warning, ViewType.HomeView, stateKey: ToastState.Offline, currentStatus: "Offline");
        await toasts.ShowQueue("Offline", MessageType.Warning, ViewType.HomeView, stateKey: ToastState.Offline, currentStatus: "Offline");
        Assert.Equal(1, toasts.GetUnreadCount());
        Assert.Equal("Offline", Assert.Single(overlay.Toasts).Message);

        // Online on the same view removes the Offline toast from the history.
        await toasts.ShowQueue("Online", MessageType.Success, ViewType.HomeView, stateKey: ToastState.Online, currentStatus: "Online");
        Assert.Equal(new[] { "Online" }, toasts.GetPastToasts().Select(t => t.Message));
        Assert.Equal(2, toasts.GetUnreadCount());

        toasts.ResetUnreadCount();
        Assert.Equal(new object[] { 1, 2, 0 }, counter.Messages.Select(m => m[0]));
    }
}

public class SoftwareUpdateAndSurveyTests
{
    [Fact]
    public async Task ReadsTheLatestReleaseFromTheUpdateServer()
    {
        using var server = new Cronos.Server.CronosServer();
        ZenbeTra.Services.ServiceConstants.SoftwareUpdate.Address = server.BaseAddress.ToString();
        var updates = new ZenbeTra.Services.SoftwareUpdate.SoftwareUpdateService();
        Assert.False(await updates.CheckLastVersion());

        server.Publish("ZENBETRAMAC", updates.IsBeta ? "beta" : "prod", "999.1.0", server.BaseAddress + "files/ZenbeTra.zip");
        Assert.True(await updates.CheckLastVersion());
        Assert.Equal(new Version(999, 1, 0), updates.Cronos.RemoteVersion);
        Assert.True(await updates.ExistsUpdate());
    }

    [Fact]
    public async Task FindsASurveyOnlyWhenOneIsPublished()
    {
        using var server = new Cronos.Server.CronosServer();
        ZenbeTra.Services.ServiceConstants.SoftwareSurvey.Address = server.BaseAddress.ToString();
        var surveys = new ZenbeTra.Services.Survey.SoftwareSurveyService();
        Assert.False(await surveys.ExistsSurvey());

        server.Publish("ZENBETRA-PESQUISA-MACOS", surveys.IsBeta ? "beta" : "prod", "1.0.2", server.BaseAddress + "surveys/1");
        Assert.True(await surveys.ExistsSurvey());
        Assert.Equal(new Version(1, 0, 2), surveys.Cronos.RemoteVersion);
    }
}

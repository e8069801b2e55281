using System.Collections.ObjectModel;
using CallazoAccount.Server;
using Microsoft.EntityFrameworkCore;
using Splat;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Analytics;
using ZenbeTra.Services.CallazoAccount;
using ZenbeTra.Services.Cryptography;
using ZenbeTra.Services.GlobalSettings;
using ZenbeTra.Services.Information;
using ZenbeTra.Services.Message;
using ZenbeTra.Services.Storage;
using ZenbeTra.Services.User;
using System.Reflection;
using ZenbeTra.Web.Requests;

namespace ZenbeTra.Tests;

public class UserServiceTests : AppDataTest
{
    private readonly AccountServer _server = new("access-1", "refresh-1");
    private SQLiteStorageService _storage;
    private readonly MessageService _messages = new();

    /// <summary>The services as a host builds them, the account client pointed at the loopback server.</summary>
    private UserService Start()
    {
        Locator.CurrentMutable.RegisterConstant<IAnalyticsService>(new AnalyticsService());
        var settings = new FileGlobalSettingsService(new CryptographyService());
        _storage = new SQLiteStorageService(new InformationService(), settings);
        var account = new CallazoAccountService(new HttpClient { BaseAddress = _server.BaseAddress }, "access-1");
        return new UserService(_storage, _messages, new InformationService(), account, settings);
    }

    private static ZenbeTra.Models.Device NewDevice(string serial)
    {
        var device = new ZenbeTra.Models.Device { Id = Guid.NewGuid().ToString(), Serial = serial, Name = "Hall " + serial, Address = "127.0.0.1", ServicePort = 37777 };
        device.Channels = new ObservableCollection<Channel> { new() { Name = "Door", Index = 0 } };
        return device;
    }

    [Fact]
    public async Task LocalUserKeepsDevicesAndFavouritesInTheDatabase()
    {
        var users = Start();
        var local = await users.GetLocalUser();
        await users.SetCurrentUser(local);
        Assert.Equal(AccessType.Local, users.GetCurrentUser().Credentials.CurrentAccess);

        Assert.True(await users.AddDevice(NewDevice("AB1")));
        Assert.True(await users.AddFavoriteView(new FavoriteView { Name = "Front", Layout = VideoLayout.Grid2X2 }));
        Assert.Empty(_server.Items("devices"));

        var stored = await _storage.GetDefaultUser();
        Assert.Equal("AB1", Assert.Single(stored.Devices).Serial);
        Assert.Equal("Front", Assert.Single(stored.FavoriteViews).Name);
        _storage._context.Dispose();
    }

    [Fact]
    public async Task AFailedSaveOfUpdatedDevicesReachesTheCaller()
    {
        var users = Start();
        await users.SetCurrentUser(await users.GetLocalUser());
        Assert.True(await users.AddDevice(NewDevice("AB4")));
        // The device is gone from the database meanwhile (another start removed it).
        _storage._context.Database.ExecuteSqlRaw("DELETE FROM Channels; DELETE FROM Devices");

        await Assert.ThrowsAnyAsync<DbUpdateException>(() => users.UpdateDevices(new List<ZenbeTra.Models.Device> { NewDevice("AB4") }));
        _storage._context.Dispose();
    }

    [Fact]
    public async Task CloudUserIsSynchronizedWithTheAccountServer()
    {
        // The account already holds a device, added from another machine.
        var other = new CallazoAccountService(new HttpClient { BaseAddress = _server.BaseAddress }, "access-1");
        await other.AddDevices(new DeviceAddRequest { new() { SerialNumber = "CLOUD1", Name = "Garage", Type = "NVR" } });

        var users = Start();
        var cloud = await users.CreateUser("Ana", "ana@example.test");
        cloud.Credentials.RefreshToken = "refresh-1";
        await users.SetCurrentUser(cloud);

        Assert.Equal("CLOUD1", Assert.Single(await users.GetDevices()).Serial);

        var added = NewDevice("AB2");
        Assert.True(await users.AddDevice(added));
        Assert.NotEqual(0, added.CloudId);
        Assert.Contains(_server.Items("devices"), d => (string)d["serialNumber"] == "AB2" && (int)d["id"] == added.CloudId);

        Assert.True(await users.RemoveDevice(added));
        Assert.DoesNotContain(_server.Items("devices"), d => (string)d["serialNumber"] == "AB2");
        _storage._context.Dispose();
    }

    /// <summary>A host's listener of the account's state ("UserStatusChanged").</summary>
    private class StatusReceiver : IMessageReceiver
    {
        public System.Threading.Channels.Channel<object> Statuses { get; } = System.Threading.Channels.Channel.CreateUnbounded<object>();
        public void OnMessageReceived(string message, params object[] parameters) => Statuses.Writer.TryWrite(parameters[0]);
        public async Task<object> Next() => await Statuses.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));
    }

    /// <summary>The renewal timer (every 4 hours, 10 minutes after a failure) comes due once.</summary>
    private static void RenewNow(UserService users)
        => typeof(UserService).GetMethod("OnTimerElapsed", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(users, new object[] { null, null });

    [Fact]
    public async Task RenewsTheCloudTokensAndGoesOfflineWhenTheRenewalIsRefused()
    {
        var users = Start();
        var cloud = await users.CreateUser("Ana", "ana@example.test");
        cloud.Credentials.RefreshToken = "refresh-1";
        await users.SetCurrentUser(cloud);
        // The host's sign-in keeps the time of the last valid login.
        new FileGlobalSettingsService(new CryptographyService()).SetString(nameof(GlobalSettingsEnum.LastLoginValid), DateTime.Now.ToString());
        var receiver = new StatusReceiver();
        _messages.Register(receiver, "UserStatusChanged");

        RenewNow(users);
        Assert.Equal(AccessType.Cloud, await receiver.Next());
        var credentials = users.GetCurrentUser().Credentials;
        Assert.Equal((_server.AccessToken, _server.RefreshToken), (credentials.AccessToken, credentials.RefreshToken));
        Assert.True(await users.AddDevice(NewDevice("AB3")));

        credentials.RefreshToken = "revoked";
        RenewNow(users);
        Assert.Equal(AccessType.Offline, await receiver.Next());
        ((System.Timers.Timer)typeof(UserService).GetField("_timer", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(users)!).Stop();
        _storage._context.Dispose();
    }
}

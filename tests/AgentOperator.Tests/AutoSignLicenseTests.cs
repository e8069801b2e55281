using IxdeTro.Interface.Base;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TA.OS.AutoSign;
using TA.OS.AutoSign.Abstractions.Services.Support;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Models;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using Telbenix.SystemData.Abstractions.CryptoAdapter.Enums;
using Telbenix.SystemData.Abstractions.CryptoAdapter.Models;

namespace AgentOperator.Tests;

public class AutoSignLicenseTests
{
    /// <summary>The tray: records the notifications queued.</summary>
    internal sealed class Tray : IUiOperation
    {
        public List<NotificationInfo> Notifications { get; } = new();
        public void QueueNotification(NotificationInfo notificationInfo) => Notifications.Add(notificationInfo);
        public Task<string> SelectDirectoryByUser(string description) => throw new NotSupportedException();
        public Task ShowMasterAgentUnavailableErrorWindow() => throw new NotSupportedException();
        public Task ShowCpLicenseExpiredWindow() => throw new NotSupportedException();
        public Task ShowCpLicenseWillExpireSoonWindow(DateTime expirationDate) => throw new NotSupportedException();
        public Task ShowWindowWrapper(Func<Task> showWindowFunc) => throw new NotSupportedException();
    }

    /// <summary>This machine has no CryptoPro: its licence state is unknown.</summary>
    private sealed class NoCryptoPro : ICryptoProInfoAdapter
    {
        public bool? IsLicenseValid() => null;
        public bool? IsLicenseValid(string majorVersion, string minorVersion) => null;
        public DateTime? InstallCryptoDate() => null;
        public LicenseInformation GetLicenseInfo(string majorVersion, string minorVersion) => null;
        public LicenseInformation GetLicenseInfo() => null;
        public CryptoProInstallStatusOfPasswordSave SetPasswordSaveAlways() => throw new NotSupportedException();
        public string GetProductIdentificatorOfCurrentVersion() => null;
        public string GetCurrentLicense() => null;
        public bool? ActivateCryptoPro(string serial) => false;
        public bool? CheckRgnStatus() => null;
        public string GetCspVersion() => null;
        public int GetCurrentLicenseErrorLevel() => 0;
        public void SetCurrentLicenseErrorLevel(int licErrorLevel) { }
        public bool IsCryptoExist() => false;
        public Dictionary<string, string> GetLibStatus(TokenType tokenLib) => new();
        public Dictionary<string, string> SetLibStatus(TokenType tokenLib, Dictionary<string, string> statusParams) => new();
    }

    [Fact]
    public void An_unknown_CryptoPro_licence_stops_auto_sign_and_is_told_once_in_the_tray()
    {
        var tray = new Tray();
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
        services.AddSingleton<IUiOperation>(tray);
        services.AddSingleton<ICryptoProInfoAdapter, NoCryptoPro>();
        AutoSignInfrastructure.Deploy(services);
        using var provider = services.BuildServiceProvider();
        var checker = provider.GetRequiredService<ICryptoProLicenseChecker>();

        Assert.False(checker.IsLicenseValid());
        Assert.False(checker.IsLicenseValid());
        Assert.Single(tray.Notifications);
    }
}

using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using BelsaNia.Interfaces;
using Helpers.Business;
using Helpers.Interfaces.Business;
using MasterAgentIntegration;
using MasterAgentIntegration.Di;
using MasterAgentIntegration.Interface;
using MasterAgentIntegration.Interface.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using BackgroundAgentTask.Di;
using NetworkMonitor.Services.Client.Impl;
using NetworkMonitor.Services.Client.Interfaces;
using Processor;
using StatInfo.Di;
using TA.DB;
using TA.OS;
using TA.OS.AutoImport.Di;
using TA.OS.AutoSign;
using TA.OS.PerformCommands;
using TA.SW.Controllers.DI;
using TA.SW.Services;
using Updater;
using TA.IxdeTro.Integration;
using TA.IxdeTro.Wrapper;
using Helpers.FileSystem;
using Helpers.Interfaces;
using TxCollector.Desktop;
using TA.Ui.Common.Support;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.ContainerNameRequest;
using TA.Ui.Interfaces.Icon;
using TA.Ui.Window.ContainerName;
using TA.Ui.Window.Token;
using Telbenix.SystemData;
using Transport.Interfaces;
using Transport.Interfaces.Details;
using Transport.Middleware;

namespace TA.Ui.InitServer;

/// <summary>
/// Builds and starts the agent's local server: Kestrel on loopback with the HTTP, HTTPS and
/// WebSocket ports from appsettings.json (section AgentPorts; 0 takes the port of the master's
/// registration answer, the default ports of TA.Constants where there is no master), the modules'
/// services and the UI's services; the built provider is then handed to the tray icon.
/// </summary>
public abstract class ServerInitializer : IBootstrapper, IUiInitializer
{
    protected readonly INotifyIcon NotifyIcon;

    protected ServerInitializer(INotifyIcon notifyIcon)
    {
        NotifyIcon = notifyIcon;
        InitializeServices = RegisterUiServices;
        GetRequiredService = provider => NotifyIcon.InitServiceCollection(provider);
    }

    public Action<IServiceCollection> InitializeServices { get; set; }

    public Action<IServiceProvider> GetRequiredService { get; set; }

    /// <summary>
    /// The started server; null until TryStartServerAgent has run, or when it failed.
    /// </summary>
    public WebApplication? Server { get; private set; }

    public IAgentPortsForUsing? Ports { get; private set; }

    /// <summary>
    /// Starts the server off the UI thread; a failure is logged and leaves the tray running.
    /// </summary>
    public Task TryStartServerAgent(params string[] args)
    {
        return Task.Run(async () =>
        {
            try
            {
                await StartServerAgent(args);
            }
            catch (Exception e)
            {
                LoggerHelper.LogErrorOfWork(e, "Не удалось запустить сервер агента");
            }
        });
    }

    private async Task StartServerAgent(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory
        });
        builder.Logging.ClearProviders();
        builder.Logging.AddNLog();

        // The local master (terminal) agent: registration (on Windows only; elsewhere it answers at
        // once that there is none, with the default ports) gives each port the setting leaves 0.
        AgentRegistrationResponse registration = await TryRegisterAgent.InitAgentOnMaster();
        IConfigurationSection portsSection = builder.Configuration.GetSection("AgentPorts");
        Ports = new AgentPortsForUsing(
            PortOrDefault(portsSection, "WssPort", registration.Ports.ActualWssPort),
            PortOrDefault(portsSection, "HttpsPort", registration.Ports.ActualHttpsPort),
            PortOrDefault(portsSection, "HttpPort", registration.Ports.ActualHttpPort));
        LoggerHelper.LogInfo($"Запуск сервера агента. {Ports}");

        X509Certificate2 certificate = CreateLoopbackCertificate();
        builder.WebHost.ConfigureKestrel(options =>
        {
            options.Listen(IPAddress.Loopback, Ports.ActualHttpPort);
            options.Listen(IPAddress.Loopback, Ports.ActualHttpsPort, o => o.UseHttps(certificate));
            options.Listen(IPAddress.Loopback, Ports.ActualWssPort, o => o.UseHttps(certificate));
        });

        InitializeCrypto();
        builder.Services.AddSingleton(Ports);
        builder.Services.AddControllers();
        Run(builder.Services);

        WebApplication app = builder.Build();
        app.UseMiddleware<CustomRequestLoggingMiddleware>();
        app.UseWebSockets();
        app.MapControllers();
        // The clients' JSON requests: a POST to / and a web socket on any path, answered by 022's processor.
        app.MapWhen(c => HttpMethods.IsPost(c.Request.Method) && c.Request.Path == "/" && !c.WebSockets.IsWebSocketRequest,
            a => a.Run(ProcessorEndpoints.ProcessHttp));
        app.MapWhen(c => c.WebSockets.IsWebSocketRequest, a => a.Run(ProcessorEndpoints.ProcessWebSocket));

        // A stop of the server (e.g. SIGTERM) ends the UI loop too, so Program.Main returns.
        app.Lifetime.ApplicationStopping.Register(() => Dispatcher.UIThread.Post(() =>
            (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown()));
        await app.StartAsync();
        Server = app;
        LoggerHelper.LogInfo("Сервер агента запущен");
        app.Services.AfterStartAction()();

        GetRequiredService(app.Services);

        // The notice to the master that the agent is up, after which it is pinged.
        await app.Services.GetRequiredService<IMasterAgentOperation>().AgentInitialized();
    }

    /// <summary>
    /// Registers the modules' and the UI's services into the server's collection.
    /// </summary>
    public void Run(IServiceCollection services)
    {
        DeployCrossPlatform(services);
        DeploySystemDependency(services);
        InitializeServices(services);
    }

    /// <summary>
    /// The modules' registrations shared by every system.
    /// </summary>
    public virtual void DeployCrossPlatform(IServiceCollection services)
    {
        services.AddTxSystemData();
        services.AddMasterAgentIntegration();
        IxdeTroIntegrationInfrastructure.Deploy(services);
        ProcessorInfrastructure.Deploy(services);
        services.AddSingleton<IBelsaNiaSerializer, BelsaNiaSerializer>();
        services.AddSingleton<IApplicationLocker>(new ApplicationLocker(Path.Combine(AppContext.BaseDirectory, "BelsaNia.lock")));
        services.AddSingleton<IFileSystemAssistant, FileSystemAssistant>();
        services.AddSingleton<IClientLookup, DefaultClientLookup>();
        services.AddTxCollectorDesktop();
        services.AddStatInfo();
        services.AddUpdater();
        services.AddMasterPingBackgroundServices();
        services.AddOldVersionsCleanerBackgroundService();
        services.AddSwServices();
        services.AddApiVersioning().AddMvc();
        services.AddSwControllers();
        services.AddSqliteContext("BelsaNia.db");
        services.AddSqliteRepositories();
        OSIntegrationInfrastructure.Deploy(services);
        OSAutoImportInfrastructure.Deploy(services);
        AutoSignInfrastructure.Deploy(services);
        PerformCommandsInfrastructure.Deploy(services);
    }

    /// <summary>
    /// Loads the crypto provider before the crypto modules are registered; without it the crypto
    /// jobs answer that the library is not initialized.
    /// </summary>
    protected virtual void InitializeCrypto()
    {
        IxdeTroFactoryWrapper.Initialize();
    }

    /// <summary>
    /// The system's own registrations (041's DeployLinux / DeployWindows and the platform's UI classes).
    /// </summary>
    public abstract void DeploySystemDependency(IServiceCollection services);

    /// <summary>
    /// The UI's services: the tray icon, the windows' handlers and the tray actions.
    /// </summary>
    protected virtual void RegisterUiServices(IServiceCollection services)
    {
        services.AddSingleton(NotifyIcon);
        services.AddSingleton<ITrayAccessor>(NotifyIcon);
        services.AddSingleton<IPasswordInputHandlerUi, PasswordInputHandler>();
        services.AddSingleton<IPasswordHandler, PasswordUiHandler>();
        services.AddSingleton<IContainerNameHandler, ContainerNameHandler>();
    }

    private static int PortOrDefault(IConfigurationSection section, string key, int defaultPort)
    {
        int port = section.GetValue<int>(key);
        return port == 0 ? defaultPort : port;
    }

    /// <summary>
    /// A self-signed certificate for localhost and 127.0.0.1, made at start, for the HTTPS and WSS ports.
    /// </summary>
    private static X509Certificate2 CreateLoopbackCertificate()
    {
        using RSA rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName("localhost");
        san.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(san.Build());
        using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }
}

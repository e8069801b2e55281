/*
 * Keeps a single SignalR hub connection for the daemon: it works out the hub URL from config or
 * the session, registers the daemon with its tenant, device and supported command types, and runs
 * commands the hub pushes to it. StartAsync and StopAsync are serialized by a one-slot semaphore;
 * StartAsync rebuilds the connection when the resolved URL changes, starts it when disconnected
 * and registers again on every call. Incoming commands run in the background: first an
 * acknowledgement, then the processor's result, with the tracker linking cancel messages to
 * running commands. After an automatic reconnect the daemon registers again. Each change of
 * connection state is written as a status string to Health:RealtimeHub in app config.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using NLog;
using QuataVik.DTO.Propojka;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Startup;

/// <summary>
/// Garantuje registraci daemon session ve SignalR hubu.
/// </summary>
internal sealed class DaemonRealtimeClient : IDaemonRealtimeClient
{
    /// <summary>
    /// The first three names are hub methods this client invokes; the three lowercase names below
    /// are hub messages that BuildConnection subscribes to.
    /// </summary>
    private const string RegisterDaemonMethod = "RegisterDaemon";
    private const string CommandAckMethod = "DaemonCommandAck";
    private const string CommandResultMethod = "DaemonCommandResult";
    private const string ExecuteCommandMethod = "daemonExecuteCommand";
    private const string CancelCommandMethod = "daemonCancelCommand";
    private const string RegisteredMethod = "daemonRegistered";

    private readonly IAppConfig _appConfig;
    private readonly IAppSettings _appSettings;
    private readonly ISessionStateService _sessionStateService;
    private readonly DaemonCommandProcessor _commandProcessor;
    private readonly IAuditSnapshotPublisher _auditSnapshotPublisher;
    /// <summary>
    /// Keyed by message id; it hands out the token a running command observes, and a cancel message
    /// for that id cancels it.
    /// </summary>
    private readonly DaemonInflightCommandTracker _inflightCommands = new();
    private readonly FastLog _logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    /// <summary>
    /// One slot, so a start and a stop can never swap _hubConnection and _currentHubUrl at the same
    /// time.
    /// </summary>
    private readonly SemaphoreSlim _lifecycleGate = new(1, 1);

    private HubConnection? _hubConnection;
    /// <summary>
    /// Remembers which URL the current connection was built for, so a changed config value forces a
    /// rebuild; cleared together with _hubConnection.
    /// </summary>
    private string? _currentHubUrl;

    public DaemonRealtimeClient(
        IAppConfig appConfig,
        IAppSettings appSettings,
        ISessionStateService sessionStateService,
        DaemonCommandProcessor commandProcessor,
        IAuditSnapshotPublisher auditSnapshotPublisher)
    {
        _appConfig = appConfig;
        _appSettings = appSettings;
        _sessionStateService = sessionStateService;
        _commandProcessor = commandProcessor;
        _auditSnapshotPublisher = auditSnapshotPublisher;
    }

    public async Task StartAsync(CancellationToken token)
    {
        // If the token is cancelled while waiting, the exception is thrown before the try block,
        // so Release is correctly skipped for a slot that was never taken.
        await _lifecycleGate.WaitAsync(token);
        try
        {
            await EnsureConnectedAsync(token);
        }
        finally
        {
            _lifecycleGate.Release();
        }
    }

    public async Task StopAsync(CancellationToken token)
    {
        await _lifecycleGate.WaitAsync(token);
        try
        {
            await DisposeConnectionAsync(token);
            // Set only after disposal finished, so the status never reads Stopped while the old
            // connection is still shutting down.
            _appConfig.Set("Health:RealtimeHub", "Stopped");
        }
        finally
        {
            _lifecycleGate.Release();
        }
    }

    private async Task EnsureConnectedAsync(CancellationToken token)
    {
        // Checked before any connection work; on failure an existing connection is left as it is.
        if (!TryBuildRegistration(out var registration, out var registrationError))
        {
            _appConfig.Set("Health:RealtimeHub", "Skipped");
            _logger.Warn("Daemon realtime registration skipped: {Reason}", registrationError);
            return;
        }

        var hubUrl = ResolveHubUrl();
        if (string.IsNullOrWhiteSpace(hubUrl))
        {
            _appConfig.Set("Health:RealtimeHub", "Skipped");
            _logger.Warn("Daemon realtime registration skipped: missing hub URL.");
            return;
        }

        // The comparison ignores case, so a URL that differs only in letter case keeps the
        // existing connection.
        if (_hubConnection == null || !string.Equals(_currentHubUrl, hubUrl, StringComparison.OrdinalIgnoreCase))
        {
            await DisposeConnectionAsync(token);

            _hubConnection = BuildConnection(hubUrl);
            _currentHubUrl = hubUrl;
        }

        try
        {
            // Only a Disconnected connection is started; one that is Connecting or Reconnecting
            // falls through to the state check below and is recorded as Reconnecting.
            if (_hubConnection.State == HubConnectionState.Disconnected)
            {
                await _hubConnection.StartAsync(token);
            }

            if (_hubConnection.State == HubConnectionState.Connected)
            {
                // Registration is sent on every StartAsync call, even when the connection was
                // already up.
                await _hubConnection.InvokeAsync(RegisterDaemonMethod, registration, token);
                _appConfig.Set("Health:RealtimeHub", "Ok");
                _logger.Info("Daemon realtime client connected and registered. url={HubUrl}", hubUrl);
                return;
            }

            _appConfig.Set("Health:RealtimeHub", "Reconnecting");
            _logger.Warn("Daemon realtime client is not connected. currentState={State}", _hubConnection.State);
        }
        catch (Exception ex)
        {
            _appConfig.Set("Health:RealtimeHub", "Fail");
            _logger.Error(ex, "Failed to start/register daemon realtime client.");
        }
    }

    private HubConnection BuildConnection(string hubUrl)
    {
        var connection = new HubConnectionBuilder()
            .WithUrl(hubUrl, options =>
            {
                // The SignalR client asks this provider for a token when it connects, so a token
                // refreshed in the session is used on the next attempt.
                options.AccessTokenProvider = GetAccessTokenAsync;
            })
            .WithAutomaticReconnect()
            .Build();

        // The subscription returns at once and discards the task, so a long command does not block
        // the connection's message handling; failures are logged inside
        // HandleIncomingCommandAsync.
        connection.On<DaemonCommandEnvelopeDto>(ExecuteCommandMethod, command =>
        {
            _ = HandleIncomingCommandAsync(connection, command);
            return Task.CompletedTask;
        });

        connection.On<string>(CancelCommandMethod, messageId =>
        {
            // A cancel message for an unknown or already finished id only produces a debug log.
            if (!_inflightCommands.TryCancel(messageId))
            {
                _logger.Debug("Daemon realtime cancellation ignored; the command is no longer in flight. messageId={MessageId}", messageId);
            }
        });

        connection.On<DaemonRegistrationAcceptedDto>(RegisteredMethod, accepted =>
        {
            _logger.Debug("Daemon realtime registration confirmed. user={User} tenant={TenantId} group={Group}",
                accepted.User, accepted.TenantId, accepted.Group);
        });

        connection.Reconnecting += error =>
        {
            _appConfig.Set("Health:RealtimeHub", "Reconnecting");
            if (error == null)
            {
                _logger.Warn("Daemon realtime client reconnecting.");
            }
            else
            {
                _logger.Warn(error, "Daemon realtime client reconnecting.");
            }

            return Task.CompletedTask;
        };

        connection.Reconnected += async _ =>
        {
            _appConfig.Set("Health:RealtimeHub", "Ok");
            // The hub gets the registration again over the renewed connection; this runs outside
            // the lifecycle gate.
            await ReRegisterAfterReconnectAsync(connection);
        };

        // Nothing is rebuilt here; the connection stays Disconnected until the next StartAsync
        // call starts it again.
        connection.Closed += error =>
        {
            _appConfig.Set("Health:RealtimeHub", "Disconnected");
            if (error == null)
            {
                _logger.Warn("Daemon realtime client disconnected.");
            }
            else
            {
                _logger.Warn(error, "Daemon realtime client disconnected.");
            }

            return Task.CompletedTask;
        };

        return connection;
    }

    private async Task ReRegisterAfterReconnectAsync(HubConnection connection)
    {
        try
        {
            if (!TryBuildRegistration(out var registration, out var reason))
            {
                _logger.Warn("Daemon realtime re-register skipped: {Reason}", reason);
                return;
            }

            // No cancellation token is passed; any failure marks the health status as Fail instead
            // of reaching the event.
            await connection.InvokeAsync(RegisterDaemonMethod, registration);
            _logger.Info("Daemon realtime client re-registered after reconnect.");
        }
        catch (Exception ex)
        {
            _appConfig.Set("Health:RealtimeHub", "Fail");
            _logger.Error(ex, "Daemon realtime re-register failed.");
        }
    }

    private async Task HandleIncomingCommandAsync(HubConnection connection, DaemonCommandEnvelopeDto command)
    {
        // A null envelope, blank ids or an empty tenant is dropped without any ACK or result being
        // sent.
        if (command == null || string.IsNullOrWhiteSpace(command.MessageId) || string.IsNullOrWhiteSpace(command.CorrelationId) || command.TenantId == Guid.Empty)
        {
            _logger.Warn("Ignoring invalid daemon realtime command envelope.");
            return;
        }

        // No parent token is passed, so only a cancel message for this id can cancel the command.
        if (!_inflightCommands.TryBegin(command.MessageId, CancellationToken.None, out var commandSource))
        {
            _logger.Warn("Ignoring duplicate or concurrent daemon realtime command. messageId={MessageId}", command.MessageId);
            return;
        }

        var ack = new DaemonCommandAckDto
        {
            MessageId = command.MessageId,
            CommandType = command.CommandType,
            Status = "Accepted",
            TimestampUtc = DateTime.UtcNow
        };

        try
        {
            // The ACK goes out before processing; if it throws, the command is not processed and
            // the catch block runs.
            await connection.InvokeAsync(CommandAckMethod, ack);
            var result = await _commandProcessor.ProcessAsync(command, commandSource.Token);
            await connection.InvokeAsync(CommandResultMethod, result);
            _logger.Debug("Daemon realtime command processed. commandType={CommandType} correlationId={CorrelationId} success={Success}",
                command.CommandType, command.CorrelationId, result.Success);
        }
        catch (Exception ex)
        {
            _appConfig.Set("Health:RealtimeHub", "Fail");
            _logger.Error(ex, "Failed to send daemon realtime ACK/RESULT. commandType={CommandType} correlationId={CorrelationId}", command.CommandType, command.CorrelationId);
        }
        finally
        {
            // Runs on every path past the tracker, so the id can be started again later and an
            // audit snapshot is requested even after a failure.
            _inflightCommands.Complete(command.MessageId);
            _auditSnapshotPublisher.RequestPublish();
        }
    }

    /// <summary>
    /// Reloads the session on every call so the current bearer token is returned; if loading fails,
    /// the token already in memory is used.
    /// </summary>
    private Task<string?> GetAccessTokenAsync()
    {
        try
        {
            _sessionStateService.TryLoadFromRegistry();
        }
        catch
        {
            // Keep existing in-memory session if registry load fails.
        }

        return Task.FromResult(_sessionStateService.BearerToken);
    }

    private bool TryBuildRegistration(out DaemonRegistrationDto registration, out string error)
    {
        // Both out values are set up front, so callers get a non-null registration and error even
        // on the failure path.
        registration = new DaemonRegistrationDto();
        error = string.Empty;

        if (!TryResolveTenantId(out var tenantId))
        {
            error = "TenantId is missing in AppConfig (expected ApiCore:TenantId or DeviceSettings:IdCompany).";
            return false;
        }

        Guid? deviceId = null;
        var device = _appSettings.GetDevice();
        // A missing or unparsable device id leaves DeviceId null and does not stop registration.
        if (!string.IsNullOrWhiteSpace(device.DeviceId) && Guid.TryParse(device.DeviceId, out var parsedDeviceId))
        {
            deviceId = parsedDeviceId;
        }

        registration = new DaemonRegistrationDto
        {
            TenantId = tenantId,
            DeviceId = deviceId,
            SupportedCommandTypes = DaemonCommandProcessor.SupportedCommandTypes.ToList()
        };

        return true;
    }

    /// <summary>
    /// ApiCore:TenantId wins; DeviceSettings:IdCompany is used only when the first key gives
    /// Guid.Empty, and false means both were empty.
    /// </summary>
    private bool TryResolveTenantId(out Guid tenantId)
    {
        tenantId = _appConfig.Get<Guid>("ApiCore:TenantId");
        if (tenantId != Guid.Empty)
        {
            return true;
        }

        tenantId = _appConfig.Get<Guid>("DeviceSettings:IdCompany");
        return tenantId != Guid.Empty;
    }

    /// <summary>
    /// Explicit hub keys are tried in order and win over a URL derived from the API base. Example
    /// with no explicit key and base "x/api/": trimming gives "x/api", stripping the suffix gives
    /// "x", and the result is "x/hub".
    /// </summary>
    private string? ResolveHubUrl()
    {
        var explicitHub = FirstNonEmpty(
            _appConfig.Get<string>("ApiTower:HubUrl"),
            _appConfig.Get<string>("Realtime:HubUrl"),
            _appConfig.Get<string>("ApiCore:HubUrl"));

        if (!string.IsNullOrWhiteSpace(explicitHub))
        {
            // An explicit URL is only trimmed; "/hub" is never appended to it.
            return explicitHub.Trim().TrimEnd('/');
        }

        var fallbackBase = FirstNonEmpty(
            _sessionStateService.ApiCoreUrl,
            _appConfig.Get<string>("ApiCore:Url"));

        if (string.IsNullOrWhiteSpace(fallbackBase))
        {
            return null;
        }

        var normalized = fallbackBase.Trim().TrimEnd('/');
        if (normalized.EndsWith("/api", StringComparison.OrdinalIgnoreCase))
        {
            // Drops exactly the four characters of "/api", which the EndsWith check above
            // guarantees are present.
            normalized = normalized[..^4];
        }

        // A base that already ends in "/hub" is used as is, so the suffix is not doubled.
        if (normalized.EndsWith("/hub", StringComparison.OrdinalIgnoreCase))
        {
            return normalized;
        }

        return normalized + "/hub";
    }

    private static string? FirstNonEmpty(params string?[] values)
    {
        foreach (var value in values)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }
        }

        return null;
    }

    /// <summary>
    /// The fields are cleared before stopping, so the next start builds a new connection even if
    /// stopping or disposing throws; those errors are only logged.
    /// </summary>
    private async Task DisposeConnectionAsync(CancellationToken token)
    {
        if (_hubConnection == null)
        {
            _currentHubUrl = null;
            return;
        }

        var connection = _hubConnection;
        _hubConnection = null;
        _currentHubUrl = null;

        try
        {
            if (connection.State != HubConnectionState.Disconnected)
            {
                await connection.StopAsync(token);
            }
        }
        catch (Exception ex)
        {
            _logger.Warn(ex, "Daemon realtime connection stop failed.");
        }

        try
        {
            await connection.DisposeAsync();
        }
        catch (Exception ex)
        {
            _logger.Warn(ex, "Daemon realtime connection dispose failed.");
        }
    }
}

/*
 * Runs one startup pass. It validates settings, picks a protocol URI, resolves the application
 * mode, and then runs the mode stage followed by the post-activation stage against a shared
 * StartupContext. For a startup-sourced activation carrying a runnable torterex command, it first
 * tells the activation context to skip the next init URI consumption and the next startup mode
 * execution. Configured fault injections can delay or fail a startup-sourced run once per
 * coordinator instance. Each phase is timed with Stopwatch and logged at Info for startup
 * activations and at Debug for other sources.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using IAppConfig = QuataVik.Services.Abstractions.IAppConfig;
using IAppSettings = QuataVik.Services.Abstractions.IAppSettings;

namespace QuataVik.Services.Startup;

internal sealed class StartupCoordinator : IStartupCoordinator
{
  private readonly IAppSettings _appSettings;
  private readonly IAppConfig _appConfig;
  private readonly IAppModeResolver _modeResolver;
  private readonly IStartupModeStage _startupModeStage;
  private readonly IStartupPostActivationStage _startupPostActivationStage;

  public StartupCoordinator(
    IAppSettings appSettings,
    IAppConfig appConfig,
    IAppModeResolver modeResolver,
    IStartupModeStage startupModeStage,
    IStartupPostActivationStage startupPostActivationStage,
    IActivationContext activationContext)
  {
    _appSettings = appSettings;
    _appConfig = appConfig;
    _modeResolver = modeResolver;
    _startupModeStage = startupModeStage;
    _startupPostActivationStage = startupPostActivationStage;
    _activationContext = activationContext;
  }

  private readonly FastLog _logger = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
  private readonly IActivationContext _activationContext;
  /// <summary>
  /// 0 until the delay has been injected, then 1. It is flipped with Interlocked, so only one run
  /// on this instance gets the delay even when runs overlap.
  /// </summary>
  private int _startupDelayInjected;
  /// <summary>
  /// Same once-only marker, used for the injected failure.
  /// </summary>
  private int _startupFailureInjected;

  public async Task RunAsync(StartupRequest request, CancellationToken token)
  {
    // Without a classic desktop lifetime the run returns silently, before settings validation,
    // mode resolution or any stage.
    var desktop = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
    if (desktop == null)
      return;

    // Fail-fast: mandatory settings must be valid before startup stages.
    _appSettings.ValidateOrThrow();

    // An explicit ProtocolUri wins; otherwise the first argument with the torterex scheme is used,
    // and with none the value stays null.
    var protocolUri = request.ProtocolUri
      ?? request.Args.FirstOrDefault(StartupHelpers.IsTorterexUri);

    var mode = _modeResolver.Resolve(request);

    var context = new StartupContext
    {
      Request = request,
      Mode = mode,
      Desktop = desktop,
      ProtocolUri = protocolUri
    };

    if (context.IsDaemon)
    {
      // Set before the injections and stages, so the daemon flag is already recorded when the
      // stages run.
      _appSettings.SetRunAsDaemon(true);
    }

    // Runs after the context is built but before timing starts. An injected delay is therefore not
    // counted in totalMs, and an injected failure throws out of RunAsync before any stage runs.
    await ApplyConfiguredStartupInjectionsAsync(request, token);

    var startupStartedAt = Stopwatch.GetTimestamp();
    var hasProtocol = !string.IsNullOrWhiteSpace(context.ProtocolUri);
    // The suppression applies only to startup activations whose URI HasRunnableCommand accepts,
    // including a bare init URI such as "torterex:".
    if (request.Source == ActivationSource.Startup && StartupHelpers.HasRunnableCommand(context.ProtocolUri))
    {
      _activationContext.SuppressNextInitUriConsumption();
      _activationContext.SuppressNextStartupModeExecution();
    }
    if (request.Source == ActivationSource.Startup)
    {
      _logger.Info("lifecycle-startup-begin mode={Mode} source={Source} hasProtocol={HasProtocol}",
        context.Mode, context.Request.Source, hasProtocol);
    }
    else
    {
      _logger.Debug("lifecycle-startup-begin mode={Mode} source={Source} hasProtocol={HasProtocol}",
        context.Mode, context.Request.Source, hasProtocol);
    }

    var modeStageStartedAt = Stopwatch.GetTimestamp();
    _logger.Debug("lifecycle-stage-mode-begin source={Source}", context.Request.Source);
    // The mode stage finishes before the post-activation stage starts. An exception from either
    // stage leaves RunAsync without writing the end log.
    await _startupModeStage.ExecuteAsync(context, token);
    _logger.Debug("lifecycle-stage-mode-end source={Source} durationMs={DurationMs}",
      context.Request.Source,
      Stopwatch.GetElapsedTime(modeStageStartedAt).TotalMilliseconds);

    var postStageStartedAt = Stopwatch.GetTimestamp();
    _logger.Debug("lifecycle-stage-post-begin source={Source}", context.Request.Source);
    await _startupPostActivationStage.ExecuteAsync(context, token);
    _logger.Debug("lifecycle-stage-post-end source={Source} durationMs={DurationMs}",
      context.Request.Source,
      Stopwatch.GetElapsedTime(postStageStartedAt).TotalMilliseconds);

    if (request.Source == ActivationSource.Startup)
    {
      _logger.Info("lifecycle-startup-end mode={Mode} source={Source} totalMs={DurationMs}",
        context.Mode, context.Request.Source, Stopwatch.GetElapsedTime(startupStartedAt).TotalMilliseconds);
    }
    else
    {
      _logger.Debug("lifecycle-startup-end mode={Mode} source={Source} totalMs={DurationMs}",
        context.Mode, context.Request.Source, Stopwatch.GetElapsedTime(startupStartedAt).TotalMilliseconds);
    }
  }

  /// <summary>
  /// The configuration is read on every call, but each hook fires at most once per coordinator
  /// instance. Example: with InjectStartupDelayOnceMs set to 500, the first startup-sourced run
  /// waits 500 ms and later runs do not wait. A missing or non-positive value injects no delay.
  /// </summary>
  private async Task ApplyConfiguredStartupInjectionsAsync(StartupRequest request, CancellationToken token)
  {
    // Local fault-injection hooks are lifecycle regression harness only.
    // They must never effect manual/activation flows.
    if (request.Source != ActivationSource.Startup)
      return;

    var injectedDelayMs = _appConfig.Get<int?>("Local:Lifecycle:InjectStartupDelayOnceMs") ?? 0;
    // The flag is set before the wait begins, so a delay cancelled through the token is not
    // retried on a later run.
    if (injectedDelayMs > 0 && Interlocked.CompareExchange(ref _startupDelayInjected, 1, 0) == 0)
    {
      _logger.Warn("lifecycle-startup-injected-delay-once delayMs={DelayMs}", injectedDelayMs);
      await Task.Delay(TimeSpan.FromMilliseconds(injectedDelayMs), token);
    }

    // After the first throw the flag stays at 1, and later runs proceed normally even though the
    // setting is still true.
    var injectedFailure = _appConfig.Get<bool>("Local:Lifecycle:InjectStartupFailOnce");
    if (injectedFailure && Interlocked.CompareExchange(ref _startupFailureInjected, 1, 0) == 0)
    {
      _logger.Warn("lifecycle-startup-injected-failure-once");
      throw new InvalidOperationException("Injected startup failure by configuration.");
    }
  }
}

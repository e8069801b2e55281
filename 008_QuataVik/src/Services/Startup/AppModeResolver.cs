/*
 * Picks whether a launch runs in Daemon or Command mode from the startup request, its arguments,
 * local settings and a one-shot restart hint. Each check can only switch the result to Daemon and
 * never back, and Command is the fallback when none of them match.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Hosting.WindowsServices;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Startup
{
  internal sealed class AppModeResolver : IAppModeResolver
  {
    private readonly IAppSettings _appSettings;

    /// <summary>
    /// Builds a resolver without settings, so the local RunAsDaemon setting is skipped.
    /// </summary>
    public AppModeResolver()
      : this(null)
    {
    }

    public AppModeResolver(IAppSettings appSettings)
    {
      _appSettings = appSettings;
    }

    public AppMode Resolve(StartupRequest request)
    {
      // An explicit override wins before any argument is read.
      if (request.ModeOverride.HasValue)
        return request.ModeOverride.Value;

      var args = request.Args ?? Array.Empty<string>();
      var isDaemon = args.Any(a => a.Equals("--daemon", StringComparison.OrdinalIgnoreCase))
        || WindowsServiceHelpers.IsWindowsService();

      // This check applies only to Startup activations that earlier checks did not already mark as
      // daemon. Because of short-circuiting, the restart hint is consumed only when the
      // RunAsDaemon setting is not true. If the setting is on, the hint is left in place.
      if (!isDaemon
        && request.Source == ActivationSource.Startup
        && (_appSettings?.GetLocal().RunAsDaemon == true
          || DaemonRestartHintStore.TryConsumeDaemonRestartHint()))
      {
        isDaemon = true;
      }

      if (!isDaemon && OperatingSystem.IsWindows())
      {
        // On Windows, a URI-looking argument together with any argument containing "daemon"
        // selects Daemon. The two may be different arguments, so ["torterex:x", "--daemon-like"]
        // still matches.
        var hasUri = args.Any(a => a.Contains("torterex:", StringComparison.OrdinalIgnoreCase));
        if (hasUri && args.Any(a => a.Contains("daemon", StringComparison.OrdinalIgnoreCase)))
          isDaemon = true;
      }

      // This runs on every OS. The request's own URI is preferred over scanning the arguments.
      var protocolUri = request.ProtocolUri ?? args.FirstOrDefault(StartupHelpers.IsTorterexUri);
      if (!string.IsNullOrWhiteSpace(protocolUri) && protocolUri.Contains("daemon", StringComparison.OrdinalIgnoreCase))
        isDaemon = true;

      return isDaemon ? AppMode.Daemon : AppMode.Command;
    }
  }
}

/*
 * Lets only one command invocation run at a time, using a lock-free flag. A caller pairs a
 * successful TryBegin with End, and a failed TryBegin means another command is already in flight.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Avalonia.Controls.ApplicationLifetimes;
using NLog;
using QuataVik.Infrastructure.Runtime;
using QuataVik.Services;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Startup
{
  internal sealed class CommandInvocationGuard : ICommandInvocationGuard
  {
    private readonly FastLog _logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    private int _inFlight;

    public bool IsBusy => Volatile.Read(ref _inFlight) != 0;

    public bool TryBegin(string protocolUri, ActivationSource source)
    {
      // The compare-exchange sets the flag only if it is still 0, so of two concurrent callers
      // exactly one gets true.
      if (Interlocked.CompareExchange(ref _inFlight, 1, 0) != 0)
      {
        _logger.Debug("command-skip-busy source={Source} uriHash={UriHash}", source, ComputeHash(protocolUri));
        return false;
      }

      _logger.Debug("command-start source={Source} uriHash={UriHash}", source, ComputeHash(protocolUri));

      return true;
    }

    public void End()
    {
      // The flag is cleared without checking who set it, so End must only follow a TryBegin that
      // returned true.
      Interlocked.Exchange(ref _inFlight, 0);
      _logger.Debug("command-end");
    }

    /// <summary>
    /// Logs a short fingerprint instead of the URI itself. It takes the first 6 bytes of the
    /// SHA-256 hash of the trimmed text, giving 12 hex characters. Null, empty or whitespace input
    /// gives "empty".
    /// </summary>
    private static string ComputeHash(string protocolUri)
    {
      var normalized = protocolUri?.Trim() ?? string.Empty;
      if (normalized.Length == 0)
        return "empty";

      var bytes = System.Text.Encoding.UTF8.GetBytes(normalized);
      var hash = System.Security.Cryptography.SHA256.HashData(bytes);
      return Convert.ToHexString(hash.AsSpan(0, 6));
    }
  }
}

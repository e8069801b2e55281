/*
 * Holds one startup run's request, resolved mode, desktop lifetime and protocol URI, and derives
 * from them the daemon, protocol-activation and tray-initiated flags that startup stages read.
 */
using Avalonia.Controls.ApplicationLifetimes;

namespace QuataVik.Services.Startup;

public sealed class StartupContext
{
  public required StartupRequest Request { get; init; }
  public required AppMode Mode { get; init; }
  public required IClassicDesktopStyleApplicationLifetime Desktop { get; init; }
  public string? ProtocolUri { get; init; }
  public bool IsDaemon => Mode == AppMode.Daemon;
  public bool IsProtocolActivation => !string.IsNullOrWhiteSpace(ProtocolUri);
  public bool IsManualCommand => Request.Source == ActivationSource.Tray;
}

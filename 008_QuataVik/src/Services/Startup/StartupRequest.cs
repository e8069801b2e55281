/*
 * Carries startup arguments and activation source, set at construction, plus an optional protocol
 * URI, window visibility and mode override that stay null unless initialized.
 */
namespace QuataVik.Services.Startup;

public sealed class StartupRequest
{
  public StartupRequest(string[] args, ActivationSource source)
  {
    Args = args;
    Source = source;
  }

  public string[] Args { get; }
  public ActivationSource Source { get; }
  public string? ProtocolUri { get; init; }
  public bool? ShowWindow { get; init; }
  public AppMode? ModeOverride { get; init; }
}

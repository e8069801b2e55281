/*
 * Picks the main window mode from the startup mode: Command and Update map to their matching
 * window modes, and every other AppMode falls to Daemon.
 */
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.Xml;
using System.Security.Principal;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml.XPath;
using Avalonia;
using Avalonia.Controls;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Desktop.Extraction;
using QuataVik.Services.Desktop.Interop;
using QuataVik.Services.Logging;
using QuataVik.Services.Silver;

namespace QuataVik.Services.Startup;

/// <summary>
/// Canonical mapping from startup mode to main window mode.
/// </summary>
internal sealed class WindowModePolicy : IWindowModePolicy
{
  /// <summary>
  /// Because of the discard arm, any new AppMode value opens the Daemon window unless an arm is
  /// added here.
  /// </summary>
  public AppWindowMode Decide(StartupContext context) => context.Mode switch
  {
    AppMode.Command => AppWindowMode.Command,
    AppMode.Update => AppWindowMode.Update,
    _ => AppWindowMode.Daemon
  };
}

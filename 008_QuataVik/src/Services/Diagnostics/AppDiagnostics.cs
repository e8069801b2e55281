/*
 * Gathers a diagnostic snapshot of the running process and host into an immutable Info record:
 * executable path and its SHA-256, assembly and file version strings, Velopack install state, OS
 * and architecture, and one local IPv4 address. Info.ToString renders these as space-separated
 * key=value pairs. The helper probes catch their own exceptions and return null, so a missing
 * file, an unreadable bundle or a network failure leaves only that field empty. Velopack is first
 * asked through its locator; the macOS bundle file is read only when the locator reports no
 * installed version.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Linq;
using System.IO;
using Velopack.Locators;

namespace QuataVik.Services.Diagnostics;

/// <summary>
/// Zachycuje základní info o spuštěném procesu (cesta, verze, hash) a lokální síti (IPv4 s defaultní branou).
/// </summary>
public static class AppDiagnostics
{
    public sealed record Info(
        string? ExePath,
        string? ExeSha256,
        string? AssemblyVersion,
        string? FileVersion,
        string? ProductVersion,
        string? InformationalVersion,
        bool VelopackInstalled,
        string? VelopackVersion,
        string OsDescription,
        string OsArchitecture,
        string ProcessArchitecture,
        string? LocalIPv4 // např. "192.168.1.42"
    )
    {
        /// <summary>
        /// Keys come out in a fixed order and every value goes through Q, so a null ExePath prints
        /// as "exe=-" and the line stays splittable on spaces.
        /// </summary>
        public override string ToString()
            => string.Join(' ', new[]
               {
                   "exe=" + Q(ExePath),
                   "sha256=" + Q(ExeSha256),
                   "asm=" + Q(AssemblyVersion),
                   "file=" + Q(FileVersion),
                   "product=" + Q(ProductVersion),
                   "infover=" + Q(InformationalVersion),
                   $"vpkInstalled={VelopackInstalled}",
                   "vpkVersion=" + Q(VelopackVersion),
                   "os=" + Q(OsDescription),
                   "osArch=" + Q(OsArchitecture),
                   "procArch=" + Q(ProcessArchitecture),
                   "ip4=" + Q(LocalIPv4)
               });

        /// <summary>
        /// Null or empty becomes "-", double quotes get a backslash, and only values containing a
        /// space are wrapped in quotes: My App becomes "My App", while a"b becomes a\"b without
        /// wrapping.
        /// </summary>
        internal static string Q(string? s)
        {
            if (string.IsNullOrEmpty(s)) return "-";
            var t = s.Replace("\"", "\\\"");
            return t.IndexOf(' ') >= 0 ? $"\"{t}\"" : t;
        }
    }

    public static Info Collect()
    {
        var assembly   = Assembly.GetEntryAssembly();
        // Environment.ProcessPath is preferred over the entry assembly location; if both are null,
        // the hash and the file version fields are null as well.
        var processPath = Environment.ProcessPath ?? assembly?.Location;
        var exeSha      = TryHash(processPath);

        var asmName     = assembly?.GetName();
        var asmVersion  = asmName?.Version?.ToString();

        // The existence check keeps GetVersionInfo from being called on a path that is not on
        // disk.
        var fileInfo    = (processPath is not null && File.Exists(processPath))
                              ? FileVersionInfo.GetVersionInfo(processPath)
                              : null;
        var fileVersion = fileInfo?.FileVersion;
        var productVer  = fileInfo?.ProductVersion;

        var infoVersion = assembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()
            ?.InformationalVersion;

        var isVelopackInstalled = false;
        string? velopackVersion = null;
        try
        {
            // The locator can throw when the app is not running from a Velopack install; the catch
            // resets both values so the fallback below runs.
            var locator = VelopackLocator.CreateDefaultForPlatform();
            var installedVersion = locator.CurrentlyInstalledVersion;
            if (installedVersion is not null)
            {
                isVelopackInstalled = true;
                velopackVersion = installedVersion.ToString();
            }
        }
        catch
        {
            // Velopack not installed/unavailable when running in a different check type (eg. Homebrew)
            isVelopackInstalled = false;
            velopackVersion = null;
        }

        // Fallback: on macOS, derive Velopack version from bundled Resources/sq.version
        if (!isVelopackInstalled)
        {
            // This returns null on every OS except macOS, so elsewhere the result stays as the
            // locator left it.
            var sqVersion = TryReadSqVersionFromResources(processPath);
            if (!string.IsNullOrWhiteSpace(sqVersion))
            {
                isVelopackInstalled = true;
                velopackVersion = sqVersion;
            }
        }

        var osDesc      = RuntimeInformation.OSDescription.Trim();
        var osArch      = RuntimeInformation.OSArchitecture.ToString();
        var procArch    = RuntimeInformation.ProcessArchitecture.ToString();

        var ip4         = GetPrimaryLocalIPv4();

        return new Info(
            processPath,
            exeSha,
            asmVersion,
            fileVersion,
            productVer,
            infoVersion,
            isVelopackInstalled,
            velopackVersion,
            osDesc,
            osArch,
            procArch,
            ip4
        );
    }

    /// <summary>
    /// Returns null for a null, empty or missing path and for any read error; on success the hash
    /// is 64 uppercase hex characters with no separators.
    /// </summary>
    private static string? TryHash(string? path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            return null;

        try
        {
            using var fs = File.OpenRead(path);
            using var sha = SHA256.Create();
            var hash = sha.ComputeHash(fs);
            return Convert.ToHexString(hash); // .NET 5+
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Получает первый активный IPv4-интерфейс, предпочитая тот, у которого есть default gateway.
    /// Фоллбэк: исходящий сокет к 8.8.8.8:65530 (без фактической отправки данных) для определения локального IP.
    /// </summary>
    private static string? GetPrimaryLocalIPv4()
    {
        // Tries three sources in order: interface properties, a UDP socket route lookup, then DNS.
        // An exception anywhere, including in the socket step, returns null without trying the
        // later steps.
        try
        {
            // 1) Попробовать найти интерфейс с default gateway и «разумным» IPv4
            var candidates = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up &&
                            n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                            n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                .Select(n =>
                {
                    var ipProps = n.GetIPProperties();
                    // A gateway counts only if it is IPv4 and not 0.0.0.0.
                    var hasGw = ipProps.GatewayAddresses.Any(g => g.Address.AddressFamily == AddressFamily.InterNetwork && !g.Address.Equals(IPAddress.Any));
                    // Takes the first unicast IPv4 address on the interface that is neither
                    // loopback nor link-local 169.254.x.x.
                    var ip4 = ipProps.UnicastAddresses
                        .Select(a => a.Address)
                        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a) && !a.ToString().StartsWith("169.254.")); // исключаем APIPA
                    return new { n, hasGw, ip4 };
                })
                .Where(x => x.ip4 is not null)
                .OrderByDescending(x => x.hasGw)
                .FirstOrDefault();

            if (candidates?.ip4 is not null)
                return candidates.ip4.ToString();

            // 2) Фоллбэк: исходящий сокет (не требует реальной отправки пакета)
            using var sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP);
            // Connecting a UDP socket sends no packet; it only makes the OS pick a route, which
            // fills LocalEndPoint with the address of the outgoing interface.
            sock.Connect("8.8.8.8", 65530); // не передаёт данные — просто выбирает маршрут
            if (sock.LocalEndPoint is IPEndPoint ep)
                return ep.Address.ToString();

            // 3) Ещё один фоллбэк: первый не-loopback IPv4; исключая APIPA
            return Dns.GetHostAddresses(Dns.GetHostName())
                      .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork &&
                                           !IPAddress.IsLoopback(a) &&
                                           !a.ToString().StartsWith("169.254."))?
                      .ToString();
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Tries to read bundled Velopack version from macOS app bundle resource file Resources/sq.version.
    /// Expected file format contains a version token such as: <version>2026.18.10-1</version>.
    /// </summary>
    private static string? TryReadSqVersionFromResources(string? exePath)
    {
        // Only a macOS bundle has this layout, so other platforms and an empty path return null at
        // once.
        if (!OperatingSystem.IsMacOS() || string.IsNullOrWhiteSpace(exePath))
            return null;

        try
        {
            // Typical executable path:
            // <App>.app/Contents/MacOS/<binary>
            var macOsDir = Path.GetDirectoryName(exePath);
            if (string.IsNullOrWhiteSpace(macOsDir))
                return null;

            // For /Applications/X.app/Contents/MacOS/X, the first parent is MacOS and the second
            // is Contents, giving Contents/Resources/sq.version.
            var contentsDir = Path.GetDirectoryName(macOsDir);
            if (string.IsNullOrWhiteSpace(contentsDir))
                return null;

            var sqVersionPath = Path.Combine(contentsDir, "Resources", "sq.version");
            if (!File.Exists(sqVersionPath))
                return null;

            var content = File.ReadAllText(sqVersionPath);
            // Matching ignores case and takes only the first <version> element; its inner text is
            // trimmed, and no match yields null.
            var match = Regex.Match(content, @"<version>([^<]+)</version>", RegexOptions.IgnoreCase);
            return match.Success ? match.Groups[1].Value.Trim() : null;
        }
        catch
        {
            return null;
        }
    }
}

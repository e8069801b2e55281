/*
 * Gathers a snapshot of the running executable and its host: path, SHA-256 of the file, several
 * version strings, Velopack install state, OS and process architecture, and a local IPv4 address.
 * Collect calls TryHash and GetPrimaryLocalIPv4, each of which returns null instead of throwing,
 * and packs the results into the Info record. Info's ToString renders them as a single
 * space-separated key=value line for logs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Velopack.Locators;

namespace QuataVik.Helpers
{
    /// <summary>
    /// Сборщик диагностической информации об окружении приложения.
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
            string? OsDescription,
            string? OsArchitecture,
            string? ProcessArchitecture,
            string? LocalIPv4)
        {
            /// <summary>Однострочная компактная сводка (для лога/заголовка).</summary>
            public override string ToString()
            {
                // Null or empty becomes "-" and double quotes are backslash-escaped. A value
                // containing a space is wrapped in quotes, so a "b" c becomes "a \"b\" c" and the
                // line still splits into pairs on unquoted spaces.
                static string q(string? s)
                {
                    if (string.IsNullOrEmpty(s)) return "-";
                    var escaped = s.Replace("\"", "\\\"");
                    return escaped.IndexOf(' ') < 0 ? escaped : $"\"{escaped}\"";
                }

                var pairs = new[]
                {
            $"exe={q(ExePath)}",
            $"sha256={q(ExeSha256)}",
            $"asm={q(AssemblyVersion)}",
            $"file={q(FileVersion)}",
            $"product={q(ProductVersion)}",
            $"infover={q(InformationalVersion)}",
            $"vpkInstalled={VelopackInstalled}",
            $"vpkVersion={q(VelopackVersion)}",
            $"os={q(OsDescription)}",
            $"osArch={q(OsArchitecture)}",
            $"procArch={q(ProcessArchitecture)}",
            $"ip4={q(LocalIPv4)}",
        };
                return string.Join(' ', pairs);
            }
        }

        public static Info Collect()
        {
            var asm = Assembly.GetEntryAssembly();
            // ProcessPath is preferred and the entry assembly location is only a fallback. Both
            // may be null, and then the hash and the file versions stay null.
            string? exePath = Environment.ProcessPath ?? asm?.Location;
            string? exeSha = TryHash(exePath);

            var boundVersion = asm?.GetName()?.Version?.ToString();

            // FileVersionInfo is read only for an existing file. fileVersion and productVersion
            // come from the file's version resource, while boundVersion and informationalVersion
            // come from assembly metadata, so the four can differ.
            FileVersionInfo? fv = exePath != null && File.Exists(exePath)
                ? FileVersionInfo.GetVersionInfo(exePath)
                : null;

            var fileVersion = fv?.FileVersion;
            var productVersion = fv?.ProductVersion;
            var informationalVersion = asm?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;

            bool vpkInstalled = false;
            string? vpkVersion = null;
            try
            {
                // A null locator or a null installed version leaves vpkInstalled false. Any
                // exception from the locator is swallowed and reported the same way.
                var v = VelopackLocator.CreateDefaultForPlatform()?.CurrentlyInstalledVersion;
                if (v is not null)
                {
                    vpkInstalled = true;
                    vpkVersion = v.ToString();
                }
            }
            catch
            {
                vpkInstalled = false; vpkVersion = null;
            }

            var localIp = GetPrimaryLocalIPv4();

            return new Info(
                ExePath: exePath,
                ExeSha256: exeSha,
                AssemblyVersion: boundVersion,
                FileVersion: fileVersion,
                ProductVersion: productVersion,
                InformationalVersion: informationalVersion,
                VelopackInstalled: vpkInstalled,
                VelopackVersion: vpkVersion,
                OsDescription: RuntimeInformation.OSDescription.Trim(),
                OsArchitecture: RuntimeInformation.OSArchitecture.ToString(),
                ProcessArchitecture: RuntimeInformation.ProcessArchitecture.ToString(),
                LocalIPv4: localIp ?? null
            );
        }

        /// <summary>
        /// Returns the hash as uppercase hex. It returns null for an empty path, a missing file or
        /// any read error.
        /// </summary>
        private static string? TryHash(string? path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            try
            {
                using var fs = File.OpenRead(path);
                using var sha = SHA256.Create();
                var hash = sha.ComputeHash(fs);
                return Convert.ToHexString(hash);
            }
            catch { return null; }
        }

        /// <summary>
        /// Tries three sources in order and returns the first IPv4 address found. It returns null
        /// if all three fail or anything throws.
        /// </summary>
        private static string? GetPrimaryLocalIPv4()
        {
            try
            {
                // 1) Внешний/«дефолтный» интерфейс: есть шлюз, статус Up, не loopback/tunnel
                var best = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n =>
                        n.OperationalStatus == OperationalStatus.Up &&
                        n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                        n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                    .Select(n =>
                    {
                        var ipProps = n.GetIPProperties();
                        // A gateway counts only if it is IPv4 and not 0.0.0.0. OrderByDescending
                        // on this bool puts interfaces with a gateway first, and among equals the
                        // interface enumeration order decides.
                        var hasGw = ipProps.GatewayAddresses.Any(g =>
                            g.Address.AddressFamily == AddressFamily.InterNetwork &&
                            !g.Address.Equals(IPAddress.Any));
                        // Link-local 169.254.x.x addresses are skipped, since they are
                        // self-assigned when no address was obtained.
                        var ip4 = ipProps.UnicastAddresses
                                        .Select(a => a.Address)
                                        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork
                                                             && !IPAddress.IsLoopback(a)
                                                             && !a.ToString().StartsWith("169.254."));
                        return new { hasGw, ip4 };
                    })
                    .Where(x => x.ip4 != null)
                    .OrderByDescending(x => x.hasGw) // интерфейс с дефолт-маршрутом первым
                    .FirstOrDefault();

                if (best?.ip4 is not null)
                    return best.ip4.ToString();

                // 2) fallback: UDP-hack (не отправляет пакеты) к публичному DNS
                using (var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, 0))
                {
                    // Connecting a UDP socket only selects a route. LocalEndPoint then holds the
                    // source address the OS would use toward that public address, and the port
                    // number is arbitrary.
                    s.Connect("8.8.8.8", 65530);
                    if (s.LocalEndPoint is IPEndPoint ep)
                        return ep.Address.ToString();
                }

                // 3) fallback: любой не-loopback IPv4 из Dns
                return Dns.GetHostAddresses(Dns.GetHostName())
                        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork
                                             && !IPAddress.IsLoopback(a)
                                             && !a.ToString().StartsWith("169.254."))
                        ?.ToString();
            }
            catch
            {
                return null;
            }
        }
    }
}

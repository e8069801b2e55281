using Microsoft.Win32;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using QuataVik.Infrastructure.Networking;
using QuataVik.Services.Logging;
namespace QuataVik.Infrastructure.Windows;
/// <summary>
/// Installs the VC++ 14.x runtime for the process architecture when the registry shows it is
/// absent. Does nothing off Windows.
/// </summary>
public static class VcRedistBootstrapper
    {
        private static FastLog logger = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
        public static async Task EnsureVcRedistInstalledAsync()
        {
            // 1) Only do this on Windows
            if (!OperatingSystem.IsWindows())
                return;

            // 2) Detect architecture
            var arch = RuntimeInformation.ProcessArchitecture switch
            {
                Architecture.X64   => "x64",
                Architecture.X86   => "x86",
                Architecture.Arm64 => "arm64",
                _                  => null
            };

            // Architectures not listed above are skipped without installing.
            if (arch is null)
                return;

            // 3) Check for installed VC++ 2014 (MSVC 14.x) runtime
            bool installed = IsVc14RuntimeInstalled(arch);

            logger.Info("VC++ 2014 Redistributable check for architecture {Arch}: Present={IsPresent}", arch, installed);

            if (installed)
                return;

            // 4) If missing, download + run vc_redist
            logger.Info("VC++ 2014 Redistributable not detected for architecture {Arch}, installing...", arch);

            var downloadUrl = $"https://aka.ms/vc14/vc_redist.{arch}.exe";
            // A random directory gives a fresh path, which FileMode.CreateNew requires. CreateNew
            // throws if the file already exists.
            var tempDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var tempExe = Path.Combine(tempDir, $"vc_redist.{arch}.exe");

            using var sha = SHA256.Create();
            byte[] expectedHash;
            // The whole download is buffered in memory so its hash is taken before any bytes reach
            // disk.
            await using (var fs = new FileStream(tempExe, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                await using var stream = await SharedHttpClients.Default.GetStreamAsync(downloadUrl);
                using var ms = new MemoryStream();
                await stream.CopyToAsync(ms);
                expectedHash = sha.ComputeHash(ms.ToArray());
                ms.Position = 0;
                await ms.CopyToAsync(fs);
            }

            // Keep the installer locked against writes and deletion until it has finished running,
            // and make sure its content is exactly what was downloaded.
            await using var exeLock = new FileStream(tempExe, FileMode.Open, FileAccess.Read, FileShare.Read);
            // The hash is read back through the lock handle. FileShare.Read keeps writers out
            // while the installer only reads the file.
            if (!sha.ComputeHash(exeLock).AsSpan().SequenceEqual(expectedHash))
            {
                throw new InvalidOperationException("Downloaded vc_redist installer was modified before it could be started.");
            }

            var psi = new ProcessStartInfo
            {
                FileName = tempExe,
                Arguments = "/install /quiet /norestart",
                UseShellExecute = true,
                Verb = "runas" // request elevation, triggers UAC prompt
            };

            // UseShellExecute is required for the "runas" verb. Declining the UAC prompt makes
            // Process.Start throw.
            using var p = Process.Start(psi);
            if (p is null)
            {
                throw new InvalidOperationException("Failed to start vc_redist installer.");
            }

            // A nonzero exit code is tolerated if the registry check now reports the runtime as
            // present.
            await p.WaitForExitAsync();

            // Not strictly required, but good to validate:
            if (p.ExitCode != 0 && !IsVc14RuntimeInstalled(arch))
            {
                throw new InvalidOperationException(
                    $"VC++ Redist install failed (exit code {p.ExitCode}).");
            }
        }

        private static bool IsVc14RuntimeInstalled(string arch)
        {
            // Off Windows this reports installed, so no install is attempted.
            if (!OperatingSystem.IsWindows())
                return true;

            // For x86 on x64, we must look in the 32-bit registry view
            var view = arch == "x86"
                ? RegistryView.Registry32
                : RegistryView.Registry64;

            using var baseKey = RegistryKey.OpenBaseKey(
                RegistryHive.LocalMachine,
                view);

            // The VC++ runtime registry location uses "14.0" even for the 2015-2022 runtime (v14.x):
            // HKLM\SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\{arch}
            using var rt = baseKey.OpenSubKey(
                $@"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\{arch}");

            if (rt is null)
                return false;

            // vc_redist builds write "Installed" = 1 (DWORD or string)
            var installedVal = rt.GetValue("Installed");

            // A DWORD value comes back from GetValue as an int.
            if (installedVal is int i)
            {
                return i == 1;
            }

            if (installedVal is string s &&
                int.TryParse(s, out var ival))
            {
                return ival == 1;
            }

            // Fallback: if "Version" exists and is non-empty, treat as installed.
            var ver = rt.GetValue("Version") as string;
            return !string.IsNullOrWhiteSpace(ver);
        }
    }

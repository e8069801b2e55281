/*
 * Checks a remote version service for a newer build of the running app, downloads the installer
 * into a per-user Download folder and writes a script that launches it. All methods share the
 * fetched Cronos record: ExistsUpdate fetches it only while it is null, CheckLastVersion always
 * refetches it, and DownloadVersion relies on ExistsUpdate having filled LocalVersion and
 * RemoteVersion. Info.json in the download folder records the last downloaded Cronos, so a later
 * call can reuse that file. Network and parsing failures are logged and turned into false or null.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using ZenbeTra.Logging;
using ZenbeTra.Models;

namespace ZenbeTra.Services.SoftwareUpdate
{
    public class SoftwareUpdateService : ISoftwareUpdateService
    {
        /// <summary>
        /// Selects the beta or prod channel in the version URL, starting from the ServiceConstants
        /// value.
        /// </summary>
        public bool IsBeta { get; private set; } = ServiceConstants.SoftwareUpdate.IsBeta;

        public Cronos Cronos { get; private set; }

        public async Task<bool> ExistsUpdate(System.Threading.CancellationTokenSource tokenSource = null)
        {
            try
            {
                // A cached record is reused, so a newer server release is not seen until
                // CheckLastVersion replaces Cronos.
                if (Cronos == null)
                {
                    Cronos = await GetCronosData(tokenSource);
                }

                if (Cronos == null)
                {
                    return false;
                }

                if (string.IsNullOrWhiteSpace(Cronos.Version))
                {
                    return false;
                }

                Cronos.LocalVersion = Assembly.GetEntryAssembly()?.GetName().Version;

                if (Cronos.LocalVersion == null)
                {
                    return false;
                }

                if (!Version.TryParse(Cronos.Version, out var remoteVersion))
                {
                    return false;
                }

                Cronos.RemoteVersion = remoteVersion;

                return Cronos.Version != null && Cronos.LocalVersion.CompareTo(Cronos.RemoteVersion) == -1;
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Error checking software update");

                return false;
            }
        }

        /// <summary>
        /// Refreshes Cronos and RemoteVersion without comparing them to the local version, so true
        /// means only that a valid remote version was read.
        /// </summary>
        public async Task<bool> CheckLastVersion(System.Threading.CancellationTokenSource tokenSource = null)
        {
            try
            {
                Cronos = await GetCronosData(tokenSource);

                if (Cronos == null)
                {
                    return false;
                }

                if (string.IsNullOrWhiteSpace(Cronos.Version))
                {
                    return false;
                }

                if (!Version.TryParse(Cronos.Version, out var remoteVersion))
                {
                    return false;
                }

                Cronos.RemoteVersion = remoteVersion;

                return true;
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Error checking software update");

                return false;
            }
        }

        public async Task<bool> DownloadVersion(System.Threading.CancellationTokenSource tokenSource = null)
        {
            if (!await ExistsUpdate(tokenSource))
            {
                return false;
            }

            var downloadFolder = GetDownloadFolder();

            var infoPath = Path.Combine(downloadFolder, "Info.json");
            // The local file name is the last segment of the remote path; for example,
            // a/b/Setup.zip gives Setup.zip.
            var downloadFile = Path.Combine(downloadFolder, Cronos.File.Split('/').Last());

            if (File.Exists(infoPath))
            {
                var cronos = JsonSerializer.Deserialize<Cronos>(File.ReadAllText(infoPath));

                // When the previously downloaded version equals the running one, the folder is
                // deleted, so the file check below fails and a fresh download follows.
                if (Cronos.LocalVersion.CompareTo(cronos.RemoteVersion) == 0)
                {
                    Directory.Delete(downloadFolder, true);
                }

                // If the remote version is the same and the file is still on disk, the earlier
                // download is reused.
                if (cronos.Version == Cronos.Version && File.Exists(downloadFile))
                {
                    return true;
                }
            }

            using var webClient = new WebClient();

            // The folder is emptied before every download, so leftover files can't be picked as
            // the installer.
            if (Directory.Exists(downloadFolder))
            {
                Directory.Delete(downloadFolder, true);
            }

            if(!Directory.Exists(downloadFolder))
            {
                Directory.CreateDirectory(downloadFolder);
            }

            // A failed download leaves no Info.json, so the next call downloads again.
            if (!await DownloadFile(webClient, Cronos.File, downloadFile, 600000, tokenSource))
            {
                return false;
            }

            // An archive is unpacked into the same folder, and the installer is then searched for
            // among that folder's top-level files.
            if (Path.GetExtension(downloadFile).Contains("zip"))
            {
                ZipFile.ExtractToDirectory(downloadFile, downloadFolder);
            }

            var files = Directory.EnumerateFiles(downloadFolder);
            var filename = string.Empty;

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                filename = files.FirstOrDefault(f => f.EndsWith("exe"));
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                filename = files.FirstOrDefault(f => f.EndsWith("dmg"));
            }

            // Reaching here with no exe on Windows, no dmg on macOS, or on any other platform
            // returns false.
            if (string.IsNullOrWhiteSpace(filename))
            {
                return false;
            }

            Cronos.Filename = filename;

            // Info.json is written only after an installer was found, so the reuse check later
            // sees only downloads that produced one.
            UpdateDownloadCronos();

            CreateInstallFile(filename);

            return true;
        }

        private async Task<Cronos> GetCronosData(System.Threading.CancellationTokenSource tokenSource = null)
        {
            try
            {
                using var webClient = new WebClient();

                // Windows uses the WIN product path; every other platform uses the MAC one.
                var cronosUrl = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                    ? IsBeta
                        ? $"{ServiceConstants.SoftwareUpdate.Address}v1/version/SW/ZENBETRAWIN/beta/latest"
                        : $"{ServiceConstants.SoftwareUpdate.Address}v1/version/SW/ZENBETRAWIN/prod/latest"
                    : IsBeta
                        ? $"{ServiceConstants.SoftwareUpdate.Address}v1/version/SW/ZENBETRAMAC/beta/latest"
                        : $"{ServiceConstants.SoftwareUpdate.Address}v1/version/SW/ZENBETRAMAC/prod/latest";

                var value = await DownloadString(webClient, cronosUrl, 2000, tokenSource);

                // An empty or whitespace reply yields null, which callers treat as no update.
                return string.IsNullOrWhiteSpace(value) ? null : JsonSerializer.Deserialize<Cronos>(value);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Get remote version");

                return null;
            }
        }

        private async Task<string> DownloadString(WebClient webClient, string url,
            int waitTime = 2000, System.Threading.CancellationTokenSource tokenSource = null)
        {
            // The token only keeps the work from starting if it is already cancelled; a request in
            // progress runs until WebClient returns. Errors become null.
            var result = await Task.Run(() =>
            {
                try
                {
                    return webClient.DownloadString(url);
                }
                catch (Exception error)
                {
                    Log.Error(error, "Get remote version");

                    return null;
                }
            }, tokenSource?.Token ?? System.Threading.CancellationToken.None);

            return result;
        }

        private async Task<bool> DownloadFile(WebClient webClient, string url, string filePath,
            int waitTime = 2000, System.Threading.CancellationTokenSource tokenSource = null)
        {
            // As in DownloadString, errors are logged and reported as false, and the token cannot
            // stop a transfer that is already running.
            var result = await Task.Run(() =>
            {
                try
                {
                    webClient.DownloadFile(new Uri(url), filePath);
                    return true;
                }
                catch (Exception error)
                {
                    Log.Error(error, "Get remote version");

                    return false;
                }
            }, tokenSource?.Token ?? System.Threading.CancellationToken.None);

            return result;
        }

        /// <summary>
        /// On macOS the folder lives under ~/Library/Preferences and elsewhere under local
        /// application data, in an app-named subfolder ending in Download.
        /// </summary>
        private string GetDownloadFolder()
        {
            var path = string.Empty;

            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Preferences");
            }
            else
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }

            return Path.Combine(path, "Callazo ZenbeTra", "Download");
        }

        /// <summary>
        /// Replaces Info.json with the current Cronos, including Filename and both versions, which
        /// DownloadVersion reads on its next call.
        /// </summary>
        private void UpdateDownloadCronos()
        {
            var downloadFolder = GetDownloadFolder();

            var infoPath = Path.Combine(downloadFolder, "Info.json");

            if (File.Exists(infoPath))
            {
                File.Delete(infoPath);
            }

            if (!Directory.Exists(downloadFolder))
            {
                Directory.CreateDirectory(downloadFolder);
            }

            File.WriteAllText(infoPath, JsonSerializer.Serialize(Cronos));
        }

        /// <summary>
        /// Writes run.bat on Windows, which waits 3 seconds and then starts the installer, or
        /// run.sh on macOS, which opens the image; other platforms get no script and false.
        /// </summary>
        private bool CreateInstallFile(string installerPath)
        {
            var downloadFolder = GetDownloadFolder();

            var fileInfoExtension = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ".bat" : ".sh";
            var fileInfoText = new StringBuilder();

            var fileInfoPath = Path.Combine(downloadFolder, $"run{fileInfoExtension}");

            var folderName = Path.GetFileNameWithoutExtension(installerPath);

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                fileInfoText.AppendLine("timeout /t 3 /nobreak").AppendLine($"\"{installerPath}\"");
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                fileInfoText.AppendLine($"open \"{installerPath}\"");
            }
            else
            {
                return false;
            }

            if (File.Exists(fileInfoPath))
            {
                File.Delete(fileInfoPath);
            }

            if (!Directory.Exists(downloadFolder))
            {
                Directory.CreateDirectory(downloadFolder);
            }

            File.WriteAllText(fileInfoPath, fileInfoText.ToString());

            // chmod 777 makes the script executable, and the process is started without waiting
            // for it.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                var startInfo = new System.Diagnostics.ProcessStartInfo("chmod")
                {
                    UseShellExecute = true,
                    Arguments = $"777 \"{fileInfoPath}\"",
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
                };

                System.Diagnostics.Process.Start(startInfo);
            }

            return true;
        }
    }
}

/*
 * Downloads the update package from the transport and unpacks it into a directory named after the
 * version under the configured home path. It then changes ownership of the unpacked tree and
 * copies the version file and the launcher from it into the home path. The returned info points to
 * the unpacked directory and to the launcher copy in the home path, with no arguments.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using Helpers.Interfaces;
using Microsoft.Extensions.Logging;
using Updater.Models;

namespace Updater
{
    using Interfaces;

    /// <inheritdoc />
    public class UpdateExtractHandler : IUpdateExtractHandler
    {
        private readonly IAgentUpdaterConfig _config;
        private readonly ILogger<UpdateExtractHandler> _logger;
        private readonly IFileOwnerChanger _fileOwnerChanger;
        private readonly ITransport _transport;

        /// <inheritdoc />
        public UpdateExtractHandler(ITransport transport,
            IAgentUpdaterConfig config,
            ILogger<UpdateExtractHandler> logger,
            IFileOwnerChanger fileOwnerChanger)
        {
            _transport = transport;
            _config = config;
            _logger = logger;
            _fileOwnerChanger = fileOwnerChanger;
        }

        /// <inheritdoc />
        public async Task<IExtractUpdateInfo> InvokeAsync(string newVersion)
        {
            // The version string becomes a directory name, so it must be a single plain segment.
            // "2.1.0" passes, while "..", "a/b" or a rooted path are rejected before anything is
            // deleted or written.
            if (!IsPlainDirectoryName(newVersion))
            {
                throw new ArgumentException("Недопустимое имя версии: " + newVersion, nameof(newVersion));
            }

            var extractDir = Path.Combine(_config.HomePath, newVersion);

            _logger.LogInformation("Начинается скачивание ТА новой версии: " + newVersion);
            await DownloadUpdate(extractDir);
            _logger.LogInformation("Закончено скачивание ТА новой версии: " + newVersion);

            _fileOwnerChanger.ChangeDirectoryOwnerRecursive(extractDir);
            UpdateFile(extractDir, _config.HomePath, _config.VersionFileName, _config.VersionFileName);
            UpdateFile(extractDir, _config.HomePath, _config.LauncherFileNameSrc, _config.LauncherFileNameDst);


            return new ExtractUpdateInfo
            {
                PathToNewVersionDir = extractDir,
                ExecArguments = Array.Empty<string>(),
                PathToExecuteFile = Path.Combine(_config.HomePath, _config.LauncherFileNameDst)
            };
        }

        private static bool IsPlainDirectoryName(string name) =>
            !string.IsNullOrWhiteSpace(name) &&
            name != "." && name != ".." &&
            name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 &&
            name.IndexOf(Path.DirectorySeparatorChar) < 0 &&
            name.IndexOf(Path.AltDirectorySeparatorChar) < 0 &&
            !Path.IsPathRooted(name);

        private async Task DownloadUpdate(string dir)
        {
            // Any earlier unpack of the same version is removed first, because ExtractToDirectory
            // without overwrite throws when a file it must write already exists.
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            
            await using var stream = await _transport.GetPackageAsync();

            // Rewinds the package stream before ZipArchive reads it, which requires the transport
            // to return a seekable stream.
            stream.Seek(0, SeekOrigin.Begin);
            
            using var zip = new ZipArchive(stream);
            zip.ExtractToDirectory(dir);
        }

        private void UpdateFile(string dir, string destPath, string srcFile, string dstFile)
        {
            var fileFullNameFrom = Path.Combine(dir, srcFile);

            // A source file absent from the package is skipped silently, leaving any existing
            // target untouched.
            if (!File.Exists(fileFullNameFrom))
            {
                return;
            }

            var fileFullNameTo = Path.Combine(destPath, dstFile);

            // File.Copy without overwrite throws on an existing target, hence the delete first.
            if (File.Exists(fileFullNameTo))
            {
                File.Delete(fileFullNameTo);
            }

            File.Copy(fileFullNameFrom, fileFullNameTo);
            
            _fileOwnerChanger.ChangeFileOwner(fileFullNameTo);
        }
    }
}

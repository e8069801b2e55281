using System.ComponentModel;
using System.Net;
using Helpers.ProcessSup;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using TA.SW.Abstractions.Enums.Adobe;
using TA.SW.Abstractions.Exceptions;
using TA.SW.Abstractions.Exceptions.Adobe;
using TA.SW.Abstractions.Models.Software.Adobe;
using TA.SW.Abstractions.Services.Common;
using TA.SW.Abstractions.Services.Software.Adobe;
using TA.SW.Services.Models.Adobe;

namespace TA.SW.Services.Impls.Software.Adobe;

/// <summary>
/// Installed Adobe PDF programs, read from HKLM\SOFTWARE\Adobe\&lt;program&gt;\&lt;version&gt; (its Installer
/// and Capabilities keys), and the Reader's installation from a downloaded setup program.
/// </summary>
public class AdobeService : IAdobeService
{
    private const string AdobePath = @"SOFTWARE\Adobe";
    private static readonly string[] ProgramNames = { "Acrobat Reader", "Adobe Acrobat" };

    private readonly ILogger<AdobeService> _logger;
    private readonly IFileDownloader _fileDownloader;

    public AdobeService(ILogger<AdobeService> logger, IFileDownloader fileDownloader)
    {
        _logger = logger;
        _fileDownloader = fileDownloader;
    }

    public AdobeProgramsInfo GetAdobeProgramsInfo()
    {
        _logger.LogInformation("Получаем информацию об установленных программах Adobe");
        var info = new AdobeProgramsInfo();
        foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
        {
            using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
            foreach (var name in ProgramNames)
            {
                using var programKey = baseKey.OpenSubKey($@"{AdobePath}\{name}");
                foreach (var version in programKey?.GetSubKeyNames() ?? Array.Empty<string>())
                {
                    var description = ReadProgramDescription(programKey, version);
                    // A version key without an installation path is a leftover of a removed program.
                    if (string.IsNullOrEmpty(description.Installer?.Path) ||
                        info.Programs.Any(q => q.Name == name && q.Version == version))
                        continue;

                    info.Programs.Add(new AdobeProgramInfo
                    {
                        Name = description.Capabilities?.ApplicationName ?? name,
                        Version = description.Version,
                        InstallDate = description.Installer.InstallDate,
                        Path = description.Installer.Path,
                        FileAssociations = description.Capabilities?.FileAssociations.Keys.ToList() ?? new List<string>()
                    });
                }
            }
        }

        return info;
    }

    private static ProgramDescription ReadProgramDescription(RegistryKey programKey, string version)
    {
        using var installerKey = programKey.OpenSubKey($@"{version}\Installer");
        using var capabilitiesKey = programKey.OpenSubKey($@"{version}\Capabilities");
        using var associationsKey = capabilitiesKey?.OpenSubKey("FileAssociations");
        return new ProgramDescription
        {
            Version = version,
            Installer = installerKey == null ? null : new Installer
            {
                Path = installerKey.GetValue("Path") as string,
                InstallDate = installerKey.GetValue("InstallDate")?.ToString()
            },
            Capabilities = capabilitiesKey == null ? null : new Capabilities
            {
                ApplicationName = capabilitiesKey.GetValue("ApplicationName") as string,
                FileAssociations = associationsKey?.GetValueNames()
                    .ToDictionary(q => q, q => associationsKey.GetValue(q)?.ToString()) ?? new Dictionary<string, string>()
            }
        };
    }

    /// <summary>
    /// Downloads the setup program and runs it elevated; every failure comes out as an
    /// AdobeReaderInstallException of its kind.
    /// </summary>
    public async Task InstallAdobeReader(AdobeProgramSetupDescription setupDescription)
    {
        var installerPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe");
        try
        {
            _logger.LogInformation($"Скачиваем установщик Adobe Reader [{setupDescription.SetupUrl}]");
            await Download(setupDescription.SetupUrl, installerPath);

            _logger.LogInformation($"Запускаем установщик Adobe Reader. Тихий режим: {setupDescription.SilentInstall}");
            using var process = ProcessRunner.CreateProcessFor(installerPath,
                setupDescription.SilentInstall ? "/sAll /rs /msi EULA_ACCEPT=YES" : null, elevated: true);
            try
            {
                process.Start();
            }
            catch (Win32Exception ex) when (ex.NativeErrorCode == 1223)
            {
                throw new AdobeReaderInstallException("Пользователь отказался запускать установщик", AdobeReaderInstallErrorType.NoRightsToInstall);
            }

            await process.WaitForExitAsync();
            _logger.LogInformation($"Установщик Adobe Reader завершился с кодом [{process.ExitCode}]");
            switch (process.ExitCode)
            {
                case 0:
                case 3010: // success, a reboot is needed
                    return;
                case 1602:
                case 1223:
                    throw new AdobeReaderInstallException("Установка отменена пользователем", AdobeReaderInstallErrorType.CanceledByUser);
                case 112: // ERROR_DISK_FULL
                    throw new AdobeReaderInstallException("Недостаточно места на диске", AdobeReaderInstallErrorType.NoDiskSpace);
                default:
                    throw new AdobeReaderInstallException($"Код выхода установщика [{process.ExitCode}]", AdobeReaderInstallErrorType.Other);
            }
        }
        finally
        {
            if (File.Exists(installerPath))
                File.Delete(installerPath);
        }
    }

    private async Task Download(string url, string path)
    {
        try
        {
            await _fileDownloader.Download(url, path);
        }
        catch (StatusedHttpRequestException ex) when (ex.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
        {
            throw new AdobeReaderInstallException(ex.Message, AdobeReaderInstallErrorType.ProxyError);
        }
        catch (StatusedHttpRequestException ex)
        {
            throw new AdobeReaderInstallException(ex.Message, AdobeReaderInstallErrorType.ContentNotFound);
        }
        catch (HttpRequestException ex)
        {
            throw new AdobeReaderInstallException(ex.Message, AdobeReaderInstallErrorType.NetworkError);
        }
        catch (IOException ex) when (ex.HResult == unchecked((int)0x80070070) || ex.HResult == 28) // disk full: Windows, ENOSPC
        {
            throw new AdobeReaderInstallException(ex.Message, AdobeReaderInstallErrorType.NoDiskSpace);
        }
    }
}

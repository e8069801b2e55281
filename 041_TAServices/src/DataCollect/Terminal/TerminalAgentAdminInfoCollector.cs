/*
 * Saves the terminal agent's endpoint and connection pages from the master agent API into a
 * temporary folder, then zips that folder's files into a temporary file stream. The main archive
 * stores that stream as TA_Terminal_Admin_Data.zip. TryCollect calls GetTerminalAgentAdminInfo,
 * which writes each page through ProcessEntry. A null or empty folder path means nothing is
 * collected.
 */
using System.IO.Compression;
using Helpers.SystemInfo;
using MasterAgentIntegration.Interface;
using Microsoft.Extensions.Logging;
using TA.Constants.Ports;
using TA.Services.Interfaces.DataCollect;

namespace TA.Services.DataCollect.Terminal;

public class TerminalAgentAdminInfoCollector : ISpecificDataCollector
{
    private readonly ILogger<TerminalAgentAdminInfoCollector> _logger;
    private readonly IMasterAgentOperation _masterAgentOperation;
    
    public TerminalAgentAdminInfoCollector(ILogger<TerminalAgentAdminInfoCollector> logger,
        IMasterAgentOperation masterAgentOperation)
    {
        _logger = logger;
        _masterAgentOperation = masterAgentOperation;
    }

    public bool NeedCollect => true;
    public string OutputDirName => "Data";
    public string OutputFileName => "TA_Terminal_Admin_Data.zip";

    
    /// <summary>
    /// On any exception the temporary stream is disposed, which also deletes its file, and null is
    /// returned.
    /// </summary>
    public async Task<Stream?> TryCollect()
    {
        FileStream? fs = null;
        
        try
        {
            _logger.LogInformation("Начинаем сбор административной информации о терминальном ТА");

            var folderPath = await GetTerminalAgentAdminInfo();
            if (string.IsNullOrEmpty(folderPath))
            {
                _logger.LogWarning("Не удалось собрать административную информацию о терминальном ТА");
                return null;
            }
            
            _logger.LogInformation("Административная информация о Терминальном ТА собрана. Расположение: [" + folderPath + "]");
            
            // DeleteOnClose removes the temporary file when the stream is disposed, which
            // DataCollector does after building the archive. The caller therefore owns the file's
            // lifetime through the stream.
            fs = new FileStream(
                Path.GetTempFileName(),
                FileMode.Create,
                FileAccess.ReadWrite,
                FileShare.ReadWrite,
                4096,
                FileOptions.DeleteOnClose
            );
            // leaveOpen keeps the file stream usable after the inner archive is disposed.
            // Disposing the archive writes its central directory, so the stream is complete only
            // after this block ends.
            using (ZipArchive archive = new ZipArchive(fs, ZipArchiveMode.Create, leaveOpen: true))
            {
                var dirInfo = new DirectoryInfo(folderPath);
                if (dirInfo.Exists)
                {
                    // Only files directly in the folder are added, each under its bare name, so
                    // the inner zip has no subfolders.
                    var files = dirInfo.GetFiles();
                    foreach (var fileInfo in files)
                    {
                        archive.CreateEntryFromFile(fileInfo.FullName, fileInfo.Name);
                    }
                }
                else
                {
                    _logger.LogWarning("Административная информация о терминальном ТА не найдена");
                }
            }
            
            _logger.LogInformation("Административная информация о терминальном ТА успешно собрана");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка сбора административной информации о терминальном ТА");
            if (fs != null)
            {
                await fs.DisposeAsync();
            }
            return null;
        }

        return fs;
    }

    private async Task<string?> GetTerminalAgentAdminInfo()
    {
        _logger.LogInformation("Проверяем, запущен ли терминальный ТА");
        // When the ports are reported available, the agent is taken as not running and no
        // temporary folder is created.
        if (TcpPortHelper.CheckPortIsAvailable(TerminalDefaultPorts.DefaultHttpPort,
                TerminalDefaultPorts.DefaultHttpsPort))
        {
            _logger.LogWarning("Терминальный ТА не запущен. Сбор административной информации осуществляться не будет.");
            return null;
        }

        // GetTempFileName creates an empty file, and that name without its extension names a new
        // folder beside it. For example, Temp\tmpAB12.tmp leads to the folder Temp\tmpAB12\Data.
        var rootTempDirName = Path.GetTempFileName();
        var directoryName = Path.GetFileNameWithoutExtension(rootTempDirName);
        var tempDir = Path.Combine(Path.GetTempPath(), directoryName, "Data");
        Directory.CreateDirectory(tempDir);
        
        _logger.LogInformation("Обращаемся к API для получения информации об эндпоинтах");
        var endpointsData = await _masterAgentOperation.GetEndpoints();
        ProcessEntry(tempDir, endpointsData, "endpoints.html");

        _logger.LogInformation("Обращаемся к API для получения информации о подключениях");
        var connectionsData = await _masterAgentOperation.GetConnections();
        ProcessEntry(tempDir, connectionsData, "connections.html");

        return tempDir;
    }

    /// <summary>
    /// Missing data or a failed write is only logged. If one page cannot be saved, the other is
    /// still written and archived.
    /// </summary>
    private void ProcessEntry(string tempDir, string? data, string fileName)
    {
        if (string.IsNullOrEmpty(data))
        {
            _logger.LogWarning("Не удалось собрать данные.");
            return;
        }

        try
        {
            File.WriteAllText(Path.Combine(tempDir, fileName), data);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка при сохранении данных на диск.");
        }

    }
}

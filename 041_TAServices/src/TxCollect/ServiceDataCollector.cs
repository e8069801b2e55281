/*
 * Gathers the agent's diagnostic data and uploads it through a session opened with ITxCollector.
 * Collect builds the identifying CommonInfo and starts the session, which yields an
 * ITxSpecificCollector carrying a diagnostic number. It then sends configuration, certificates and
 * crypto storage, followed by log archives: current-version logs always, the latest old version's
 * logs on request, and terminal agent logs on Windows. Each log set is zipped by CreateLogsArchive
 * into a temporary file stream and sent as a SendFileInfo. Steps run in sequence, so most failures
 * stop the rest, while the terminal step handles its own errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Helpers.FileSystem;
using Helpers.SystemInfo;
using MasterAgentIntegration.Interface;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TA.Constants;
using TA.SW.Abstractions.Services.Common;
using TA.Services.DataCollect.Logs;
using TA.Services.Interfaces.DataCollect;
using TA.Services.Interfaces.Support;
using TA.Services.Interfaces.TxCollect;
using BelsaNia.Interfaces.SystemInfo;
using TxCollector.Desktop.Abstractions.Dto.Start;
using TxCollector.Desktop.Abstractions.Models.Default;
using TxCollector.Desktop.Abstractions.Services;

namespace TA.Services.TxCollect;

public class ServiceDataCollector : IServiceDataCollector
{
	private readonly ILogger<ServiceDataCollector> _logger;

	private readonly ITxCollector _txCollector;

	private readonly IIdSourceFileWorker _idSourceFileWorker;

	private readonly ICommonInfo _commonInfo;

	private readonly IVersionsAssistant _versionsAssistant;

	private readonly ISpecificDataCollector _terminalLogsCollector;

	private readonly IServiceProvider _serviceProvider;

	public ServiceDataCollector(ILogger<ServiceDataCollector> logger, ITxCollector txCollector, IIdSourceFileWorker idSourceFileWorker, ICommonInfo commonInfo, IVersionsAssistant versionsAssistant, IEnumerable<ISpecificDataCollector> specificDataCollectors, IServiceProvider serviceProvider)
	{
		_logger = logger;
		_txCollector = txCollector;
		_idSourceFileWorker = idSourceFileWorker;
		_commonInfo = commonInfo;
		_versionsAssistant = versionsAssistant;
		_serviceProvider = serviceProvider;
		// Picks the collector by its concrete type from the injected set. Infrastructure registers
		// TerminalLogsCollector only in DeployWindows, so on Linux this stays null and the
		// terminal step is skipped.
		_terminalLogsCollector = specificDataCollectors.OfType<TerminalLogsCollector>().FirstOrDefault();
	}

	/// <summary>
	/// Returns the diagnostic number of the session that received the data. Cancellation is
	/// rethrown without an error log; any other exception is logged and rethrown. A caller
	/// therefore gets either a number after the mandatory parts were sent, or an exception.
	/// collectOldLogs adds the old-version step.
	/// </summary>
	public async Task<string> Collect(bool collectOldLogs, CancellationToken cancellationToken)
	{
		_logger.LogInformation("\u041d\u0430\u0447\u0438\u043d\u0430\u0435\u043c \u043f\u0440\u043e\u0446\u0435\u0441\u0441 \u0441\u0431\u043e\u0440\u0430 \u0441\u043b\u0443\u0436\u0435\u0431\u043d\u044b\u0445 \u0434\u0430\u043d\u043d\u044b\u0445...");
		try
		{
			_logger.LogInformation("\u041f\u043e\u043b\u0443\u0447\u0430\u0435\u043c \u043e\u0431\u0449\u0443\u044e \u0438\u043d\u0444\u043e\u0440\u043c\u0430\u0446\u0438\u044e...");
			// SwId takes the Id from the home-directory record and falls back to the
			// version-directory value when that record or its Id is null.
			CommonInfo info = new CommonInfo
			{
				SwId = (_idSourceFileWorker.GetActualIdFromHomeDir()?.Id ?? _idSourceFileWorker.GetActualIdFromVersionDir()),
				ProductInfo = new ProductInfo
				{
					Name = Global.AgentAppName,
					Version = _commonInfo.CurrentVersion
				}
			};
			_logger.LogInformation("\u0413\u043e\u0442\u043e\u0432\u0438\u043c\u0441\u044f \u043a \u043e\u0442\u043f\u0440\u0430\u0432\u043a\u0435 \u0434\u0430\u043d\u043d\u044b\u0445...");
			// The returned collector carries the session's DiagNumber, which is used in the logs
			// and as the result; every Send call below goes through it.
			ITxSpecificCollector specificCollector = await _txCollector.Start(info, cancellationToken);
			_logger.LogInformation("\u0421\u043e\u0437\u0434\u0430\u043d \u0441\u0431\u043e\u0440\u0449\u0438\u043a \u0434\u0430\u043d\u043d\u044b\u0445 \u0434\u043b\u044f \u043d\u043e\u043c\u0435\u0440\u0430 \u0434\u0438\u0430\u0433\u043d\u043e\u0441\u0442\u0438\u043a\u0438 '" + specificCollector.DiagNumber + "'");
			_logger.LogInformation("\u041e\u0442\u043f\u0440\u0430\u0432\u043b\u044f\u0435\u043c \u0441\u043b\u0443\u0436\u0435\u0431\u043d\u044b\u0435 \u0434\u0430\u043d\u043d\u044b\u0435...");
			await specificCollector.SendPcConfiguration(cancellationToken);
			await specificCollector.SendSoftwareConfiguration(cancellationToken);
			await specificCollector.SendCerts(cancellationToken);
			await specificCollector.SendCryptoStorage(cancellationToken);
			// Sent after the configuration data. If the Log folder is missing or has no top-level
			// files this throws, ending Collect with an error even though the earlier data was
			// already sent.
			await CollectCurrentVersionLogs(specificCollector, cancellationToken);
			if (collectOldLogs)
			{
				await CollectOldVersionLogs(specificCollector, cancellationToken);
			}
			// Terminal logs need all three: a Windows host, a registered TerminalLogsCollector,
			// and its NeedCollect flag set.
			if (OsTypeHelper.IsWindows() && _terminalLogsCollector != null && _terminalLogsCollector.NeedCollect)
			{
				await CollectTerminalVersionLogs(specificCollector, cancellationToken);
			}
			_logger.LogInformation("\u0421\u0431\u043e\u0440 \u0434\u0430\u043d\u043d\u044b\u0445 \u0443\u0441\u043f\u0435\u0448\u043d\u043e \u0437\u0430\u0432\u0435\u0440\u0448\u0435\u043d. \u041d\u043e\u043c\u0435\u0440 \u0434\u0438\u0430\u0433\u043d\u043e\u0441\u0442\u0438\u043a\u0438 '" + specificCollector.DiagNumber + "'");
			return specificCollector.DiagNumber;
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception exception)
		{
			_logger.LogError(exception, "\u041e\u0448\u0438\u0431\u043a\u0430 \u043f\u0440\u0438 \u043e\u0442\u043f\u0440\u0430\u0432\u043a\u0438 \u0441\u043b\u0443\u0436\u0435\u0431\u043d\u044b\u0445 \u0434\u0430\u043d\u043d\u044b\u0445");
			throw;
		}
	}

	private async Task CollectCurrentVersionLogs(ITxSpecificCollector collector, CancellationToken cancellationToken)
	{
		string actualUsedVersion = _commonInfo.CurrentVersion;
		_logger.LogInformation("\u0421\u043e\u0431\u0438\u0440\u0430\u0435\u043c \u043e\u0441\u043d\u043e\u0432\u043d\u044b\u0435 \u043b\u043e\u0433\u0438 \u0442\u0435\u043a\u0443\u0449\u0435\u0439 \u0432\u0435\u0440\u0441\u0438\u0438 (" + actualUsedVersion + ")...");
		string logsDirPath = Path.Combine(_commonInfo.ExecutableFolder, "Log");
		if (!Directory.Exists(logsDirPath))
		{
			throw new DirectoryNotFoundException("\u041d\u0435 \u0443\u0434\u0430\u043b\u043e\u0441\u044c \u043d\u0430\u0439\u0442\u0438 \u0434\u0438\u0440\u0435\u043a\u0442\u043e\u0440\u0438\u044e \u0441 \u043b\u043e\u0433\u0430\u043c\u0438 \u0434\u043b\u044f \u0442\u0435\u043a\u0443\u0449\u0435\u0439 \u0432\u0435\u0440\u0441\u0438\u0438 \u0430\u0433\u0435\u043d\u0442\u0430 (" + actualUsedVersion + "). \u041f\u0443\u0442\u044c: '" + logsDirPath + "'");
		}
		// EnumerateFiles here looks only at the top level. A Log folder holding only subfolders,
		// such as RequestTrace, still counts as empty and throws.
		if (!Directory.EnumerateFiles(logsDirPath).Any())
		{
			throw new Exception("\u041d\u0435 \u0443\u0434\u0430\u043b\u043e\u0441\u044c \u043d\u0430\u0439\u0442\u0438 \u043b\u043e\u0433\u0438 \u0434\u043b\u044f \u0442\u0435\u043a\u0443\u0449\u0435\u0439 \u0432\u0435\u0440\u0441\u0438\u0438 \u0430\u0433\u0435\u043d\u0442\u0430 (" + actualUsedVersion + "). \u041f\u0443\u0442\u044c: '" + logsDirPath + "'");
		}
		using SendFileInfo mainLogsInfo = new SendFileInfo();
		// RequestTrace is left out of the main archive and sent on its own. For example,
		// Log/agent.log and Log/RequestTrace/r1.txt become BelsaNia.Log.zip holding agent.log and
		// RequestTrace.Log.zip holding r1.txt.
		mainLogsInfo.DataStream = CreateLogsArchive(logsDirPath, new string[1] { "RequestTrace" });
		mainLogsInfo.FileName = "BelsaNia.Log.zip";
		mainLogsInfo.Comment = "\u041e\u0441\u043d\u043e\u0432\u043d\u044b\u0435 \u043b\u043e\u0433\u0438 (\u0431\u0435\u0437 RequestTrace). \u0412\u0435\u0440\u0441\u0438\u044f \u0430\u0433\u0435\u043d\u0442\u0430: " + actualUsedVersion;
		await collector.SendFile(mainLogsInfo, cancellationToken);
		string requestTracePath = Path.Combine(logsDirPath, "RequestTrace");
		// This search is recursive, unlike the check on the main folder, so files found only in
		// nested folders under RequestTrace still trigger the upload.
		if (Directory.Exists(requestTracePath) && Directory.EnumerateFiles(requestTracePath, "*", SearchOption.AllDirectories).Any())
		{
			_logger.LogInformation("\u0421\u043e\u0431\u0438\u0440\u0430\u0435\u043c \u043b\u043e\u0433\u0438 RequestTrace \u0442\u0435\u043a\u0443\u0449\u0435\u0439 \u0432\u0435\u0440\u0441\u0438\u0438...");
			using SendFileInfo sendFileInfo = new SendFileInfo();
			sendFileInfo.DataStream = CreateLogsArchive(requestTracePath);
			sendFileInfo.FileName = "RequestTrace.Log.zip";
			sendFileInfo.Comment = "\u041b\u043e\u0433\u0438 RequestTrace. \u0412\u0435\u0440\u0441\u0438\u044f \u0430\u0433\u0435\u043d\u0442\u0430: " + actualUsedVersion;
			await collector.SendFile(sendFileInfo, cancellationToken);
		}
	}

	private async Task CollectOldVersionLogs(ITxSpecificCollector collector, CancellationToken cancellationToken)
	{
		string oldVersionPath = _versionsAssistant.GetLatestOldVersionPathWithLogs();
		// An empty result only logs a warning; missing old logs do not fail the collection.
		if (string.IsNullOrEmpty(oldVersionPath))
		{
			_logger.LogWarning("\u041d\u0435 \u0443\u0434\u0430\u043b\u043e\u0441\u044c \u043d\u0430\u0439\u0442\u0438 \u043b\u043e\u0433\u0438 \u0434\u043b\u044f \u0441\u0442\u0430\u0440\u044b\u0445 \u0432\u0435\u0440\u0441\u0438\u0439 \u0430\u0433\u0435\u043d\u0442\u0430, \u043f\u043e\u044d\u0442\u043e\u043c\u0443 \u043e\u043d\u0438 \u043d\u0435 \u0431\u0443\u0434\u0443\u0442 \u0441\u043e\u0431\u0440\u0430\u043d\u044b");
			return;
		}
		// The version label is the folder's last path segment. For example, a path ending in 1.4.0
		// gives 1.4.0 and the file name 1.4.0.Log.zip.
		string oldVersion = Path.GetFileName(oldVersionPath);
		_logger.LogInformation("\u0421\u043e\u0431\u0438\u0440\u0430\u0435\u043c \u043b\u043e\u0433\u0438 \u0441\u0442\u0430\u0440\u043e\u0439 \u0432\u0435\u0440\u0441\u0438\u0438 \u0430\u0433\u0435\u043d\u0442\u0430 (" + oldVersion + ")...");
		string oldLogsDirPath = Path.Combine(oldVersionPath, "Log");
		using SendFileInfo sendFileInfo = new SendFileInfo();
		// The whole old Log folder is archived with no exclusions, so any RequestTrace subfolder
		// goes into the same archive, filed under the Old subdirectory.
		sendFileInfo.DataStream = CreateLogsArchive(oldLogsDirPath);
		sendFileInfo.FileName = oldVersion + ".Log.zip";
		sendFileInfo.Comment = "\u0421\u0442\u0430\u0440\u044b\u0435 \u043b\u043e\u0433\u0438 (\u043f\u043e\u043b\u043d\u044b\u0435). \u0412\u0435\u0440\u0441\u0438\u044f \u0430\u0433\u0435\u043d\u0442\u0430: " + oldVersion;
		sendFileInfo.SubDirName = "Old";
		await collector.SendFile(sendFileInfo, cancellationToken);
	}

	private async Task CollectTerminalVersionLogs(ITxSpecificCollector collector, CancellationToken cancellationToken)
	{
		// Everything here, cancellation included, is caught and logged at information level, so
		// terminal logs never make Collect fail. If the token is cancelled during this step,
		// Collect still reports success.
		try
		{
			// Resolved before any collecting, so a missing IMasterAgentOperation registration ends
			// the step before any logs are gathered.
			IMasterAgentOperation terminalOps = _serviceProvider.GetRequiredService<IMasterAgentOperation>();
			_logger.LogInformation("\u0421\u043e\u0431\u0438\u0440\u0430\u0435\u043c \u043b\u043e\u0433\u0438 \u0442\u0435\u0440\u043c\u0438\u043d\u0430\u043b\u044c\u043d\u043e\u0433\u043e \u0430\u0433\u0435\u043d\u0442\u0430...");
			Stream dataStream = await _terminalLogsCollector.TryCollect();
			if (dataStream == null)
			{
				_logger.LogWarning("\u041d\u0435 \u0443\u0434\u0430\u043b\u043e\u0441\u044c \u0441\u043e\u0431\u0440\u0430\u0442\u044c \u043b\u043e\u0433\u0438 \u0442\u0435\u0440\u043c\u0438\u043d\u0430\u043b\u044c\u043d\u043e\u0433\u043e \u0430\u0433\u0435\u043d\u0442\u0430");
				return;
			}
			_logger.LogInformation("\u041f\u044b\u0442\u0430\u0435\u043c\u0441\u044f \u043f\u043e\u043b\u0443\u0447\u0438\u0442\u044c \u0432\u0435\u0440\u0441\u0438\u044e \u0442\u0435\u0440\u043c\u0438\u043d\u0430\u043b\u044c\u043d\u043e\u0433\u043e \u0430\u0433\u0435\u043d\u0442\u0430...");
			// The version is fetched after the logs are collected and only labels the upload's
			// comment.
			string version = await terminalOps.GetMasterAgentVersion();
			_logger.LogInformation("\u0412\u0435\u0440\u0441\u0438\u044f \u0442\u0435\u0440\u043c\u0438\u043d\u0430\u043b\u044c\u043d\u043e\u0433\u043e \u0430\u0433\u0435\u043d\u0442\u0430 \u0443\u0441\u043f\u0435\u0448\u043d\u043e \u043f\u043e\u043b\u0443\u0447\u0435\u043d\u0430: " + version);
			using SendFileInfo sendFileInfo = new SendFileInfo();
			sendFileInfo.DataStream = dataStream;
			sendFileInfo.FileName = _terminalLogsCollector.OutputFileName;
			sendFileInfo.Comment = "\u041c\u0430\u0441\u0442\u0435\u0440 \u043b\u043e\u0433\u0438. \u0412\u0435\u0440\u0441\u0438\u044f \u0430\u0433\u0435\u043d\u0442\u0430: " + version;
			sendFileInfo.SubDirName = "Terminal";
			await collector.SendFile(sendFileInfo, cancellationToken);
		}
		catch (Exception ex)
		{
			_logger.LogInformation(ex, "\u041d\u0435 \u0443\u0434\u0430\u043b\u043e\u0441\u044c \u0441\u043e\u0431\u0440\u0430\u0442\u044c \u0438\u043d\u0444\u043e\u0440\u043c\u0430\u0446\u0438\u044e \u043e \u0442\u0435\u0440\u043c\u0438\u043d\u0430\u043b\u044c\u043d\u043e\u043c \u0422\u0410");
		}
	}

	/// <summary>
	/// Builds a zip of dirPath, minus any subfolders named in excludeSubDirNames, inside a
	/// temporary file and returns the open stream. The caller owns that stream, and DeleteOnClose
	/// removes the temporary file from disk once the stream is closed.
	/// </summary>
	private static Stream CreateLogsArchive(string dirPath, string[] excludeSubDirNames = null)
	{
		string tempFileName = Path.GetTempFileName();
		// GetTempFileName creates an empty file with a unique name. FileMode.Create reopens it
		// truncated, and FileShare.None keeps other handles out while it is open.
		FileStream stream = new FileStream(tempFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
		// Disposing the archive writes the zip's central directory, so the archive must be closed
		// before the stream is returned. leaveOpen keeps the file stream alive after that
		// disposal.
		using (ZipArchive ziparchive = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
		{
			ziparchive.CreateEntryFromDirectory(new DirectoryInfo(dirPath), string.Empty, excludeSubDirNames);
		}
		return stream;
	}
}

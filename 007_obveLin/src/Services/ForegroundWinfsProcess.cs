using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using obveLin.Util;
using DynamicData;
using Microsoft.Extensions.Logging;

namespace obveLin.Services;

/// <summary>
/// Configuration controlling the winfs engine. The gui might have other configuration for this.
/// </summary>
public class WinfsProcessConfig
{
	/// <summary>
	/// Whether to run winfs single-threaded
	/// </summary>
	public bool RunSingleThreaded { get; init; }

	/// <summary>
	/// Whether to write debug logs for file system ops.
	/// </summary>
	public bool FilesystemLogging { get; init; }

	/// <summary>
	/// whether to mount read-only
	/// </summary>
	public bool IsReadOnly { get; init; }

	/// <summary>
	/// Whether to mount as a network file system instead of direct.
	/// </summary>
	public bool MountAsNetwork { get; init; }
}

/// <summary>
///  This executes winfs so it runs in the foreground and produces appropriate events.
/// </summary>
public class ForegroundWinfsProcess : ForegroundProcess
{
	private const int WaitForExitTimeoutMs = 60000;

	/// <summary>
	/// Mark if an app closing or unmount sequence has been requested.  This is set externally to this process.
	/// </summary>
	public bool UnmountOrExitRequested { get; set; }

	private static ProcessStartInfo AppendToStartInfo(
		ProcessStartInfo startInfo,
		string absoluteMountPath,
		string cloudRoot,
		WinfsProcessConfig config
	)
	{
		if (config.RunSingleThreaded)
		{
			startInfo.ArgumentList.Add("-s");
		}

		if (config.FilesystemLogging)
		{
			// AddRange comes from DynamicData's IList extension, which is why that namespace is
			// imported.
			startInfo.ArgumentList.AddRange(["-d", "F"]);
		}

		if (config.IsReadOnly)
		{
			startInfo.ArgumentList.Add("-z");
		}

		if (config.MountAsNetwork)
		{
			startInfo.ArgumentList.AddRange(["-u", "\\objectmount\\mount"]);
		}

		// The mount and cloud path arguments always come last, after the optional flags.
		startInfo.ArgumentList.AddRange([
			"-p", cloudRoot.TrimEnd('/'),
			"-m", absoluteMountPath.TrimEnd('\\').TrimEnd('/')
		]);

		startInfo.WorkingDirectory = Locations.LocalApplicationStorage;

		return startInfo;
	}

	public ForegroundWinfsProcess(
		ProcessStartInfo startInfo,
		string absoluteMountPath,
		string cloudRoot,
		WinfsProcessConfig config,
		CancellationToken cancellationToken,
		DataReceivedEventHandler? dataStdoutHandler = null,
		DataReceivedEventHandler? stderrHandler = null,
		EventHandler? deathHandler = null
	) : base("WINFS", AppendToStartInfo(startInfo, absoluteMountPath, cloudRoot, config), cancellationToken, dataStdoutHandler, stderrHandler, deathHandler,
		errorLinePredicate: IsNoteworthyErrorLine)
	{
	}

	/// <summary>
	/// Predicate for the winfs stderr stream: only lines that point to genuine startup breakage
	/// are worth capturing.
	/// </summary>
	private static bool IsNoteworthyErrorLine(string line)
	{
		// The comparison here is case-sensitive and ordinal, unlike the SMB predicate.
		return line.Contains("unknown option")
			|| line.Contains("failed to exec mount program");
	}

	/// <summary>
	/// Wait for winfs to exit AFTER calling Stop. Not normally called, as ForegroundProcess already
	/// monitors for exit in the background and handles exit cases.  This exists to handle situations
	/// where a caller wants to wait for unmount after a Stop call.
	/// </summary>
	/// <returns>True if we know the winfs process exited, otherwise false</returns>
	public bool WaitForExit()
	{
		Process? ourProcess = BaseProcess;
		if (ourProcess == null)
		{
			// A null process, whether never started or cleared after a stop during startup, gives
			// false rather than true.
			return false;
		}
		try
		{
			// Can block the caller for up to 60 s.
			if (!ourProcess.WaitForExit(WaitForExitTimeoutMs))
			{
				Logger.Log($"WinFS process did not exit within {WaitForExitTimeoutMs / 1000}s timeout",
					LogLevel.Warning, "GUI");
				return false;
			}
			return true;
		}
		catch (InvalidOperationException)
		{
			// Already exited before we got here
			return false;
		}
	}
}

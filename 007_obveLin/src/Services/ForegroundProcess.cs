using System;
using System.Diagnostics;
using System.Threading;
using obveLin.Util;
using Microsoft.Extensions.Logging;

namespace obveLin.Services;

/// <summary>
/// Aid in running mount processes in the foreground.
/// </summary>
public class ForegroundProcess : IDisposable
{
	private readonly string logTag;

	public Process? BaseProcess;
	private ProcessStartInfo startInfo { get; }
	private readonly CancellationToken cancellationToken;

	private readonly DataReceivedEventHandler? userStdoutHandler;
	private readonly DataReceivedEventHandler? userStderrHandler;
	private readonly EventHandler? userDeathHandler;

	/// <summary>
	/// Optional content filter for stderr lines. The first stderr line it accepts is kept in
	/// <see cref="CapturedError"/>. Returns true to mean "interesting line".
	/// </summary>
	private readonly Predicate<string>? errorLinePredicate;

	/// <summary>
	/// Set when <see cref="Stop"/> is first called, so a stop requested during startup is noticed
	/// and repeated Stop calls return early. Atomic so concurrent Stop calls don't race.
	/// </summary>
	private int _stopRequested;

	/// <summary>
	/// Explicit flag: true once any <see cref="Stop"/> call has been issued (or set through
	/// <see cref="ExpectedExit"/>). Separate from <see cref="_stopRequested"/> (which is the
	/// idempotency guard) because Stop may return early without ever actually stopping and we
	/// still need "expected" semantics for death reporting.
	/// </summary>
	private volatile bool _expectedExit;

	public bool ExpectedExit
	{
		get => _expectedExit;
		set => _expectedExit = value;
	}

	/// <summary>
	/// First line printed to stderr by the child process that was accepted by the error line
	/// predicate, if any.
	/// </summary>
	public string? CapturedError { get; private set; }

	/// <summary>
	/// Fired when BaseProcess has exited. Consumers should unsubscribe before disposal.
	/// </summary>
	public event EventHandler<ProcessExitedEventArgs>? ProcessExited;

	/// <summary>
	/// Protected constructor so subclasses (WINFS, SMB) can dictate how argument handling
	/// works (as the constructor must end up adding arguments to startInfo.ArgumentList).
	/// </summary>
	/// <param name="logTag">Short tag used for log lines originating from this process's streams (e.g. "WINFS").</param>
	/// <param name="startInfo">
	/// Fully built startInfo with any arguments already in the ArgumentList. Redirect flags
	/// are overridden to mandatory-on here so the death/log handlers and Stop path work.
	/// </param>
	/// <param name="cancellationToken">
	/// Registers a callback that behaves like calling <see cref="Stop"/>.
	/// If this is already cancelled, we throw before starting the process.
	/// If you cancel this token, this object is no longer valid and you should let it garbage collect.
	/// </param>
	/// <param name="dataStdoutHandler">Optional user callback fired for every stdout line.</param>
	/// <param name="stderrHandler">Optional user callback fired for every stderr line.</param>
	/// <param name="deathHandler">Optional user callback fired after the process has exited.</param>
	/// <param name="errorLinePredicate">
	/// Optional filter: when set, the first stderr line matching it is retained as
	/// <see cref="CapturedError"/>.
	/// </param>
	/// <exception cref="OperationCanceledException">
	/// If the process isn't valid (i.e. cancellationToken is already cancelled)
	/// </exception>
	protected ForegroundProcess(
		string logTag,
		ProcessStartInfo startInfo,
		CancellationToken cancellationToken,
		DataReceivedEventHandler? dataStdoutHandler = null,
		DataReceivedEventHandler? stderrHandler = null,
		EventHandler? deathHandler = null,
		Predicate<string>? errorLinePredicate = null
	)
	{
		this.logTag = logTag;
		this.cancellationToken = cancellationToken;
		if (this.cancellationToken.IsCancellationRequested)
		{
			throw new OperationCanceledException($"{GetType()} cancellation already requested, not starting");
		}

		// The callback only calls Stop, so a cancel that races the startup is caught by the
		// _stopRequested re-check after Start; no lock is needed here.
		this.cancellationToken.Register(() => Stop());

		// The caller's ProcessStartInfo is changed in place, not copied, so its redirect and
		// window flags stay overwritten after this returns.
		this.startInfo = startInfo;
		// Both streams must be redirected, or BeginOutputReadLine and BeginErrorReadLine throw and
		// no line reaches the log or the error predicate.
		this.startInfo.RedirectStandardOutput = true;
		this.startInfo.RedirectStandardError = true;
		this.startInfo.RedirectStandardInput = false;
		this.startInfo.CreateNoWindow = true;

		userStdoutHandler = dataStdoutHandler;
		userStderrHandler = stderrHandler;
		userDeathHandler = deathHandler;
		this.errorLinePredicate = errorLinePredicate;

		// Runs last, after every handler field is set, because the subscriptions made in
		// startProcess read those fields.
		startProcess();
	}

	/// <summary>
	/// Start the process. Called exactly once from the constructor.
	/// </summary>
	private void startProcess()
	{
		Logger.Log($"Starting {startInfo.FileName} {String.Join(" ", startInfo.ArgumentList)}",
			LogLevel.Debug,
			"GUI");

		// Published before Start so that an overridden Subscribe method, or a Stop on another
		// thread, already sees the process.
		var proc = new Process() { StartInfo = startInfo };
		BaseProcess = proc;

		try
		{
			// Without this, Exited never fires and the death handlers would never run.
			proc.EnableRaisingEvents = true;

			// Handlers are attached before Start so an early exit or early output can't be missed.
			SubscribeLogHandlers();
			SubscribeDeathHandlers();

			proc.Start();

			// If Stop() was called on another thread while Start() was still building up, it will
			// have returned without stopping anything. Re-check here so the caller doesn't end up
			// owning a live process that their token already cancelled.
			if (Interlocked.CompareExchange(ref _stopRequested, 1, 1) == 1)
			{
				Logger.Log($"Stop was requested during startup of {startInfo.FileName}, terminating.",
					LogLevel.Information, "GUI");
				// Kill may throw if the process has already gone; that counts as stopped, so the
				// error is dropped.
				try { proc.Kill(); } catch (Exception) { }
				BaseProcess = null;
				proc.Dispose();
				return;
			}

			// Emits events on other threads but doesn't do the wait.
			proc.BeginOutputReadLine();
			// Skipped on the stop-during-startup path, so a disposed process never has a reader
			// started on it.
			proc.BeginErrorReadLine();
		}
		catch (Exception ex)
		{
			Logger.Log($"Failed to start {startInfo.FileName}: {ex.Message}", LogLevel.Error, "GUI");
			// Cleared before the rethrow so HasExited reports true and Id reports 0 for a failed
			// start.
			BaseProcess = null;
			proc.Dispose();
			throw;
		}
	}

	/// <summary>
	/// Stop the running process. Only the first call has any effect.
	/// </summary>
	public void Stop()
	{
		// Set the stop flag first so the death handler can recognise this exit as expected,
		// even if the cancellation token (which normally sets it) is somehow delayed.
		if (Interlocked.CompareExchange(ref _stopRequested, 1, 0) != 0)
		{
			Logger.Log($"Stop already in progress on {GetType()}", LogLevel.Debug, "GUI");
			return;
		}
		// Set only after the first call wins the exchange; a later call that returns early leaves
		// it unchanged.
		_expectedExit = true;
		Logger.Log($"Stop called on {GetType()}", LogLevel.Information, "GUI");

		// Read once into a local so a concurrent null assignment in startProcess can't cause a
		// null dereference partway through.
		Process? process = BaseProcess;
		if (process == null)
		{
			Logger.Log("BaseProcess already null", LogLevel.Debug, "GUI");
			return;
		}

		string pid = "??";
		try
		{
			// Id throws InvalidOperationException if the process never started; that case returns
			// without trying to kill.
			if (process.Id > 0)
			{
				pid = $" (PID {process.Id})";
			}
		}
		catch (InvalidOperationException ex)
		{
			// Don't bother trying to kill a process we don't know about
			Logger.Log($"Failed to get PID of {startInfo.FileName}: {ex.Message}", LogLevel.Warning, "GUI");
			return;
		}


		if (process.HasExited)
		{
			Logger.Log($"{GetType()} {pid} already exited", LogLevel.Information, "GUI");
			return;
		}
		try
		{
			Logger.Log($"Attempting to gracefully exit {startInfo.FileName}.{pid} with a 2s timeout", LogLevel.Trace, "GUI");
			// The graceful step gets 2000 ms; if the process outlives it, Kill follows with up to
			// 60000 ms more, so Stop can block for about 62 s in the worst case.
			MacHelper.LibcKill(process, 2);

			if (process.WaitForExit(2000))
			{
				return;
			}
			Logger.Log($"Failed to gracefully exit {startInfo.FileName}.{pid}, killing it with a 60s timeout", LogLevel.Warning, "GUI");
			process.Kill();
			if (process.WaitForExit(60000))
			{
				return;
			}
			Logger.Log($"Failed to kill {startInfo.FileName}.{pid} after 60s", LogLevel.Error, "GUI");
		}
		catch (InvalidOperationException)
		{
			// HasExited, WaitForExit or Kill throw this when the process ends or is released
			// during the sequence.
			Logger.Log($"{startInfo.FileName}{pid} exited before termination completed", LogLevel.Information, "GUI");
		}
	}

	public bool HasExited()
	{
		if (BaseProcess == null)
		{
			return true;
		}
		try
		{
			return BaseProcess.HasExited;
		}
		catch (Exception e)
		{
			// In case this gets invoked from outside Exit, ignore the death condition
			Logger.Log($"Couldn't retrieve process status: {e.Message}", LogLevel.Warning, "GUI");
			// Any failure to read the state counts as exited, so callers never wait on a process
			// they can't query.
			return true;
		}
	}

	public int Id()
	{
		if (BaseProcess == null)
		{
			return 0;
		}
		try
		{
			return BaseProcess.Id;
		}
		catch (Exception e)
		{
			// In case this gets invoked from outside Exit, ignore
			Logger.Log($"Couldn't retrieve PID: {e.Message}", LogLevel.Warning, "GUI");
			// Zero means no known PID, the same as when no process exists.
			return 0;
		}
	}

	/// <summary>
	/// Handler for Info-level log lines from the process.
	/// </summary>
#pragma warning disable CA1822
	private void infoLogOutputHandler(object sendingProcess, DataReceivedEventArgs e)
#pragma warning restore
	{
		// A null Data marks the end of the stream; it and blank lines are not logged.
		if (String.IsNullOrEmpty(e.Data))
		{
			return;
		}

		Logger.Log(e.Data,
			LogLevel.Information,
			logTag
		);
	}

	/// <summary>
	/// Handler for Warning-level log lines from the process. Also keeps the first line
	/// accepted by the error line predicate in <see cref="CapturedError"/>.
	/// </summary>
#pragma warning disable CA1822
	private void warningLogOutputHandler(object sendingProcess, DataReceivedEventArgs e)
#pragma warning restore
	{
		if (String.IsNullOrEmpty(e.Data))
		{
			return;
		}

		Logger.Log(e.Data,
			LogLevel.Warning,
			logTag
		);

		// Only the first accepted line is kept; the check is not atomic, so if two stderr events
		// run at once the later write would win.
		if (CapturedError == null && errorLinePredicate != null)
		{
			// Trailing whitespace is trimmed before the predicate runs, and the trimmed text is
			// what gets stored.
			string trimmed = e.Data.TrimEnd();
			if (errorLinePredicate(trimmed))
			{
				CapturedError = trimmed;
			}
		}
	}

	/// <summary>
	/// Allow this class or any further-derived class to subscribe to log lines.
	/// </summary>
	protected virtual void SubscribeLogHandlers()
	{
		if (BaseProcess == null)
		{
			return;
		}

		// User-provided hooks run first (if set)
		BaseProcess.OutputDataReceived += userStdoutHandler;
		BaseProcess.ErrorDataReceived += userStderrHandler;

		// Always log output from the process with a few events:
		BaseProcess.OutputDataReceived += this.infoLogOutputHandler;
		BaseProcess.ErrorDataReceived += this.warningLogOutputHandler;
	}

	/// <summary>
	/// Counterpart to the above.
	/// </summary>
	protected virtual void UnsubLogHandlers()
	{
		if (BaseProcess == null)
		{
			return;
		}

		// User-provided hooks first, in case we want to finish up.
		BaseProcess.OutputDataReceived -= userStdoutHandler;
		BaseProcess.ErrorDataReceived -= userStderrHandler;

		// Clean up
		BaseProcess.OutputDataReceived -= this.infoLogOutputHandler;
		BaseProcess.ErrorDataReceived -= this.warningLogOutputHandler;
	}

	protected virtual void SubscribeDeathHandlers()
	{
		if (BaseProcess == null)
		{
			return;
		}

		// user-provided handlers run first (if set)
		BaseProcess.Exited += userDeathHandler;
		// This must come before unsubLoggersDeathHandler, because the WaitForExit inside it drains
		// the remaining output while the log handlers are still attached.
		BaseProcess.Exited += logDeathHandler;

		// cleanup happens last
		BaseProcess.Exited += unsubLoggersDeathHandler;
	}

	protected virtual void UnsubDeathHandlers()
	{
		if (BaseProcess == null)
		{
			return;
		}

		// clean up death handlers. Note registration order is guaranteed, reverse order works
		// just fine to remove.
		BaseProcess.Exited -= unsubLoggersDeathHandler;
		BaseProcess.Exited -= logDeathHandler;

		// user handlers last
		BaseProcess.Exited -= userDeathHandler;
	}

#pragma warning disable CA1822
	private void unsubLoggersDeathHandler(object sender, EventArgs _)
#pragma warning restore
	{
		if (sender is not Process process)
		{
			// ignore
			return;
		}

		// Detaching here lets late output after an exit skip the logger and predicate, and breaks
		// the process's references to this object.
		UnsubLogHandlers();
	}

#pragma warning disable CA1822
	private void logDeathHandler(object sender, EventArgs _)
#pragma warning restore
	{
		if (sender is not Process deadProcess)
		{
			// ignore
			return;
		}

		// Ensure the process has actually finished (and flushed its stdout/stderr).
		try { deadProcess.WaitForExit(); } catch (Exception ex)
		{
			Logger.Log($"WaitForExit in death handler threw: {ex.Message}", LogLevel.Debug, "GUI");
		}

		// Unexpected = we were never cancelled, and no Stop() call was ever issued on us.
		bool wasUnexpected = !cancellationToken.IsCancellationRequested && !_expectedExit;

		string pid = "??";
		// Stays 0 when the PID can't be read, which matches what Id() returns.
		int exitedPid = 0;
		try
		{
			if (deadProcess.Id > 0)
			{
				exitedPid = deadProcess.Id;
				pid = exitedPid.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		catch (Exception ex)
		{
			Logger.Log($"Failed to retrieve process ID after exit: {ex.Message}", LogLevel.Warning, "GUI");
		}

		Logger.Log($"{startInfo.FileName} (PID {pid}){(wasUnexpected ? " unexpectedly" : " ")} exited.",
			wasUnexpected ? LogLevel.Warning : LogLevel.Debug,
			"GUI"
		);

		// Raised on the thread that runs Exited; subscribers must marshal to the UI thread
		// themselves.
		ProcessExited?.Invoke(this, new ProcessExitedEventArgs(wasUnexpected, exitedPid, startInfo.FileName));
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposed) return;

		if (disposing)
		{
			// Death handlers are removed before Stop so that the kill done during disposal doesn't
			// report an exit to listeners that are going away.
			UnsubDeathHandlers(); // log handlers cleaned up within the death handler
			if (!cancellationToken.IsCancellationRequested)
			{
				// Subclass not behaving. If expected exit we can ignore (don't need an extra Stop call
				// from within death handler), if not expected we need to make sure to clean up.
				if (!this.ExpectedExit)
				{
					Logger.Log($"{GetType()} was not cancelled before destruction.",
						LogLevel.Information,
						"GUI");
				}

				// Safe to call if Stop already ran: the _stopRequested guard makes it return
				// early.
				Stop();
			}

			// Any leftover log handlers are dropped together with the disposed Process.
			BaseProcess?.Dispose();

			disposed = true;
		}
	}

	private bool disposed;
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}

/// <summary>
/// Event args for when a foreground process exits.
/// </summary>
public class ProcessExitedEventArgs : EventArgs
{
	/// <summary>
	/// True if the process exited unexpectedly (unmount/exit not requested).
	/// </summary>
	public bool WasUnexpected { get; }

	/// <summary>
	/// The OS process ID of the dead process.
	/// </summary>
	public int ProcessId { get; }

	/// <summary>
	/// File name the dead process was started from.
	/// </summary>
	public string ProcessName { get; }

	public ProcessExitedEventArgs(bool wasUnexpected, int processId, string processName)
	{
		WasUnexpected = wasUnexpected;
		ProcessId = processId;
		ProcessName = processName;
	}
}

/// <summary>
/// Subclass that handles the smbd -F use case
/// </summary>
public class ForegroundSmbProcess : ForegroundProcess
{
	/// <summary>
	/// Append the config argument to the start info. Note we must do this before passing start info to the base
	/// constructor, to make sure the log handlers are set up right. But passing the config path into the base constructor
	/// kind of makes it so we need to call this constructor even if we wouldn't otherwise need to pass the config path
	/// around in the GUI.
	/// </summary>
	private static ProcessStartInfo AppendToStartInfo(ProcessStartInfo startInfo, string configPath)
	{
		// Added after any arguments the caller already put in the list, so --config comes last.
		startInfo.ArgumentList.Add("--config");
		startInfo.ArgumentList.Add(configPath);
		// Overrides whatever working directory the caller set.
		startInfo.WorkingDirectory = Locations.LocalApplicationStorage;
		return startInfo;
	}

	/// <summary>
	/// Note: if the cancellationToken has already been cancelled, this will throw an OperationCanceledException
	/// as soon as possible. Similarly if this token is cancelled the object is no longer valid. Allow the object
	/// to be garbage-collected after its cancellation token is cancelled.
	/// </summary>
	public ForegroundSmbProcess(ProcessStartInfo startInfo, string configPath, CancellationToken cancellationToken,
		string logTag = "SMB"
	) : base(logTag, AppendToStartInfo(startInfo, configPath), cancellationToken,
		errorLinePredicate: IsNoteworthyErrorLine)
	{
	}

	/// <summary>
	/// Predicate for the SMB stderr stream: lines mentioning an error or a failure are worth capturing.
	/// </summary>
	private static bool IsNoteworthyErrorLine(string line)
	{
		// Matching ignores case, so "Error" and "FAILED" also count.
		return line.Contains("error", StringComparison.OrdinalIgnoreCase)
			|| line.Contains("failed", StringComparison.OrdinalIgnoreCase);
	}
}

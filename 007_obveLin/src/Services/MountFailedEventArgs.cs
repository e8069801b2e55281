using System;

namespace obveLin.Services;

/// <summary>
/// Event args for when a mount has failed or its process has gone away.
/// </summary>
public class MountFailedEventArgs : EventArgs
{
	/// <summary>
	/// Local path of the affected mount.
	/// </summary>
	public string MountPath { get; }

	/// <summary>
	/// The OS process ID of the mount process.
	/// </summary>
	public int ProcessId { get; }

	/// <summary>
	/// Optional explanation of the failure.
	/// </summary>
	public string? Reason { get; }

	/// <summary>
	/// processId is 0 when the PID couldn't be read, as in ProcessExitedEventArgs.
	/// </summary>
	public MountFailedEventArgs(string mountPath, int processId, string? reason = null)
	{
		MountPath = mountPath;
		ProcessId = processId;
		Reason = reason;
	}
}

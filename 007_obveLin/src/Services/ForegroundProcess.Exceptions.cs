using System;

namespace obveLin.Services;
#pragma warning disable CA1032 // don't need the standard constructors for these

public class ExpiredLicenseException : Exception
{
	public ExpiredLicenseException(
		string message = "This license has expired. Please activate a new valid license. Contact support if you need assistance.")
		: base(message)
	{ }
}

public class InvalidLicenseException : Exception
{
	public InvalidLicenseException(
		string message = "Invalid License key. Please check the license key and try again.")
		: base(message)
	{ }
}

public class NoLicenseException : Exception
{
	public NoLicenseException(String message)
		: base(message)
	{ }
}

public class MountNotExistException : Exception
{
	public MountNotExistException(string s)
		: base(s)
	{ }
}

public class MountDirectoryNotEmptyException : Exception
{
	public MountDirectoryNotEmptyException(String s)
		: base(s)
	{ }
}

public class MountInvalidAbsolutePath : Exception
{
	public MountInvalidAbsolutePath(String s)
		: base(s)
	{ }
}

public class MultiMountUnsupportedException : Exception
{
	public MultiMountUnsupportedException(String s)
		: base(s)
	{ }
}

public class MissingMacfuseInstallationException : Exception
{
	public MissingMacfuseInstallationException(String locationChecked)
		: base("Could not find macFUSE installation at " + locationChecked +
						"\n\nPlease check that you have done all steps of the install process, including" +
						"\nany reboots and security changes.")
	{ }
}

/// <summary>
/// Thrown when the preflight check finds that the requested cloud path doesn't exist.
/// </summary>
public class CloudPathNotFoundException : Exception
{
	public CloudPathNotFoundException(string cloudPath)
		: base("Cloud path \"" + cloudPath + "\" does not exist.\n\nPlease check that the bucket and folder path are correct.")
	{ }
}

/// <summary>
/// Thrown when the preflight check finds the path exists but isn't a directory.
/// </summary>
public class CloudPathNotDirectoryException : Exception
{
	public CloudPathNotDirectoryException(string cloudPath)
		: base("Cloud path \"" + cloudPath + "\" is not a directory.\n\nPlease check that the path points to a valid folder.")
	{ }
}

/// <summary>
/// Thrown when the preflight check is denied access to the path (bad credentials, or the
/// key lacks list permission for that bucket/prefix).
/// </summary>
public class CloudPathAccessDeniedException : Exception
{
	public CloudPathAccessDeniedException(string cloudPath)
		: base("Access to cloud path \"" + cloudPath + "\" was denied.\n\nPlease check that the credentials for this bucket are valid and allow listing it.")
	{ }
}

/// <summary>
/// Thrown when the license check for the bucket of a cloud path fails.
/// </summary>
public class CloudPathLicenseException : Exception
{
	public CloudPathLicenseException(string cloudPath)
		: base("Cloud path \"" + cloudPath + "\" can't be mounted: the license check for its bucket failed." +
						"\n\nA Talnelin bucket needs an Object Mount license for the bucket, or a Global License; other storage " +
						"needs a Global License. Please contact support if you expected this bucket to be licensed.")
	{ }
}

/// <summary>
/// The preflight check couldn't run at all; carries the first line of the stderr it produced.
/// When the stderr mentions libfuse, the message says to install macFUSE or turn on SMB instead.
/// </summary>
public class CloudPathCheckFailedToRunException : Exception
{
	public CloudPathCheckFailedToRunException(String exeName, int exitCode, String stderr)
		: base($"Object Mount couldn't run {exeName} (exit code {exitCode})." +
			(stderr.Trim().Length > 0 ? "\n\n" + stderr.Trim().Split('\n')[0].Trim() : "") +
			(stderr.Contains("libfuse", StringComparison.Ordinal)
				? "\n\nmacFUSE isn't installed or can't be loaded. Install macFUSE, or turn on \"Use SMB instead of MacFUSE\" in the settings."
				: ""))
	{ }
}

public class IncompatibleMacfuseVersionException : Exception
{
	public IncompatibleMacfuseVersionException(string message)
		: base(message)
	{
	}
}

/// <summary>
/// Thrown on macOS when the filesystem's fixed mount point (/Volumes/&lt;mount name&gt;) already
/// exists -- typically a leftover from a previous mount. Such a directory is owned by root, so the
/// app can't remove it automatically; the message gives the command for the user instead.
/// </summary>
public class VolumesPathTakenException : Exception
{
	public VolumesPathTakenException(string mountName, string mountPath, bool leftoverDirectory = false)
		: base(leftoverDirectory
			? $"Couldn't mount \"{mountName}\": {mountPath} already exists, probably left behind by an earlier mount. " +
				$"/Volumes belongs to root, so remove it in Terminal with: sudo rmdir \"{mountPath}\" " +
				$"(if that fails, run sudo umount \"{mountPath}\" first). Or rename the mount."
			: $"Couldn't mount \"{mountName}\": {mountPath} already exists. Rename the mount or remove the existing item.")
	{
	}
}

/// <summary>
/// Exception for errors within the actual mount process. This doesn't include
/// errors in the GUI, or settings problems.
/// </summary>
public class MountProcessDiedException : Exception
{
	public MountProcessDiedException(string message) : base(message)
	{
	}
}

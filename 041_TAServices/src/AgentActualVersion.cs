/*
 * Works out, once per process, the version string and the protocol number the agent reports. The
 * static constructor fills both properties. Version comes from CollectVersion, which normally
 * prefers the executable's product version over a version.json file, and reads the file first when
 * a flag file sits beside the assembly. ProtocolVersion starts at 6 and can be overridden from the
 * command line. A failure while finding the version is logged and turned into "1.0" instead of
 * escaping.
 */
using System;
using System.Diagnostics;
using System.IO;
using Helpers.FileSystem;
using Helpers.Serializations;
using NLog;
using TA.Constants;
using BelsaNia.Interfaces.Exceptions.StartException;
using Updater.Interfaces;

namespace TA.Services;

public static class AgentActualVersion
{
	private static string _versionFileName = "version.json";

	public static int ProtocolVersion { get; }

	public static string Version { get; }

	static AgentActualVersion()
	{
		Version = CollectVersion();
		ProtocolVersion = 6;
		if (0 == Environment.GetCommandLineArgs().Length)
		{
			return;
		}
		string[] commandLineArgs = Environment.GetCommandLineArgs();
		foreach (string commandLineArg in commandLineArgs)
		{
			// Only arguments of the exact form name=value count. For example,
			// "--protocolVersion=7" splits into two parts and sets 7, while "a=b=c" gives three
			// parts and is ignored. The name test is a case-insensitive substring match, and later
			// matches overwrite earlier ones. A non-numeric value makes int.Parse throw inside the
			// type initializer.
			string[] nameAndValue = commandLineArg.Split('=');
			if (nameAndValue.Length == 2 && nameAndValue[0].Contains("protocolVersion", StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(nameAndValue[1]))
			{
				ProtocolVersion = int.Parse(nameAndValue[1]);
			}
		}
	}

	private static string CollectVersion()
	{
		try
		{
			// Errors on the flag-file path are swallowed, so the process-based lookup still runs
			// when version.json is missing or unreadable.
			try
			{
				if (File.Exists(Path.Combine(ApplicationAssemblyPath.AssemblyDirectory, FileFlagsName.UseVersionFromJson)))
				{
					LogManager.GetCurrentClassLogger().Info("\u041f\u043e\u043b\u0443\u0447\u0435\u043d\u0438\u0435 \u0432\u0435\u0440\u0441\u0438\u0438 \u0444\u0430\u0439\u043b\u0430 \u0431\u0443\u0434\u0435\u0442 \u0441\u0434\u0435\u043b\u0430\u043d\u043e \u0438\u0437 \u0444\u0430\u0439\u043b\u0430 [" + _versionFileName + "]");
					return GetActualVersionByVersionFile();
				}
			}
			catch
			{
			}
			string actualVersionByProcess = GetActualVersionByProcess();
			if (!string.IsNullOrEmpty(actualVersionByProcess))
			{
				return actualVersionByProcess;
			}
			// Reached when the executable's ProductVersion is null or empty. An exception from
			// GetActualVersionByProcess skips this step and goes straight to the outer catch.
			return GetActualVersionByVersionFile();
		}
		catch (Exception exception)
		{
			LogManager.GetCurrentClassLogger().Error(exception, "\u041e\u0448\u0438\u0431\u043a\u0430 \u043f\u0440\u0438 \u043f\u043e\u043b\u0443\u0447\u0435\u043d\u0438\u0438 \u0442\u0435\u043a\u0443\u0449\u0435\u0439 \u0432\u0435\u0440\u0441\u0438\u0438 \u043f\u0440\u043e\u0433\u0440\u0430\u043c\u043c\u044b \u0431\u0443\u0434\u0435\u0442 \u0443\u043a\u0430\u0437\u0430\u043d\u0430 1.0");
			return "1.0";
		}
	}

	private static string GetActualVersionByProcess()
	{
		Process currentProcess = Process.GetCurrentProcess();
		string fileName = currentProcess.MainModule?.FileName;
		if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
		{
			throw new Exception("\u041d\u0435 \u0443\u0434\u0430\u043b\u043e\u0441\u044c \u043e\u0431\u043d\u0430\u0440\u0443\u0436\u0438\u0442\u044c \u0438\u0441\u043f\u043e\u043b\u043d\u044f\u0435\u043c\u044b\u0439 \u0444\u0430\u0439\u043b \u043f\u0440\u043e\u0433\u0440\u0430\u043c\u043c\u044b.");
		}
		return FileVersionInfo.GetVersionInfo(fileName).ProductVersion;
	}

	private static string GetActualVersionByVersionFile()
	{
		string versionFilePath = Path.Combine(ApplicationAssemblyPath.AssemblyDirectory, _versionFileName);
		if (!File.Exists(versionFilePath))
		{
			// The second place searched is two directories above the assembly directory; for
			// example, /opt/agent/versions/1.2 gives /opt/agent. If there is no such grandparent,
			// the combine yields a bare relative file name, resolved against the current
			// directory.
			string rootDirectory = Directory.GetParent(ApplicationAssemblyPath.AssemblyDirectory)?.Parent?.FullName;
			versionFilePath = Path.Combine(rootDirectory ?? "", _versionFileName);
		}
		if (!File.Exists(versionFilePath))
		{
			throw new VersionFileNotFoundException("\u041d\u0435 \u0443\u0434\u0430\u043b\u043e\u0441\u044c \u043d\u0430\u0439\u0442\u0438 \u0444\u0430\u0439\u043b " + _versionFileName + " \u0440\u044f\u0434\u043e\u043c \u0441 \u043f\u0440\u043e\u0433\u0440\u0430\u043c\u043c\u043e\u0439!");
		}
		string json = File.ReadAllText(versionFilePath);
		VersionInfo versionInfo = json.JsonDeserialize<VersionInfo>();
		return versionInfo.Version;
	}
}

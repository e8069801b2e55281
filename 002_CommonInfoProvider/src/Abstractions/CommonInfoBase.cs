/*
 * Reports the agent's version and folder locations, recomputed on each read; subclasses give only
 * the executable's file name, which is resolved inside the parent of the running assembly's
 * folder.
 */
using System;
using System.IO;
using System.Reflection;
using TA.Services;
using BelsaNia.Interfaces.SystemInfo;

namespace CommonInfoProvider.Abstractions;

public abstract class CommonInfoBase : ICommonInfo, IAgentVersionInfo, IFolderInfo {
    protected abstract string ExecFileName { get; }

    public string CurrentVersion => AgentActualVersion.Version;
    public int ProtocolVersion => AgentActualVersion.ProtocolVersion;
    public string ExecutableFolder => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    public string HomeFolder => Directory.GetParent(ExecutableFolder)?.FullName;
    public string EnvironmentFolder => Environment.CurrentDirectory;
    /// <summary>
    /// Throws if the assembly folder is a drive root, since HomeFolder is then null.
    /// </summary>
    public string ExecutablePath => Path.Combine(HomeFolder, ExecFileName);
}

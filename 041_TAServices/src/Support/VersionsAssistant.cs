using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelsaNia.Interfaces.SystemInfo;
using TA.Services.Interfaces.Support;

namespace TA.Services.Support;

/// <summary>
/// Each version of the agent lives in its own folder (named by the version) in the home folder.
/// </summary>
public class VersionsAssistant : IVersionsAssistant
{
    private readonly ICommonInfo _commonInfo;

    public VersionsAssistant(ICommonInfo commonInfo)
    {
        _commonInfo = commonInfo;
    }

    public bool ExistsOldLogs()
    {
        return !string.IsNullOrEmpty(GetLatestOldVersionPathWithLogs());
    }

    /// <summary>
    /// The highest version below the current one whose Log folder holds a file; null if none.
    /// </summary>
    public string GetLatestOldVersionPathWithLogs()
    {
        var current = AgentVersion.Parse(_commonInfo.CurrentVersion);
        return GetAllVersionPaths()
            .Select(path => (path, version: TryParse(Path.GetFileName(path))))
            .Where(q => q.version != null && q.version < current)
            .Where(q => Directory.Exists(Path.Combine(q.path, "Log"))
                        && Directory.EnumerateFiles(Path.Combine(q.path, "Log"), "*", SearchOption.AllDirectories).Any())
            .OrderByDescending(q => q.version)
            .Select(q => q.path)
            .FirstOrDefault();
    }

    /// <summary>
    /// Every folder of the home folder except the running version's own.
    /// </summary>
    public IEnumerable<string> GetAllVersionPaths()
    {
        var executableFolder = Path.GetFullPath(_commonInfo.ExecutableFolder);
        return Directory.GetDirectories(_commonInfo.HomeFolder)
            .Where(dir => Path.GetFullPath(dir) != executableFolder);
    }

    private static AgentVersion TryParse(string name)
    {
        try
        {
            return AgentVersion.Parse(name);
        }
        catch
        {
            return null;
        }
    }
}

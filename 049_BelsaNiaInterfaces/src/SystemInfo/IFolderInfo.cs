/*
 * Exposes executable, home and environment folder paths, plus the executable's own path.
 */
namespace BelsaNia.Interfaces.SystemInfo
{
    public interface IFolderInfo
    {
        string ExecutableFolder { get; }
        string HomeFolder { get; }

        string EnvironmentFolder { get; }

        string ExecutablePath { get; }
    }
}

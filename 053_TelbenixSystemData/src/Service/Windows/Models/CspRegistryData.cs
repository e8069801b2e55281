/*
 * Plain property holder for a version string, its parsed VersionInfo, an optional install date, a
 * registry location and an optional code.
 */
namespace Telbenix.SystemData.Service.Windows.Models
{
    internal class CspRegistryData
    {
        internal string Version { get; set; }

        internal VersionInfo VersionInfo { get; set; }

        internal DateTime? DateOfInstall { get; set; }

        internal string RegistryEntryLocation { get; set; }

        internal string? CSPCode { get; set; }
    }
}

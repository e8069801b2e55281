using System.Collections.Generic;

namespace TA.SW.Abstractions.Models.Software.Adobe
{
    // The Adobe DTOs, written from IAdobeService and the registry description AdobeService reads.
    public class AdobeProgramsInfo
    {
        public List<AdobeProgramInfo> Programs { get; set; } = new();
    }

    public class AdobeProgramInfo
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string InstallDate { get; set; }
        public string Path { get; set; }
        /// <summary>File extensions the program registers itself for, e.g. ".pdf".</summary>
        public List<string> FileAssociations { get; set; } = new();
    }

    public class AdobeProgramSetupDescription
    {
        public string SetupUrl { get; set; }
        public bool SilentInstall { get; set; }
    }
}

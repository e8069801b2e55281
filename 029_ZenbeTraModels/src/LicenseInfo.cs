namespace ZenbeTra.Models
{
    /// <summary>
    /// One third-party package entry for the licence listing.
    /// </summary>
    public class LicenseInfo
    {
        public string PackageName { get; set; }
        public string PackageVersion { get; set; }
        public string Copyright { get; set; }
        public string LicenseType { get; set; }
        public string LicenseUrl { get; set; }
    }
}

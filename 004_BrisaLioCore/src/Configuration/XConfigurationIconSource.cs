namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// The XConfigurationIconSource specifies the source of the icon.
    /// </summary>
    public enum XConfigurationIconSource
    {
        /// <summary>
        /// Members have no explicit values, so File is 0 and default(XConfigurationIconSource) is
        /// File.
        /// </summary>
        File,
        Resource
    }
}

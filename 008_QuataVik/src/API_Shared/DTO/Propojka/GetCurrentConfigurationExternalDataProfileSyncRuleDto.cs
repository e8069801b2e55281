namespace API_Shared.DTO.Propojka
{
    /// <summary>
    /// Sync rule filter. Folders and files must match their regex mask and must not contain the
    /// exclude text. Properties have no defaults, so unset values stay null.
    /// </summary>
    public class GetCurrentConfigurationExternalDataProfileSyncRuleDto
    {
        /// <summary>
        /// Složka musí obsahovat regx masku než bude menit 
        /// </summary>
        public string FolderRegexMask { get; set; }
        /// <summary>
        /// Složka nesmí obsahovat tento text
        /// </summary>
        public string FolderRegexExclude { get; set; }
        /// <summary>
        /// Soubor musí obsahovat regx masku než bude menit 
        /// </summary>
        public string FileRegexMask { get; set; }

        /// <summary>
        /// Soubor nesmí obsahovat tento text
        /// </summary>
        public string FileRegexExclude { get; set; }
    }
}

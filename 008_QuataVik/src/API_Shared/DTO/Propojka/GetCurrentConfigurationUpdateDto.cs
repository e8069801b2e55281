/*
 * Update settings for a device as seen in a snapshot, including the feed URLs. The nullable flags
 * and byte limit can report "unknown" as null, which is distinct from false or zero.
 */
namespace API_Shared.DTO.Propojka
{
    public class GetCurrentConfigurationUpdateDto
    {
        public bool? UpdateEnabledGlobal { get; set; }
        public bool? UpdateEnabledDevice { get; set; }
        public bool? IsServiceEnabled { get; set; }
        public bool? IsSyncActive { get; set; }
        public bool SkipUpdate { get; set; }
        public int UpdateIntervalMinutes { get; set; }
        public string UpdateUrl { get; set; }
        public string FeedProfile { get; set; }
        public string CustomFeedUrl { get; set; }
        public string ResolvedFeedUrl { get; set; }
        public int? MaxFileMetadataJsonBytes { get; set; }
    }
}

using ZenbeTra.Models.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ZenbeTra.Models
{
    /// <summary>
    /// Per-user preferences stored with a one-to-one link to User.
    /// </summary>
    public class UserSettings
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        // Entity derived properties.
        [JsonIgnore]
        [ForeignKey("UserId")]
        [InverseProperty("Settings")]
        public User User { get; set; }
        // Database derived properties.
        [JsonIgnore]
        public int UserId { get; set; }
        // Class derived properties.
        public Language Language { get; set; }
        /// <summary>
        /// 4:3 fit image, 16:9 fit image, adjust within the window.
        /// </summary>
        public VideoProportion VideoProportion { get; set; }
        /// <summary>
        /// channel + bitrate + stream + fps (including OSD times selection).
        /// </summary>
        public ShowChannelInfo ShowChannelInfo { get; set; }
        /// <summary>
        /// LogLevel here is the enum from the models' enum namespace.
        /// </summary>
        public LogLevel LogLevel { get; set; }
        /// <summary>
        /// Delimits the software open mode.
        /// Separate = 0 or with password = 1.
        /// </summary>
        public SoftwareOpenMode OpenMode { get; set; }
        /// <summary>
        /// Delimits the startup view mode.
        /// 0->Window Mode, 1->FullScreen, 2->Maximize.
        /// </summary>
        public int OpenFavorite { get; set; }
        /// <summary>
        /// Directory path in which photos are stored.
        /// </summary>
        [MaxLength(1024)]
        public string PhotosPath { get; set; }
        /// <summary>
        /// Directory path in which videos are stored.
        /// </summary>
        [MaxLength(1024)]
        public string VideosPath { get; set; }
        /// <summary>
        /// Directory path in which the log file is stored.
        /// </summary>
        [MaxLength(1024)]
        public string LogPath { get; set; }
        /// <summary>
        /// Switches for the IVS displays: rules, alarm events and motion detection.
        /// </summary>
        public bool IVSRules { get; set; }
        public bool IVSAlarmEvents { get; set; }
        public bool IVSMotionDetection { get; set; }
    }
}

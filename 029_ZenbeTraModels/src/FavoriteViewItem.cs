/*
 * Describes one cell of a favorite view: its grid position, the channel it shows and the stream
 * and fisheye settings for that cell. The channel is identified by device serial and channel index
 * rather than by a key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Models
{
    public class FavoriteViewItem
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public int GridIndex { get; set; }

        public string DeviceSerialNumber { get; set; }

        public int ChannelIndex { get; set; }

        public StreamType StreamType { get; set; }

        public bool FisheyeActive { get; set; }

        public FisheyePosition FisheyePosition { get; set; }

        public FisheyeVisualization FisheyeVisualization { get; set; }

        /// <summary>
        /// The parent key and navigation are left out of JSON, so an exported item neither repeats
        /// nor loops back to its view.
        /// </summary>
        [JsonIgnore]
        public int FavoriteViewId { get; set; }

        [JsonIgnore]
        [ForeignKey("FavoriteViewId")]
        [InverseProperty("Items")]
        public FavoriteView FavoriteView { get; set; }
    }
}

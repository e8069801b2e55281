/*
 * Stores a named video layout owned by a user, with its grid cells kept as FavoriteViewItem rows
 * linked back through FavoriteViewId. The UI flags IsOpen, IsFirst and IsLast, along with LocalId,
 * are neither mapped nor serialized. ActualId picks which stored id identifies the view.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Models
{
    public class FavoriteView : ReactiveObject
    {
        [JsonIgnore]
        [NotMapped]
        [Reactive]
        public bool IsOpen { get; set; }

        public FavoriteView()
        {
            // Starts with an empty Items list, so a new view can take items without a null check.
            Items = new List<FavoriteViewItem>();
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string Name { get; set; }

        public VideoLayout Layout { get; set; }

        [InverseProperty("FavoriteView")]
        public IList<FavoriteViewItem> Items { get; set; }

        [JsonIgnore]
        [ForeignKey("UserId")]
        [InverseProperty("FavoriteViews")]
        public User User { get; set; }

        [JsonIgnore]
        public int UserId { get; set; }

        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public bool IsLast { get; set; }

        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public bool IsFirst { get; set; }

        [JsonIgnore]
        public int ClouldId { get; set; }

        [NotMapped]
        [JsonIgnore]
        public int LocalId { get; set; }

        /// <summary>
        /// Specific for index of collection in live view
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Returns ClouldId when the owner's Type equals UserType.CallazoAccount and the database
        /// Id otherwise; User must be loaded, or reading this throws.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public int ActualId => User.Type == UserType.CallazoAccount ? ClouldId : Id;

        public override string ToString()
        {
            return Name;
        }
    }
}

using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Models
{
    /// <summary>
    /// One video channel of a Device. Name, Index and the device link are stored; members marked
    /// NotMapped and JsonIgnore hold live session state.
    /// </summary>
    public class Channel : ReactiveObject
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Reactive] public string Name { get; set; }

        /// <summary>Zero-based channel number on the device.</summary>
        public int Index { get; set; }

        [JsonIgnore]
        public string DeviceId { get; set; }

        [JsonIgnore]
        [ForeignKey("DeviceId")]
        [InverseProperty("Channels")]
        public Device Device { get; set; }

        [NotMapped] [JsonIgnore] [Reactive] public Connection ConnectionType { get; set; }
        [NotMapped] [JsonIgnore] [Reactive] public ComponentStatus Status { get; set; }
        [NotMapped] [JsonIgnore] [Reactive] public StreamType StreamType { get; set; }
        [NotMapped] [JsonIgnore] [Reactive] public bool IsFisheye { get; set; }
        [NotMapped] [JsonIgnore] [Reactive] public bool SupportsPtz { get; set; }
        [NotMapped] [JsonIgnore] [Reactive] public bool IsOnLiveView { get; set; }
        [NotMapped] [JsonIgnore] [Reactive] public bool IsOnRecordView { get; set; }
        [NotMapped] [JsonIgnore] [Reactive] public bool IsPlayingAudio { get; set; }
        [NotMapped] [JsonIgnore] [Reactive] public bool IsPlayingBidirectional { get; set; }
        [NotMapped] [JsonIgnore] [Reactive] public bool IsRecording { get; set; }
        /// <summary>True from the stream's start until its first frames arrive.</summary>
        [NotMapped] [JsonIgnore] [Reactive] public bool IsConnecting { get; set; }
        [NotMapped] [JsonIgnore] [Reactive] public bool RecordingSelected { get; set; }

        /// <summary>True for the synthetic "whole device" entry of Device.ObservableChannelsMenuItem.</summary>
        [NotMapped] [JsonIgnore] public bool IsMenuItem { get; set; }

        /// <summary>SDK play ports of the open streams of this channel.</summary>
        [NotMapped] [JsonIgnore] public List<int> ConnectedPorts { get; set; } = new();

        /// <summary>SDK play ports that are recording this channel.</summary>
        [NotMapped] [JsonIgnore] public List<int> RecordingPorts { get; set; } = new();

        /// <summary>
        /// Copies the stored settings under the given device; live state starts at its defaults.
        /// </summary>
        public Channel CreateCopy(Device device) => new()
        {
            Name = Name,
            Index = Index,
            Device = device,
            DeviceId = device?.Id
        };

        public override string ToString() => Name;
    }
}

/*
 * Holds one camera or recorder entry: connection settings such as addresses, ports, credentials
 * and flags, which are stored through the entity mapping attributes and serialized to JSON. It
 * also holds runtime-only state, marked NotMapped and JsonIgnore, so that state is neither saved
 * nor exported. Properties tagged Reactive raise change notifications, so views can bind to them
 * directly. The Channels collection belongs to this device: the two derived channel lists build
 * fresh collections from it on each read, and CreateCopy clones the stored settings together with
 * every channel. Connection code reads login data through Deconstruct and records the active route
 * in the IsConnectedBy flags, which DefaultConnectedBy clears.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Text.Json.Serialization;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ZenbeTra.Localization;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Models
{
    public class Device : ReactiveObject
    {
        #region Attributes
        private readonly IDisposable _loginIdDisposable;

        /// <summary>
        /// String key; CreateCopy fills it with a new GUID string unless the caller passes an id.
        /// </summary>
        [Key]
        [Required]
        public string Id { get; set; }

        public int CloudId { get; set; }

        [Reactive] public string Name { get; set; }

        [Reactive] public bool UseAddress { get; set; }

        [Reactive] public string Address { get; set; }

        [Reactive] public bool UseAlternativeAddress { get; set; }

        [Reactive] public string AlternativeAddress { get; set; }

        [Reactive] public bool UseDomainAddress { get; set; }

        [Reactive] public string DomainAddress { get; set; }
        
        [Reactive] public bool UseCloudConnection { get; set; }

        [Reactive] public string Serial { get; set; }

        [Reactive] public ushort ServicePort { get; set; }

        [Reactive] public ushort HttpPort { get; set; }

        /// <summary>
        /// Navigation to the owning user through UserId; it is excluded from JSON together with
        /// UserId, so an exported device carries the UserName credential but not its owner.
        /// </summary>
        [JsonIgnore]
        [ForeignKey("UserId")]
        [InverseProperty("Devices")]
        public User User { get; set; }

        [JsonIgnore] public int UserId { get; set; }

        /// <summary>
        /// Serialized under the JSON name "User", which does not clash because the User navigation
        /// property above is ignored by the serializer.
        /// </summary>
        [Reactive]
        [JsonPropertyName("User")]
        public string UserName { get; set; }

        [Reactive] public string Password { get; set; }

        [Reactive] public bool Compatibility { get; set; }

        [Reactive] public bool AutoConnect { get; set; }

        [Reactive] public bool SupportsFisheye { get; set; }

        [Reactive] public string Model { get; set; }

        /// <summary>
        /// Tri-state selection: true when all channels are selected for recording, false when none
        /// are, and null when only some are, as computed in OnConnectionChange.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public bool? RecordingSelected { get; set; }

        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public bool IsExpandedChannels { get; set; }

        [Reactive] public DeviceType DeviceType { get; set; }

        [Reactive] public BrowserType BrowserType { get; set; }

        #endregion

        #region Connection

        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public ConnectionStatus ConnectionStatus { get; set; }

        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public nint LoginIdValid { get; private set; }

        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public nint LoginId { get; set; }

        /// <summary>Connect timeout (ms), network timeout (ms) and connect attempts of the SDK.</summary>
        [NotMapped] [JsonIgnore] public int ConnectTimeout { get; set; } = 5000;
        /// <summary>
        /// These are runtime-only, like ConnectTimeout, so the defaults of 5000 ms and one attempt
        /// apply again whenever a device is loaded or deserialized.
        /// </summary>
        [NotMapped] [JsonIgnore] public int NetworkTimeout { get; set; } = 5000;
        [NotMapped] [JsonIgnore] public int TryConnectTimes { get; set; } = 1;

        /// <summary>Address, service port, user, password and login of the device (for the SDK login).</summary>
        public void Deconstruct(out string address, out ushort servicePort, out string user, out string password, out nint loginId)
        {
            // Lets callers write var (address, port, user, password, loginId) = device; the values
            // are read at the moment of deconstruction, so later edits to the device do not reach
            // the variables.
            address = Address;
            servicePort = ServicePort;
            user = UserName;
            password = Password;
            loginId = LoginId;
        }

        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public Connection ConnectionType { get; set; }

        /// <summary>
        /// Not reactive, unlike ConnectionType, so assigning it raises no change notification.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public Connection LastConnectionType { get; set; }
        #endregion

        /// <summary>
        /// Owned channels, each pointing back through its Device property; CreateCopy needs this to
        /// be non-null, while the two derived lists treat null as having no channels.
        /// </summary>
        [InverseProperty("Device")]
        public ObservableCollection<Channel> Channels { get; set; }

        #region Device actions on channels

        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public bool IsPlayingBidirectional { get; set; }

        #endregion

        [Reactive] public bool IsFavorite { get; set; }

        [NotMapped]
        [Reactive]
        [JsonIgnore]
        public bool IsDeviceOnline { get; set; }

        [NotMapped]
        [JsonIgnore]
        public ObservableCollection<Channel> ObservableChannels
        {
            get
            {
                // Only devices with more than one channel get a list; with 0 or 1 channel the
                // result is null. Each read returns a new collection, e.g. 3 channels give a fresh
                // 3-item list, so edits to it do not reach Channels.
                if (Channels != null && Channels.Count > 1)
                {
                    return new ObservableCollection<Channel> (Channels);
                }
                
                return null;
            }
        }

        [NotMapped]
        [JsonIgnore]
        public ObservableCollection<Channel> ObservableChannelsMenuItem
        {
            get
            {
                if (Channels != null && Channels.Count > 1)
                {
                    var channels = new ObservableCollection<Channel>(Channels);
                    // The first channel supplies the data for a synthetic device entry; its Device
                    // must be non-null, because IsOnLiveView and IsPlayingBidirectional are read
                    // from it.
                    var channelReference = Channels.First();
                    // The entry reuses the first channel's Id and DeviceId and gets a localized
                    // name, Index 100 and IsMenuItem true. Its live-view and bidirectional state
                    // come from the device rather than from the channel.
                    var deviceChannel = new Channel
                        {
                            Name = Localizer.Instance["CommonDevice"],
                            Id = channelReference.Id,
                            DeviceId = channelReference.DeviceId,
                            ConnectionType = channelReference.ConnectionType,
                            Device = channelReference.Device,
                            Index = 100,
                            IsFisheye = channelReference.IsFisheye,
                            IsOnLiveView = channelReference.Device.IsDeviceOnline,
                            IsOnRecordView = channelReference.IsOnRecordView,
                            IsPlayingAudio = channelReference.IsPlayingAudio,
                            IsPlayingBidirectional = channelReference.Device.IsPlayingBidirectional,
                            IsRecording = channelReference.IsRecording,
                            RecordingSelected = channelReference.RecordingSelected,
                            RecordingPorts = channelReference.RecordingPorts,
                            Status = channelReference.Status, 
                            StreamType = channelReference.StreamType,
                            SupportsPtz = channelReference.SupportsPtz,
                            IsMenuItem = true
                        };
                    // Placed at position 0, so 4 channels yield 5 items with the device entry on
                    // top.
                    channels.Insert(0, deviceChannel);
                    return channels;
                }

                return null;
            }
        }

        /// <summary>
        /// True when the serial contains a hyphen; Serial must be non-null, since reading this with
        /// a null serial throws.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public bool IsCloudLimited => Serial.Contains('-');

        #region Connection properties

        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public bool IsConnectedByAddress { get; set; }
        
        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public bool IsConnectedByAlternativeAddress { get; set; }
        
        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public bool IsConnectedByDomain { get; set; }
        
        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public bool IsConnectedByCloud { get; set; }

        #endregion

        #region Device Information

        [NotMapped]
        [JsonIgnore]
        public string ProductName { get; set; }

        [NotMapped]
        [JsonIgnore]
        public ManufacturerType ManufacturerType { get; set; }

        #endregion
        
        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public StreamType StreamType { get; set; }
        
        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public bool IsOnLiveView { get; set; }

        [NotMapped]
        [JsonIgnore]
        [Reactive]
        public bool IsICBS { get; set; }

        ~Device()
        {
            _loginIdDisposable?.Dispose();
        }

        #region Methods

        /// <summary>
        /// Clears every route flag, leaving the device marked as connected by no route.
        /// </summary>
        public void DefaultConnectedBy()
        {
            IsConnectedByAddress = false;
            IsConnectedByAlternativeAddress = false;
            IsConnectedByDomain = false;
            IsConnectedByCloud = false;
        }

        /// <summary>
        /// Clones the stored settings only, so runtime state such as ConnectionStatus, LoginId and
        /// the IsConnectedBy flags starts at defaults. User is shared by reference, not cloned. A
        /// null id produces a new GUID string, so a copy never shares the source's Id unless the
        /// caller passes it.
        /// </summary>
        public Device CreateCopy(string id = null)
        {
            var device = new Device
            {
                Id = id ?? Guid.NewGuid().ToString(),
                CloudId = CloudId,
                Name = Name,
                UseAddress = UseAddress,
                Address = Address,
                UseAlternativeAddress = UseAlternativeAddress,
                AlternativeAddress = AlternativeAddress,
                UseDomainAddress = UseDomainAddress,
                DomainAddress = DomainAddress,
                UseCloudConnection = UseCloudConnection,
                Serial = Serial,
                ServicePort = ServicePort,
                HttpPort = HttpPort,
                User = User,
                UserId = UserId,
                UserName = UserName,
                Password = Password,
                Compatibility = Compatibility,
                AutoConnect = AutoConnect,
                SupportsFisheye = SupportsFisheye,
                Model = Model,
                DeviceType = DeviceType,
                BrowserType = BrowserType,
                IsFavorite = IsFavorite
            };

            // Each channel is copied with the new device as its owner, so the copies point back at
            // the clone; Channels must be non-null, because Select on null throws
            // ArgumentNullException.
            device.Channels = new ObservableCollection<Channel>(
                Channels.Select(c => c.CreateCopy(device)).ToArray());

            return device;
        }

        /// <summary>
        /// Displays as name and serial, e.g. "Gate | ABC123".
        /// </summary>
        public override string ToString() => $"{Name} | {Serial}";

        private void OnCheckedChanged(bool? x)
        {
            // Only false returns early; true and null (all or some channels selected) both expand
            // the channel list.
            if (x == false)
                return;
            IsExpandedChannels = true;
        }

        private void OnConnectionChange(Connection x)
        {
            // With no channels the selection state is left unchanged.
            if (Channels == null || !Channels.Any()) 
                return;
            
            // All channels selected gives true, some gives null, and none gives false; e.g. 2 of 3
            // selected sets null.
            if (Channels.Count(c => c.RecordingSelected) == Channels.Count)
            {
                RecordingSelected = true;
                return;
            }

            if (Channels.Any(c => c.RecordingSelected))
            {
                RecordingSelected = null;
                return;
            }
            
            RecordingSelected = false;
        }

        private void OnRecordingSelectedChange(bool c)
        {
            // Raises a change notification for ObservableChannelsMenuItem so bindings read it
            // again and get a rebuilt list, since that property stores no value of its own.
            this.RaisePropertyChanged(nameof(ObservableChannelsMenuItem));
        }
        #endregion
    }
}

/*
 * Gives the shape of a SimNext device record as it is read from or written to JSON with
 * System.Text.Json. The record covers the device's identity, login, ports, addresses, channels,
 * I/O points and connection choices. Each JsonPropertyName attribute ties a property to a
 * snake_case key. Renaming a C# property leaves the JSON as it is, but editing a key string
 * changes which field is read or written.
 */
using ZenbeTra.Models.Enums;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ZenbeTra.Models
{
    public class SimNextDeviceData
    {
        [JsonPropertyName("io")]
        public List<SimNextIO> IO { get; set; }
        [JsonPropertyName("channels")]
        public List<SimNextChannel> Channels { get; set; }
        [JsonPropertyName("password")]
        public string Password { get; set; }
        [JsonPropertyName("username")]
        public string Username { get; set; }
        /// <summary>
        /// web_port, http_port and service_port are separate keys. Because they are ushort, a JSON
        /// number outside 0–65535 makes deserialization fail instead of being cut down.
        /// </summary>
        [JsonPropertyName("web_port")]
        public ushort WebPort { get; set; }
        [JsonPropertyName("http_port")]
        public ushort HttpPort { get; set; }
        [JsonPropertyName("device_ddns")]
        public string DeviceDDNS { get; set; }
        [JsonPropertyName("device_ipv4")]
        public string DeviceIPv4 { get; set; }
        [JsonPropertyName("main_ip")]
        public string MainIP { get; set; }
        /// <summary>
        /// Connections holds on/off flags for the main IP, DDNS, cloud and extra IP routes. The
        /// addresses themselves are in MainIP, DeviceDDNS and ExtraIP.
        /// </summary>
        [JsonPropertyName("connections")]
        public SimNextConnections Connections { get; set; }
        [JsonPropertyName("extra_ip")]
        public List<string> ExtraIP { get; set; }
        [JsonPropertyName("device_name")]
        public string DeviceName { get; set; }
        [JsonPropertyName("device_model")]
        public string DeviceModel { get; set; }
        [JsonPropertyName("manufacturer")]
        public string Manufacturer { get; set; }
        [JsonPropertyName("service_port")]
        public ushort ServicePort { get; set; }
        [JsonPropertyName("automatic_connection")]
        public bool AutomaticConnection { get; set; }
        [JsonPropertyName("serial_device")]
        public string SerialDevice { get; set; }
        [JsonPropertyName("mac_address")]
        public string MACAddress { get; set; }
        [JsonPropertyName("compatibility_mode")]
        public bool CompatibilityMode { get; set; }

        /// <summary>
        /// Neither enum has a converter attribute, so with default serializer options both are read
        /// and written as numbers.
        /// </summary>
        [JsonPropertyName("connection_method")]
        public SimNextConnectionMethod ConnectionMethod { get; set; }
        [JsonPropertyName("browser_type")]
        public SimNextBrowserType BrowserType { get; set; }
    }
    /// <summary>
    /// Each flag turns one way of reaching the device on or off. A key missing from the JSON leaves
    /// its flag false.
    /// </summary>
    public class SimNextConnections
    {
        [JsonPropertyName("is_main_ip_enabled")]
        public bool IsMainIPEnabled { get; set; }
        [JsonPropertyName("is_ddns_enabled")]
        public bool IsDDNSEnabled { get; set; }
        [JsonPropertyName("is_cloud_enabled")]
        public bool IsCloudEnabled { get; set; }
        [JsonPropertyName("is_extra_ip_enabled")]
        public bool IsExtraIPEnabled { get; set; }
    }
    public class SimNextIO
    {
        /// <summary>
        /// IOId and ChannelId are long, so ids beyond the int range still deserialize.
        /// </summary>
        [JsonPropertyName("io_id")]
        public long IOId { get; set; }
        [JsonPropertyName("io_name")]
        public string IOName { get; set; }
        [JsonPropertyName("io_type")]
        public string IOType { get; set; }
        [JsonPropertyName("group_name")]
        public string GroupName { get; set; }
    }
}
namespace ZenbeTra.Models
{
    /// <summary>
    /// One channel of a SimNext device record.
    /// </summary>
    public class SimNextChannel
    {
        [System.Text.Json.Serialization.JsonPropertyName("channel_id")]
        public long ChannelId { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("channel_name")]
        public string ChannelName { get; set; }
    }
}

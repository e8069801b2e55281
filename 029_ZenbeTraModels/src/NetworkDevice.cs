/*
 * Describes a device found on the network: its number, address, serial, type, model, product name
 * and two ports.
 */
namespace ZenbeTra.Models
{
    public class NetworkDevice
    {
        #region Properties

        public int Number { get; set; }
        public string Address { get; set; }        
        public string Serial { get; set; }
        public DeviceType DeviceType { get; set; }
        public string Model { get; set; }
        public string ProductName { get; set; }
        /// <summary>
        /// ushort keeps both ports within 0–65535.
        /// </summary>
        public ushort Port { get; set; }
        public ushort HttpPort { get; set; }
        #endregion
    }
}

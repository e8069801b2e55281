/*
 * Carries identifying and network details of one device, such as its ID, name, machine name, OS
 * version and addresses.
 */
using System;

namespace API_Shared.DTO.Propojka
{
    public class GetCurrentConfigurationDeviceDto
    {
        public Guid? IdDevice { get; set; }
        public string DeviceName { get; set; }
        public string PublicCertMask { get; set; }
        public string MachineName { get; set; }
        public string OsVersion { get; set; }
        public string IpAddress { get; set; }
        public string MacAddress { get; set; }
    }
}

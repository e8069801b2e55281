/*
 * Holds USB connection settings in two forms that convert into each other. UsbConnectionDescriptor
 * has settable properties, and UsbConnectionParameters is the read-only configuration form. Each
 * side selects the device by Serial, or by Location when UseLocation is set. The parameters class
 * also checks that Location is present when it is needed.
 */
using System;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    [Serializable]
    public class UsbConnectionDescriptor : ConnectionDescriptor
    {
        public override ConnectionType ConnectionType { get { return Configuration.ConnectionType.Usb; } }

        public string Serial { get; set; }
        public string Location { get; set; }

        public bool UseLocation { get; set; }

        /// <summary>
        /// Builds a pipe-separated list of key:=value pairs. A null Serial or Location formats as
        /// empty text, and UseLocation appears as "true" or "false".
        /// </summary>
        public override string BuildConnectionParametersString()
        {
            return string.Format(
                "Name:=ConnectionParameters|ClassName:=UsbConnection|Serial:={0}|Location:={1}|UseLocation:={2}",
                Serial, Location, UseLocation.ToString().ToLower());
        }

        public override ConnectionParameters ToConnectionParameters()
        {
            // The same literal is passed as name, friendly name and description.
            return new UsbConnectionParameters("ConnectionParameters", "ConnectionParameters", "ConnectionParameters",
                Serial, Location, UseLocation);
        }
    }

    [Serializable]
    public class UsbConnectionParameters : ConnectionParameters
    {
        private bool _useLocation;
        private string _serial = string.Empty;
        private string _location = string.Empty;

        internal UsbConnectionParameters(string name, string friendlyName, string description, string serial,
            string location, bool useLocation) : base(name, friendlyName, description)
        {
            _serial = serial;
            _location = location;
            _useLocation = useLocation;
        }

        /// <summary>
        /// With the parameterless constructor, Serial and Location stay empty and UseLocation is
        /// false.
        /// </summary>
        public UsbConnectionParameters()
        {

        }

        // this should return the conceptual representation of the connection type
        public override ConnectionType ConnectionType { get { return Configuration.ConnectionType.Usb; } }

        [XConfigurationProperty("", false)]
        public string Serial { get { return _serial; } }
        [XConfigurationProperty("", true)]
        public string Location { get { return _location; } }
        [XConfigurationProperty("", true)]
        public bool UseLocation { get { return _useLocation; } }

        public override ConnectionDescriptor ToConnectionDescriptor()
        {
            // Copies all three fields back, so a round trip keeps the settings.
            return new UsbConnectionDescriptor() {Serial = _serial, Location = _location, UseLocation = _useLocation};
        }

        public override bool ValidateConfigurationItem(string sectionName, ref XConfigurationException exception)
        {
            // A blank or whitespace Location only counts as an error when UseLocation is set. For
            // example, UseLocation true with Location "  " appends an error. The base check still
            // runs afterwards, and its return value is the result.
            if (UseLocation && String.IsNullOrWhiteSpace(Location))
            {
                exception.AppendError("Missing value for required Connection Parameter 'Location'.");
            }
            return base.ValidateConfigurationItem(sectionName, ref exception);
        }
    }
}

using System;
using System.Xml.Linq;
using BrisaLio.Core;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// A Printer Descriptor: the bare essentials of a printer. Referenced by the main configuration for each printer.
    /// </summary>
	[Serializable]
    public abstract class PrinterDescriptor
        : IPrinterDescriptor
    {
        /// <summary>
        /// Construct said printer descriptor.
        /// </summary>
        public PrinterDescriptor(
            PrinterStatus status,
            InternalPrinterStatus internalStatus)
        {
            // The printer counts as connected only when its status is Ready; any other status
            // means not connected.
            _connected = status == PrinterStatus.Ready;
            _status = status;
            _internalStatus = internalStatus;
        }

        /// <summary>
        /// Internal printer status.
        /// </summary>
        public InternalPrinterStatus InternalStatus { get { return _internalStatus; } }

        /// <summary>
        /// Printer status.
        /// </summary>
        public PrinterStatus Status { get { return _status; } }

        /// <summary>
        /// Connection status.
        /// </summary>
        public bool Connected { get { return _connected; } }

        /// <summary>
        /// The printer name. No spaces.
        /// </summary>
        public string Name { get { return _name; } set { _name = value; } }
        private string _name = string.Empty;

        /// <summary>
        /// The printer description.
        /// </summary>
        public string Description { get { return _description; } set { _description = value; } }
        private string _description = string.Empty;

        /// <summary>
        /// The connection properties.
        /// </summary>
        public ConnectionDescriptor Connection { get { return _connection; } set { _connection = value; } }
        private ConnectionDescriptor _connection = null;

        /// <summary>
        /// The printer model configuration.
        /// </summary>
        public PrinterModelConfigurationItem Model { get { return _model; } set { _model = value; } }
        private PrinterModelConfigurationItem _model = null;

        /// <summary>
        /// The model name.
        /// </summary>
        public string ModelName
        {
            get
            {
                if (_model != null)
                {
                    // Without a model the name is empty rather than null.
                    return _model.Name;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Diplay string for a configured printer.
        /// </summary>
        public string DisplayConfigured
        {
            get
            {
                // Shows "+" for connected and "-" for not connected, with a tab before the
                // description.
                return $"{Name} [{(Connected ? "+" : "-")}]\t{Description}";
            }
        }

        /// <summary>
        /// Display string for an unconfigured printer.
        /// </summary>
        public string DisplayUnconfigured
        {
            get
            {
                // Model must be set before this is read, because Model.Description is used
                // directly.
                return $"{ModelName}\t{Model.Description}";
            }
        }

        public virtual PrinterConfigurationItem ToPrinterConfigurationItem()
        {
            // The name is passed as both the name and the friendly name. Connection must be set
            // before this is called.
            return new PrinterConfigurationItem(Name, Name, Description, ModelName, Connection.ToConnectionParameters());
        }

        /// <summary>
        /// Represent as XDocument (XML Fragment).
        /// </summary>
        public abstract XDocument ToConfigurationFragment();

        /// <summary>
        /// Set only in the constructor, so the status stays the same for the whole life of the
        /// descriptor.
        /// </summary>
        PrinterStatus _status = PrinterStatus.Unknown;
        InternalPrinterStatus _internalStatus;
        bool _connected = false;

    }
}

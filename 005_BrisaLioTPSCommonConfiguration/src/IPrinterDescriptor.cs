/*
 * Describes a printer for configuration. Its connection state and status are read-only. Name,
 * description, connection and model can be set. It can be exported as an XML fragment or a
 * PrinterConfigurationItem.
 */
using System.Xml.Linq;

namespace BrisaLio.TPS.Common.Configuration
{
    public interface IPrinterDescriptor
    {
        bool Connected { get; }
        PrinterStatus Status { get; }
        InternalPrinterStatus InternalStatus { get; }

        string Name { get; set; }
        string Description { get; set; }
        ConnectionDescriptor Connection { get; set; }
        
        PrinterModelConfigurationItem Model { get; set; }

        string ModelName { get; }

        string DisplayConfigured { get; }
        string DisplayUnconfigured { get; }

        XDocument ToConfigurationFragment();
        PrinterConfigurationItem ToPrinterConfigurationItem();
    }
}

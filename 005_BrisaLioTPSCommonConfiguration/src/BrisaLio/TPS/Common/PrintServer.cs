/*
 * Event argument types raised around a print server. One carries a failure with its exception, one
 * describes a USB device event with either raw device identity or matched printer configuration,
 * and one gives a job result with its ID and errors. A parameterless exception type is also
 * declared. All properties have private setters, so the constructor that built each object fixes
 * its values.
 */
using System;

using BrisaLio.TPS.Cross;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common
{
    [Serializable]
    public class PrintServerExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Result is always Fail here, so a handler can treat every such event as a failed
        /// operation.
        /// </summary>
        public PrintServerExceptionEventArgs(Exception Exception)
        {
            Result = PrintServerResult.Fail;
            this.Exception = Exception;
        }
        public PrintServerResult Result { get; private set; }
        public Exception Exception { get; private set; }
    }

    [Serializable]
    public class UsbDeviceConnectionEventArgs : EventArgs
    {
        /// <summary>
        /// Used when only the raw device identity is known, so both configuration items stay null.
        /// </summary>
        public UsbDeviceConnectionEventArgs(UsbDeviceConnectionEventType eventType, int vid, int pid, string serialNumber, string location)
        {
            EventType = eventType;
            Vid = vid;
            Pid = pid;
            SerialNumber = serialNumber;
            Location = location;
        }

        public UsbDeviceConnectionEventArgs(UsbDeviceConnectionEventType eventType, PrinterModelConfigurationItem printerModelConfigurationItem, int vid, int pid, string serialNumber, string location)
        {
            EventType = eventType;
            Vid = vid;
            Pid = pid;
            SerialNumber = serialNumber;
            Location = location;
            PrinterModelConfigurationItem = printerModelConfigurationItem;
        }

        /// <summary>
        /// Used when configuration items are given. Vid and Pid stay 0, and SerialNumber and
        /// Location keep their empty-string initial values.
        /// </summary>
        public UsbDeviceConnectionEventArgs(UsbDeviceConnectionEventType eventType, PrinterConfigurationItem printerConfigurationItem, PrinterModelConfigurationItem printerModelConfigurationItem)
        {
            EventType = eventType;
            PrinterConfigurationItem = printerConfigurationItem;
            PrinterModelConfigurationItem = printerModelConfigurationItem;
        }

        public UsbDeviceConnectionEventType EventType { get; private set; }
        public int Vid { get; private set; }
        public int Pid { get; private set; }
        /// <summary>
        /// These start empty so that a constructor which skips them leaves no null string behind.
        /// </summary>
        public string SerialNumber { get; private set; } = string.Empty;
        public string Location { get; private set; } = string.Empty;
        public PrinterModelConfigurationItem PrinterModelConfigurationItem { get; private set; }
        public PrinterConfigurationItem PrinterConfigurationItem { get; private set; }

        public override string ToString()
        {
            // A null configuration item prints as empty text through ?. and string concatenation,
            // so the line reads just "PCI: ". SerialNumber and Location are not included in the
            // output.
            return "USB Connection Event\n\t" + Vid.ToString() + " - " + Pid.ToString() + "\n\tPCI: " + PrinterConfigurationItem?.ToString() + "\n\tPMCI: " + PrinterModelConfigurationItem?.ToString() + "\n\tType: " + EventType.ToString();
        }
    }

    [Serializable]
    public class PrintServerResultEventArgs : EventArgs
    {
        /// <summary>
        /// A PrintJobID of -1 marks no specific job. PrintServerErrors stays null whenever no
        /// errors object is passed.
        /// </summary>
        public PrintServerResultEventArgs()
        {
            PrintJobID = -1;
            Result = PrintServerResult.Success;
            PrintServerErrors = null;
            Ping = false;
        }

        public PrintServerResultEventArgs(int printJobID, bool ping)
        {
            PrintJobID = printJobID;
            Result = PrintServerResult.Success;
            PrintServerErrors = null;
            Ping = ping;
        }

        /// <summary>
        /// Carries a result and its errors without a job, so PrintJobID is -1 and Ping is false.
        /// </summary>
        public PrintServerResultEventArgs(PrintServerResult result, PrintServerErrors printServerErrors)
        {
            PrintJobID = -1;
            Result = result;
            PrintServerErrors = printServerErrors;
            Ping = false;
        }

        public PrintServerResultEventArgs(int printJobID, PrintServerResult result, PrintServerErrors printServerErrors, bool ping)
        {
            PrintJobID = printJobID;
            Result = result;
            PrintServerErrors = printServerErrors;
            Ping = ping;
        }

        public PrintServerResult Result { get; private set; }
        public int PrintJobID { get; private set; }
        public bool Ping { get; private set; }
        public PrintServerErrors PrintServerErrors { get; private set; }
    }

    [Serializable]
    public class TpsNotInitializedException : Exception
    {
        public TpsNotInitializedException() { }
    }
}

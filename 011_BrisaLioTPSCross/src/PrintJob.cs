/*
 * Base for print jobs. It holds the target printer name, the ping, internal ping and internal
 * status flags, and the USB connection event type. The protected constructors fix all of these;
 * only EventType can later be changed by subclasses. JobID starts at zero, which marks it as
 * unassigned, and accepts exactly one non-zero assignment.
 */
using System;

namespace BrisaLio.TPS.Cross {
    public abstract class PrintJob {
        #region Fields
        int _jobID;
        #endregion

        #region Properties

        public string PrinterName { get; private set; }

        public bool Ping { get; private set; }

        public bool InternalPing { get; private set; }

        public bool InternalStatus { get; private set; }

        public UsbDeviceConnectionEventType EventType { get; protected set; }
        #endregion

        #region Construction
        protected PrintJob() { }
        protected PrintJob(string printerName, bool ping, bool internalPing, UsbDeviceConnectionEventType eventType) {
            this.PrinterName = printerName;
            this.Ping = ping;
            this.InternalPing = internalPing;
            this.EventType = eventType;
        }

        protected PrintJob(string printerName, bool ping, bool internalPing, UsbDeviceConnectionEventType eventType, bool internalStatus) {
            this.PrinterName = printerName;
            this.Ping = ping;
            this.InternalPing = internalPing;
            this.EventType = eventType;
            this.InternalStatus = internalStatus;
        }

        /// <summary>
        /// Example: assigning 5 succeeds and assigning 7 afterwards throws; assigning 0 throws at
        /// any time. Negative values are accepted.
        /// </summary>
        public int JobID {
            get { return _jobID; }
            set {
                if (_jobID != 0) {
                    throw new InvalidOperationException("PrintJobID can only be set once.");
                }

                if (value == 0) {
                    throw new InvalidOperationException("PrintJobID cannot be set to zero.");
                }

                _jobID = value;
            }
        }
        #endregion
    }
}

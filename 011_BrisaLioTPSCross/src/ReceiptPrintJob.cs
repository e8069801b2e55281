/*
 * Print job for a named receipt. It owns one ReceiptData instance and forwards every field lookup,
 * addition and repeater sum to it, so the field values and the receipt's fixed timestamp all live
 * in that object. The public constructor sets the copy count. The protected constructors build
 * ping or status jobs with no receipt name and a copy count of zero.
 */
using System;

namespace BrisaLio.TPS.Cross {
    public class ReceiptPrintJob : PrintJob, IReceiptFieldValues {
        #region Properties

        public string ReceiptName { get; set; }

        public string CurrencySymbol { get; set; } = "$";

        public string DecimalCharacter { get; set; } = ".";

        public string ThousandsSeparator { get; set; } = ",";

        public NegativeValueIndicator NegativeValueIndicator { get; set; } = NegativeValueIndicator.Parentheses;

        public int Copies { get; private set; }
        #endregion

        #region Private Variables
        ReceiptData _data = new ReceiptData();
        #endregion

        #region Construction
        protected ReceiptPrintJob() { }
        public ReceiptPrintJob(string printerName, string receiptName, int copies) : base(printerName, false, false, UsbDeviceConnectionEventType.Unknown) {
            this.ReceiptName = receiptName;
            this.Copies = copies;
        }

        protected ReceiptPrintJob(string printerName, bool internalPing, UsbDeviceConnectionEventType eventType) : base(printerName, true, internalPing, eventType) {
            this.ReceiptName = null;
        }

        protected ReceiptPrintJob(bool status) : base(null, false, false, UsbDeviceConnectionEventType.Unknown, status) {
            this.ReceiptName = null;
        }
        #endregion

        /// <summary>
        /// Example: with Copies at 2, the first call leaves 1 and returns true, and the second
        /// leaves 0 and returns false. Starting at 0 gives -1 and false.
        /// </summary>
        public bool DecrementCopies() {
            Copies -= 1;

            return Copies > 0;
        }

        #region Forwarded Functions
        public Boolean ContainsValue(String valueName) {
            Object value;
            return TryGetValue(valueName, out value) && value != null;
        }
        public Boolean TryGetValue(String valueName, out Object value) {
            return _data.TryGetValue(valueName, out value);
        }

        public bool TryGetRepeaterSum(string repeaterName, out Decimal sum) {
            return _data.TryGetRepeaterSum(repeaterName, out sum);
        }

        public void AddFieldValue(String valueName, Object value) {
            _data.AddFieldValue(valueName, value);
        }
        #endregion
    }
}

/*
 * Barcode receipt command that inherits every setting from the barcode base and reports the
 * Code128Field type.
 */
using System;

using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
    [Serializable]
    public class Code128BarcodeFieldReceiptPrintCommandConfigurationItem : BarcodeBasedFieldReceiptPrintCommandConfigurationItem
    {
        public override ReceiptPrintCommandType PrintCommandType { get { return ReceiptPrintCommandType.Code128Field; } }
    }
}

/*
 * Barcode receipt command that inherits every setting from the barcode base and reports the
 * Code39Field type.
 */
using System;

using BrisaLio.TPS.Cross;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    [Serializable]
    public class Code39BarcodeFieldReceiptPrintCommandConfigurationItem : BarcodeBasedFieldReceiptPrintCommandConfigurationItem
    {
        public override ReceiptPrintCommandType PrintCommandType { get { return ReceiptPrintCommandType.Code39Field; } }
    }
}

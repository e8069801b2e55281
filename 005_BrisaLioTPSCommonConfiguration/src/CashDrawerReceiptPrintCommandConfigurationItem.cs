/*
 * Receipt command with no settings of its own; it reports the CashDrawer command type.
 */
using System;

using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
    [Serializable]
    public class CashDrawerReceiptPrintCommandConfigurationItem : ReceiptPrintCommandConfigurationItem
    {
        public override ReceiptPrintCommandType PrintCommandType { get { return ReceiptPrintCommandType.CashDrawer; } }
    }
}

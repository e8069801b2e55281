/*
 * Receipt command with no settings of its own; it reports the Logo command type.
 */
using System;

using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
    [Serializable]
    public class LogoReceiptPrintCommandConfigurationItem : ReceiptPrintCommandConfigurationItem
    {
        public override ReceiptPrintCommandType PrintCommandType { get { return ReceiptPrintCommandType.Logo; } }
    }
}

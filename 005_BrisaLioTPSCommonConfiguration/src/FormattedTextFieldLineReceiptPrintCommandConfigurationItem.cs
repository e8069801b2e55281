/*
 * Formatted text field command that changes only the reported type, to FormattedTextFieldLine.
 */
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
    [System.Serializable]
    public class FormattedTextFieldLineReceiptPrintCommandConfigurationItem : FormattedTextFieldReceiptPrintCommandConfigurationItem
    {
        public override ReceiptPrintCommandType PrintCommandType { get { return ReceiptPrintCommandType.FormattedTextFieldLine; } }
    }
}

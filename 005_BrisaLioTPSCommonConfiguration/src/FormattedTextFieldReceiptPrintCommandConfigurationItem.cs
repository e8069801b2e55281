/*
 * Text field command that changes only the reported type, to FormattedTextField.
 */
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
    [System.Serializable]
    public class FormattedTextFieldReceiptPrintCommandConfigurationItem : TextFieldReceiptPrintCommandConfigurationItem
    {
        public override ReceiptPrintCommandType PrintCommandType { get { return ReceiptPrintCommandType.FormattedTextField; } }
    }
}

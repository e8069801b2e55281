/*
 * Date-time field command that keeps the format setting and reports the DateTimeFieldLine type.
 */
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
    [System.Serializable]
    public class DateTimeFieldLineReceiptPrintCommandConfigurationItem : DateTimeFieldReceiptPrintCommandConfigurationItem
    {
        public override ReceiptPrintCommandType PrintCommandType { get { return ReceiptPrintCommandType.DateTimeFieldLine; } }
    }
}

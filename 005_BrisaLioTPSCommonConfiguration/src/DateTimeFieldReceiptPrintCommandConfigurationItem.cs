/*
 * Text field receipt command for a date-time value, adding a configurable format string.
 */
using BrisaLio.Core.Configuration;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
    [System.Serializable]
    public class DateTimeFieldReceiptPrintCommandConfigurationItem : TextFieldReceiptPrintCommandConfigurationItem
    {
        public override ReceiptPrintCommandType PrintCommandType { get { return ReceiptPrintCommandType.DateTimeField; } }
        /// <summary>
        /// "g" matches the attribute default. In .NET it is the general date pattern: short date
        /// followed by short time.
        /// </summary>
        private string _formatString = "g";

        [XConfigurationProperty("", false, DefaultValue = "g")]
        public string FormatString => _formatString;
    }
}

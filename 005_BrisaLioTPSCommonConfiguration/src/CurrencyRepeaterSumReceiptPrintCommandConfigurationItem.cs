/*
 * Currency command that reuses every currency setting and reports the CurrencyRepeaterSum type
 * instead.
 */
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
    [System.Serializable]
    public class CurrencyRepeaterSumReceiptPrintCommandConfigurationItem : CurrencyReceiptPrintCommandConfigurationItem
    {
        public override ReceiptPrintCommandType PrintCommandType { get { return ReceiptPrintCommandType.CurrencyRepeaterSum; } }
    }
}

/*
 * Receipt command that prints a currency amount. Configuration supplies the value name, the
 * decimal point column, the currency-symbol flag and a summation name. The runtime passes the
 * amount text through SetPrintValue, and PrintValue returns it. Subclasses reuse all of these
 * settings and change only the command type.
 */
using BrisaLio.Core.Configuration;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
    [System.Serializable]
    public class CurrencyReceiptPrintCommandConfigurationItem : ReceiptPrintCommandConfigurationItem
    {
        private int _decimalPointColumn = 0;
        private bool _showCurrencySymbol = true;
        private string _valueName = string.Empty;
        private string _value = string.Empty;
        private string _summationName = string.Empty;

        public override ReceiptPrintCommandType PrintCommandType => ReceiptPrintCommandType.Currency;
        [XConfigurationProperty("", false, DefaultValue = "0")]
        public int DecimalPointColumn => _decimalPointColumn;
        [XConfigurationProperty("", true)]
        public string ValueName => _valueName;
        [XConfigurationProperty("", false, DefaultValue = "true", PickListValues = "true,false")]
        public bool ShowCurrencySymbol => _showCurrencySymbol;
        /// <summary>
        /// Empty by default, both here and in the attribute, meaning no summation name is set.
        /// </summary>
        [XConfigurationProperty("", false, DefaultValue = "")]
        public string SummationName => _summationName;

        public void SetPrintValue(string value)
        {
            _value = value;
        }
        public string PrintValue => _value;
    }
}

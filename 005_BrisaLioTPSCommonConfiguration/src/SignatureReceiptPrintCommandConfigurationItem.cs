/*
 * Receipt command for a signature. ValueName from configuration names the data, and the runtime
 * hands the data itself to SetPrintValue. PrintValue returns that data and is empty until it is
 * set.
 */
using System;

using BrisaLio.TPS.Cross;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    [Serializable]
    public class SignatureReceiptPrintCommandConfigurationItem : ReceiptPrintCommandConfigurationItem
    {
        public override ReceiptPrintCommandType PrintCommandType { get { return ReceiptPrintCommandType.Signature; } }

        private string _valueName = string.Empty;
        private string _value = string.Empty;

        [XConfigurationProperty("", true)]
        public string ValueName { get { return _valueName; } }

        public void SetPrintValue(string value) { _value = value; }
        public string PrintValue { get { return _value; } }
    }
}

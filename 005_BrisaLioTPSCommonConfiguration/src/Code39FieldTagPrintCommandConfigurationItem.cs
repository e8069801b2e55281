/*
 * Code 39 tag command whose encoded text is supplied at runtime. ValueName comes from
 * configuration, SetPrintValue stores the data, and PrintValue returns it, empty until it is set.
 */
using BrisaLio.TPS.Cross;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    public class Code39FieldTagPrintCommandConfigurationItem : Code39BasedTagPrintCommandConfigurationItem
    {
        private string _valueName = string.Empty;
        private string _printValue = string.Empty;

        public Code39FieldTagPrintCommandConfigurationItem()
        {
            PrintCommandType = TagPrintCommandType.Code39Field;
        }

        [XConfigurationProperty("", true)]
        public string ValueName => _valueName;
        public override string PrintValue => _printValue;

        public void SetPrintValue(string printValue)
        {
            _printValue = printValue;
        }
    }
}

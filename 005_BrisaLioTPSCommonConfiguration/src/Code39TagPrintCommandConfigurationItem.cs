/*
 * Code 39 tag command that prints fixed text from configuration. PrintValue is sealed to return
 * Value, so no subclass can redirect it to other data.
 */
using BrisaLio.TPS.Cross;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    public class Code39TagPrintCommandConfigurationItem : Code39BasedTagPrintCommandConfigurationItem
    {
        private string _value = string.Empty;

        public Code39TagPrintCommandConfigurationItem()
        {
            PrintCommandType = TagPrintCommandType.Code39;
        }

        [XConfigurationProperty("", true)]
        public string Value => _value;
        public sealed override string PrintValue => Value;
    }
}

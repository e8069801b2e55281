/*
 * Configuration item naming a validator class, which its attribute limits to kinds of
 * IXValueValidator and to the Alias directive, together with a parameter set. Both values are
 * read-only through properties, and the class itself never assigns their fields. DebugView returns
 * Dump with CRLF as the separator.
 */
namespace BrisaLio.Core.Configuration {
    using System;

    [Serializable]
    public class XCustomValueValidatorConfigurationItem : XConfigurationItem {

        private Type _classType;

        private XConfigurationParameterSet _parameters;

        [XConfigurationProperty("", true,
             ValidDirectives = XConfigurationDirectives.Alias,
             IsKindOfType = typeof(IXValueValidator))]
        public Type ClassType {
            get {
                return _classType;
            }
        }

        [XConfigurationProperty("", false)]
        public XConfigurationParameterSet Parameters {
            get {
                return _parameters;
            }
        }

        public override string ToString() {
            return base.ToString();
        }

        public override string DebugView {
            get {
                return this.Dump("\r\n");
            }
        }
    }
}

/*
 * Configuration item holding one language string, read through the read-only Value property, which
 * starts as an empty string. ToString appends it in quotes after the base text.
 */
namespace BrisaLio.Core.Configuration {
    using System;

    [Serializable]
    public sealed class XLanguageStringConfigurationItem : XConfigurationItem {

        private string _value = string.Empty;

        public XLanguageStringConfigurationItem() {
        }

        [XConfigurationProperty("", true)]
        public string Value {
            get {
                return _value;
            }
        }

        public override string ToString() {
            return String.Format("{0}; Value=\"{1}\"", base.ToString(), this.Value);
        }

        public override string DebugView {
            get {
                return this.Dump("\r\n");
            }
        }
    }
}

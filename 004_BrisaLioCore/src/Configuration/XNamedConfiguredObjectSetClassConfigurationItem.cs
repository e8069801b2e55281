/*
 * Configuration item naming a class type. Its attribute restricts the type to kinds of
 * XNamedConfiguredObjectSet and names XTypeValueParser as the property parser. The type is exposed
 * read-only through a field this class never assigns.
 */
namespace BrisaLio.Core.Configuration {
    using System;

    [Serializable]
    public sealed class XNamedConfiguredObjectSetClassConfigurationItem : XConfigurationItem {

        Type _namedConfiguredObjectSetClassType;

        public XNamedConfiguredObjectSetClassConfigurationItem() {
        }

        [XConfigurationProperty("", true,
            IsKindOfType = typeof(XNamedConfiguredObjectSet),
            PropertyParserType = typeof(XTypeValueParser)
            )]
        public Type NamedConfiguredObjectSetClassType {
            get {
                return _namedConfiguredObjectSetClassType;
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

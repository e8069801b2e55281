/*
 * A value parser whose ParseValue sets the result to null and returns false without appending
 * anything to the exception.
 */
namespace BrisaLio.Core.Configuration {
    using System;

    public class XNamedConfiguredObjectSetValueParser : XConfigurationPropertyValueParser {

        public override bool ParseValue(out object parsedPropertyValue, XConfigurationPropertyDescriptor configurationPropertyDescriptor, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, System.Collections.Generic.IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers, ref XConfigurationException exception) {

            parsedPropertyValue = null;
            return false;
        }
    }
}

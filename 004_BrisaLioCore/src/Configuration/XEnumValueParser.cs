/*
 * Converts configuration text to a value of the property's enum type through a case-sensitive
 * Enum.Parse. Empty or whitespace-only text is rejected before parsing with its own message. Any
 * exception from Enum.Parse is reported as an invalid value, and both failure paths return false
 * with a null result.
 */
namespace BrisaLio.Core.Configuration {
    using System;

    public sealed class XEnumValueParser : XConfigurationPropertyValueParser {

        public override bool ParseValue(out object parsedPropertyValue, XConfigurationPropertyDescriptor configurationPropertyDescriptor, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, System.Collections.Generic.IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers, ref XConfigurationException exception) {

            if (String.IsNullOrWhiteSpace(configurationPropertyDescriptor.UnparsedValue)) {

                XConfiguration.AppendConfigurationError(ref exception, String.Format(
                    "[{0}/{1}/{2}] Enumerated value string is empty or whitespace only",
                    configurationPropertyDescriptor.XmlSectionName,
                    configurationPropertyDescriptor.XmlSectionElementName,
                    configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName));

                parsedPropertyValue = null;
                return false;
            }

            try {

                // Enum.Parse also accepts a comma-separated list of names for flag combinations
                // and a numeric string, so "Read, Write" and "5" both succeed, and a number that
                // matches no declared member still parses. With ignoreCase false, "red" fails when
                // the member is Red.
                parsedPropertyValue = Enum.Parse(configurationPropertyDescriptor.PropertyInfo.PropertyType, configurationPropertyDescriptor.UnparsedValue, false);

            } catch {

                XConfiguration.AppendConfigurationError(ref exception, String.Format(
                    "[{0}/{1}/{2}] Enumerated value string '{3}' is not valid",
                    configurationPropertyDescriptor.XmlSectionName,
                    configurationPropertyDescriptor.XmlSectionElementName,
                    configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName,
                    configurationPropertyDescriptor.UnparsedValue));

                parsedPropertyValue = null;
                return false;
            }

            return true;
        }
    }
}

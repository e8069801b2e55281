/*
 * Converts configuration text to a System.Net.IPAddress. Blank text is rejected with its own
 * message; otherwise IPAddress.TryParse decides. Each failure appends an error tagged with
 * section, element and property and returns false with a null value.
 */
namespace BrisaLio.Core.Configuration {
    using System;
    using System.Net;

    public sealed class XIPAddressValueParser : XConfigurationPropertyValueParser {

        public override bool ParseValue(out object parsedPropertyValue, XConfigurationPropertyDescriptor configurationPropertyDescriptor, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, System.Collections.Generic.IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers, ref XConfigurationException exception) {

            if (string.IsNullOrWhiteSpace(configurationPropertyDescriptor.UnparsedValue)) {

                XConfiguration.AppendConfigurationError(ref exception, string.Format(
                    "[{0}/{1}/{2}] IP Address value string is empty or whitespace only",
                    configurationPropertyDescriptor.XmlSectionName,
                    configurationPropertyDescriptor.XmlSectionElementName,
                    configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName));

                parsedPropertyValue = null;
                return false;
            }

            IPAddress ipAddress;

            if (!IPAddress.TryParse(configurationPropertyDescriptor.UnparsedValue, out ipAddress))
            {
                XConfiguration.AppendConfigurationError(ref exception, string.Format(
                    "[{0}/{1}/{2}] IP Address value string '{3}' is not valid",
                    configurationPropertyDescriptor.XmlSectionName,
                    configurationPropertyDescriptor.XmlSectionElementName,
                    configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName,
                    configurationPropertyDescriptor.UnparsedValue));

                parsedPropertyValue = null;
                return false;
            }

            parsedPropertyValue = ipAddress;

            return true;
        }
    }
}

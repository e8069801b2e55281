/*
 * Maps configuration text to one of the static System.Text.Encoding instances by exact,
 * case-sensitive name. "UTF16" and "Unicode" both give Encoding.Unicode, the little-endian UTF-16
 * encoding, while "BigEndianUnicode" gives the big-endian form. The text is neither trimmed nor
 * resolved for directives, so " UTF8" and "utf8" are both rejected.
 */
namespace BrisaLio.Core.Configuration {
    using System;
    using System.Text;

    public sealed class XEncodingValueParser : XConfigurationPropertyValueParser {

        public override bool ParseValue(out object parsedPropertyValue, XConfigurationPropertyDescriptor configurationPropertyDescriptor, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, System.Collections.Generic.IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers, ref XConfigurationException exception) {

            switch (configurationPropertyDescriptor.UnparsedValue) {
                case "ASCII":
                    // The shared static instances are returned, so properties set to the same name
                    // get the same Encoding object.
                    parsedPropertyValue = Encoding.ASCII;
                    return true;
                case "UTF7":
                    parsedPropertyValue = Encoding.UTF7;
                    return true;
                case "UTF8":
                    parsedPropertyValue = Encoding.UTF8;
                    return true;
                case "UTF16":
                case "Unicode":
                    parsedPropertyValue = Encoding.Unicode;
                    return true;
                case "BigEndianUnicode":
                    parsedPropertyValue = Encoding.BigEndianUnicode;
                    return true;
                case "UTF32":
                    parsedPropertyValue = Encoding.UTF32;
                    return true;
            }
            // Anything unmatched, including null text, falls through the switch to this error, and
            // the method returns false with a null value.
            XConfiguration.AppendConfigurationError(ref exception, String.Format(
                "[{0}/{1}/{2}] Invalid encoding value '{3}'",
                configurationPropertyDescriptor.XmlSectionName,
                configurationPropertyDescriptor.XmlSectionElementName,
                configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName,
                configurationPropertyDescriptor.UnparsedValue));

            parsedPropertyValue = null;
            return false;
        }
    }
}

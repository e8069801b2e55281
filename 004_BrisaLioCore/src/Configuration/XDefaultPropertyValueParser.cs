/*
 * Converts a property's raw configuration text into a value of the property's declared type. The
 * text first goes through directive resolution when the aliases special section exists. An empty
 * result is then replaced by the attribute's default, while non-empty text must match the
 * attribute's ValidationRegex. Nullable types are unwrapped; integral types with a radix other
 * than 10 go through XConvert, decimal is parsed with en-US rules, and other types use their
 * TypeDescriptor converter. Each failure appends a message tagged [section/element/property] to
 * the shared exception and returns false with a null value.
 */
namespace BrisaLio.Core.Configuration {
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text.RegularExpressions;

    public sealed class XDefaultPropertyValueParser : XConfigurationPropertyValueParser {

        public override bool ParseValue(out object parsedPropertyValue, XConfigurationPropertyDescriptor configurationPropertyDescriptor, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, System.Collections.Generic.IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers, ref XConfigurationException exception) {
            string resolveError;

            // get the allowed directives
            XConfigurationDirectives validDirectives = configurationPropertyDescriptor.ConfigurationPropertyAttribute.ValidDirectives;

            // A local copy is resolved and rewritten, so the descriptor's UnparsedValue keeps the
            // original text.
            string unparsedValue = configurationPropertyDescriptor.UnparsedValue;

            // only resolve the property values if the alias section exists
            if (specialSections.ContainsSection(XConfiguration.AliasesSectionName)) {

                // try to resolve any resolution directives present in text
                if (!XConfigurationPropertyValueParser.ResolvePropertyValue(ref unparsedValue, configurationPropertyDescriptor.ConfigurationPropertyAttribute.IsRequired, validDirectives,
                    configurationDirectiveTokens, specialSections, encryptionProvider, XConfiguration.DefaultListDelimiter, out resolveError)) {

                    XConfiguration.AppendConfigurationError(ref exception, String.Format(
                        "[{0}/{1}/{2}] Error resolving property value ({3})",
                        configurationPropertyDescriptor.XmlSectionName,
                        configurationPropertyDescriptor.XmlSectionElementName,
                        configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName,
                        resolveError));

                    parsedPropertyValue = null;
                    return false;
                }
            }

            // check value against validation expressions
            if (String.IsNullOrEmpty(unparsedValue)) {
 
                // maybe use default
                if (null != configurationPropertyDescriptor.ConfigurationPropertyAttribute.DefaultValue) {
                    // The default is used as it stands: it skips the ValidationRegex check below
                    // and is not resolved, since resolution has already run.
                    unparsedValue = configurationPropertyDescriptor.ConfigurationPropertyAttribute.DefaultValue;
                } else {
                    // With no default, null is normalised to an empty string; for a Nullable type
                    // that empty text becomes a null result below.
                    unparsedValue = String.Empty;
                }
            } else {

                // The regex only sees non-empty text, and it sees it after any directive
                // resolution, so it checks the resolved value rather than an alias reference.
                Regex validationRegex = configurationPropertyDescriptor.ConfigurationPropertyAttribute.ValidationRegex;
                if (null != validationRegex) {
                    if (!validationRegex.IsMatch(unparsedValue)) {
                        XConfiguration.AppendConfigurationError(ref exception, String.Format(
                            "[{0}/{1}/{2}] Invalid property value '{3}'",
                            configurationPropertyDescriptor.XmlSectionName,
                            configurationPropertyDescriptor.XmlSectionElementName,
                            configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName,
                            unparsedValue.ToString()));

                        parsedPropertyValue = null;
                        return false;
                    }
                }
            }   // parse value

            // see if nullable
            Type propertyType = configurationPropertyDescriptor.PropertyInfo.PropertyType;

            // get the type specfication
            if (propertyType.IsGenericType) {
                // Only a Nullable<T> accepts empty text as null. Any generic type is then parsed
                // as its first type argument, so an int? holding "42" converts as Int32 and yields
                // 42.
                if (String.IsNullOrEmpty(unparsedValue) && null != Nullable.GetUnderlyingType(propertyType)) {
                    parsedPropertyValue = null;
                    return true;
                }
                propertyType = propertyType.GenericTypeArguments[0];
            }

            try {
                // check radices
                if (10 != configurationPropertyDescriptor.ConfigurationPropertyAttribute.Radix) {
                    switch (Type.GetTypeCode(propertyType)) {
                        case TypeCode.Int32:
                            int Int32ParseValue;

                            // A failed TryParse for Int32 or UInt16 is raised as a format error
                            // and reported by the catches below.
                            if (!XConvert.TryParseInt32(unparsedValue, configurationPropertyDescriptor.ConfigurationPropertyAttribute.Radix, out Int32ParseValue)) {
                                throw new FormatException(String.Format("'{0}' is not a valid Int32 value in radix {1}", unparsedValue, configurationPropertyDescriptor.ConfigurationPropertyAttribute.Radix));
                            }
                            parsedPropertyValue = Int32ParseValue;
                            return true;
                        case TypeCode.Byte:
                            // Any exception from the XConvert.Parse calls is reported by the
                            // catches below.
                            parsedPropertyValue = XConvert.Parse<Byte>(unparsedValue, configurationPropertyDescriptor.ConfigurationPropertyAttribute.Radix);
                            return true;
                        case TypeCode.Int16:
                            parsedPropertyValue = XConvert.Parse<Int16>(unparsedValue, configurationPropertyDescriptor.ConfigurationPropertyAttribute.Radix);
                            return true;
                        case TypeCode.UInt16:
                            UInt16 UInt16ParseValue;

                            if (!XConvert.TryParseUInt16(unparsedValue, configurationPropertyDescriptor.ConfigurationPropertyAttribute.Radix, out UInt16ParseValue)) {
                                throw new FormatException(String.Format("'{0}' is not a valid UInt16 value in radix {1}", unparsedValue, configurationPropertyDescriptor.ConfigurationPropertyAttribute.Radix));
                            }
                            parsedPropertyValue = UInt16ParseValue;
                            return true;
                        case TypeCode.UInt32:
                            parsedPropertyValue = XConvert.Parse<UInt32>(unparsedValue, configurationPropertyDescriptor.ConfigurationPropertyAttribute.Radix);
                            return true;
                        case TypeCode.Int64:
                            parsedPropertyValue = XConvert.Parse<Int64>(unparsedValue, configurationPropertyDescriptor.ConfigurationPropertyAttribute.Radix);
                            return true;
                        case TypeCode.UInt64:
                            parsedPropertyValue = XConvert.Parse<UInt64>(unparsedValue, configurationPropertyDescriptor.ConfigurationPropertyAttribute.Radix);
                            return true;
                    }
                }
                // decimal special processing
                if (typeof(decimal) == propertyType)
                {
                    // decimal ignores the radix and parses with NumberStyles.Any under en-US rules
                    // whatever the current culture, so "$1,234.50" gives 1234.50 and "(5)" gives
                    // -5.
                    parsedPropertyValue = decimal.Parse(unparsedValue, System.Globalization.NumberStyles.Any, new System.Globalization.CultureInfo("en-US"));
                    return true;
                }

                // ConvertFrom(object) uses the current culture. A converter that cannot convert
                // from string throws NotSupportedException, which the first catch handles.
                parsedPropertyValue = TypeDescriptor.GetConverter(propertyType).ConvertFrom(unparsedValue);
                return true;

            } catch (System.NotSupportedException) {

                XConfiguration.AppendConfigurationError(ref exception, String.Format(
                    "[{0}/{1}/{2}] Property value string '{3}' cannot be converted to type '{4}'",
                    configurationPropertyDescriptor.XmlSectionName,
                    configurationPropertyDescriptor.XmlSectionElementName,
                    configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName,
                    unparsedValue,
                    propertyType.ToString()));

                parsedPropertyValue = null;
                return false;

            } catch (Exception ex) {

                XConfiguration.AppendConfigurationError(ref exception, String.Format(
                    "[{0}/{1}/{2}] Parsing property value string '{3}' threw exception: {4}",
                    configurationPropertyDescriptor.XmlSectionName,
                    configurationPropertyDescriptor.XmlSectionElementName,
                    configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName,
                    unparsedValue,
                    ex.Message));

                parsedPropertyValue = null;
                return false;
            }
        }
    }
}

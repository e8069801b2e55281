/*
 * Parses text of the form type, pair delimiter, value into an XConfiguredObject that keeps the raw
 * value text alongside a value converted to the named type. ParseValue takes the text, section and
 * element names and the attribute's ObjectValuePairDelimiter from the descriptor and passes them
 * to the static ParseObjectValuePair, which other code in the assembly can also call. Errors are
 * appended to the shared exception, and the method returns false with a null result.
 */
namespace BrisaLio.Core.Configuration {
    using System;

    public class XConfiguredObjectValueParser : XConfigurationPropertyValueParser {

        /// <summary>
        /// Integral types accept surrounding whitespace and a leading or trailing sign, and read
        /// digits as decimal, so "10" parses as ten.
        /// </summary>
        private const System.Globalization.NumberStyles AnyNumberStyleFormatFlags =
            System.Globalization.NumberStyles.AllowLeadingWhite |
            System.Globalization.NumberStyles.AllowTrailingWhite |
            System.Globalization.NumberStyles.AllowLeadingSign |
            System.Globalization.NumberStyles.AllowTrailingSign;

        /// <summary>
        /// Parameter properties are labelled "Parameter:Name" in error messages, which tells them
        /// apart from plain properties of the same element.
        /// </summary>
        public override bool ParseValue(out object parsedPropertyValue, XConfigurationPropertyDescriptor configurationPropertyDescriptor, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, System.Collections.Generic.IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers, ref XConfigurationException exception) {
            parsedPropertyValue = null;
            return ParseObjectValuePair(out parsedPropertyValue, configurationPropertyDescriptor.UnparsedValue, configurationPropertyDescriptor.XmlSectionName, configurationPropertyDescriptor.XmlSectionElementName, configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName, configurationPropertyDescriptor.ConfigurationPropertyAttribute.ObjectValuePairDelimiter, ref exception);
        }
        internal static bool ParseObjectValuePair(out object parsedObject, string unparsedPair, string xmlSectionName, string xmlElementName, string propertyName, string pairDelimiter, ref XConfigurationException exception) {

            parsedObject = null;

            // try to parse the "Value" portion into a fixed Type
            String[] items = unparsedPair.Split(new string[] { pairDelimiter }, StringSplitOptions.RemoveEmptyEntries);

            string typeText = String.Empty;
            string valueText = String.Empty;

            // Empty pieces are discarded by the split, so with delimiter ":" the text "Int32:42"
            // gives type Int32 and value 42. Both "hello" and ":hello" give one piece and default
            // to string, while "a:b:c" gives three pieces and is rejected.
            if (2 == items.Length) {

                typeText = items[0];
                valueText = items[1];

            } else if (1 == items.Length) {

                typeText = "string";
                valueText = items[0];

            } else {

                exception.AppendError(String.Format("Section '{0}', Element '{1}', Property {2}; Invalid Object Value Pair '{3}'", xmlSectionName, xmlElementName, propertyName, unparsedPair));
                return false;
            }

            object parsedValue = null;

            try {

                // Type names match exactly and case-sensitively: "string" and "bool" are lower
                // case, while the numeric and date names use the CLR spelling such as "Int32", so
                // "int32" falls to the unknown-type error.
                switch (typeText) {
                    case "string":
                        parsedValue = valueText;
                        break;
                    case "bool":
                        parsedValue = (XConfigurationPropertyValueParser.IsTrue(valueText, true));
                        break;
                    case "Byte":
                        // None of the Parse calls here passes a culture, so the current culture's
                        // sign symbols apply, and for Decimal, Double, Single and DateTime so do
                        // its separators and date formats.
                        parsedValue = Byte.Parse(valueText, AnyNumberStyleFormatFlags);
                        break;
                    case "SByte":
                        parsedValue = SByte.Parse(valueText, AnyNumberStyleFormatFlags);
                        break;
                    case "Char":
                        // Only the first character is kept, so "xyz" gives 'x'; the split removed
                        // empty pieces, so valueText has at least one character here.
                        parsedValue = valueText[0];
                        break;
                    case "DateTime":
                        parsedValue = DateTime.Parse(valueText);
                        break;
                    case "Decimal":
                        // NumberStyles.Number allows surrounding white, a leading or trailing
                        // sign, a decimal point and thousands separators but no exponent, so
                        // "1,234.5" parses under a culture using those symbols while "1e3" is
                        // rejected.
                        parsedValue = Decimal.Parse(valueText, System.Globalization.NumberStyles.Number);
                        break;
                    case "Double":
                        parsedValue = Double.Parse(valueText, System.Globalization.NumberStyles.Number);
                        break;
                    case "Single":
                        parsedValue = Single.Parse(valueText, System.Globalization.NumberStyles.Number);
                        break;
                    case "Int16":
                        parsedValue = Int16.Parse(valueText, AnyNumberStyleFormatFlags);
                        break;
                    case "UInt16":
                        parsedValue = UInt16.Parse(valueText, AnyNumberStyleFormatFlags);
                        break;
                    case "Int32":
                        parsedValue = Int32.Parse(valueText, AnyNumberStyleFormatFlags);
                        break;
                    case "UInt32":
                        parsedValue = UInt32.Parse(valueText, AnyNumberStyleFormatFlags);
                        break;
                    case "Int64":
                        parsedValue = Int64.Parse(valueText, AnyNumberStyleFormatFlags);
                        break;
                    case "UInt64":
                        parsedValue = UInt64.Parse(valueText, AnyNumberStyleFormatFlags);
                        break;
                    case "Object":
                        throw new NotImplementedException("Object creation is not yet implemented!");
                    case "Object+":
                        throw new NotImplementedException("Preconstructed Object creation is not yet implemented!");
                    default:
                        exception.AppendError(String.Format("Section '{0}', Element '{1}', Property {2}; Unknown Object Type '{3}'", xmlSectionName, xmlElementName, propertyName, typeText));
                        return false;
                }
            } catch {
                exception.AppendError(String.Format("Section '{0}', Element '{1}', Property {2}; Property Value '{3}' not valid for Type '{4}'", xmlSectionName, xmlElementName, propertyName, valueText, typeText));
                return false;
            }

            // create the new XConfiguredObject entry
            parsedObject = new XConfiguredObject(valueText, parsedValue);

            return true;
        }
    }
}

using System;
using System.Collections.Generic;

namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// Base of the parsers that turn a property's text into its value, with the directive
    /// resolution (alias, encryption, language string, special characters) they share.
    /// </summary>
    public abstract class XConfigurationPropertyValueParser
    {
        public abstract bool ParseValue(out object parsedPropertyValue, XConfigurationPropertyDescriptor configurationPropertyDescriptor,
            XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections,
            IXConfigurationEncryptionProvider encryptionProvider, IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers,
            ref XConfigurationException exception);

        public static bool IsTrue(string value)
        {
            return IsTrue(value, true);
        }

        public static bool IsTrue(string value, bool ignoreCase)
        {
            if (value == null)
                return false;
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            value = value.Trim();
            return string.Equals(value, "true", comparison) || string.Equals(value, "yes", comparison) || value == "1";
        }

        internal static bool IsFalse(string value)
        {
            value = value?.Trim();
            return string.Equals(value, "false", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "no", StringComparison.OrdinalIgnoreCase) || value == "0";
        }

        /// <summary>
        /// Resolves the directives the property allows at the start of the value: an alias
        /// ("@:name", followed through chains), a language string ("$:name"), an encrypted value
        /// ("~:text", decrypted) and special character symbols ("{CR}"). A token the property does
        /// not allow leaves the text as written.
        /// </summary>
        public static bool ResolvePropertyValue(ref string propertyValue, bool isRequired, XConfigurationDirectives validDirectives,
            XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections,
            IXConfigurationEncryptionProvider encryptionProvider, string listDelimiter, out string error)
        {
            error = null;
            if (propertyValue == null)
                propertyValue = string.Empty;
            var seen = new HashSet<string>();
            while ((validDirectives & XConfigurationDirectives.Alias) != 0 && configurationDirectiveTokens.IsAliased(propertyValue))
            {
                string aliasName = propertyValue.Substring(configurationDirectiveTokens.AliasDirectiveToken.Length);
                XConfigurationItemSection aliases;
                XAliasConfigurationItem alias;
                if (!seen.Add(aliasName))
                {
                    error = $"Alias '{aliasName}' is circular";
                    return false;
                }
                if (specialSections == null || !specialSections.TryGetSection(XConfiguration.AliasesSectionName, out aliases) ||
                    !aliases.Find(aliasName, out alias))
                {
                    error = $"Alias '{aliasName}' does not exist";
                    return false;
                }
                propertyValue = alias.Value ?? string.Empty;
            }
            if ((validDirectives & XConfigurationDirectives.LanguageString) != 0 && configurationDirectiveTokens.IsLanguageString(propertyValue))
            {
                string name = propertyValue.Substring(configurationDirectiveTokens.LanguageStringDirectiveToken.Length);
                XConfigurationItemSection strings;
                XLanguageStringConfigurationItem languageString;
                if (specialSections == null || !specialSections.TryGetSection(XConfiguration.LanguageStringsSectionName, out strings) ||
                    !strings.Find(name, out languageString))
                {
                    error = $"Language string '{name}' does not exist";
                    return false;
                }
                propertyValue = languageString.Value ?? string.Empty;
            }
            if ((validDirectives & XConfigurationDirectives.Encrypt) != 0 && configurationDirectiveTokens.IsEncrypted(propertyValue))
            {
                try
                {
                    propertyValue = encryptionProvider.Decrypt(propertyValue.Substring(configurationDirectiveTokens.EncryptDirectiveToken.Length));
                }
                catch (Exception e)
                {
                    error = $"Unable to decrypt value ({e.Message})";
                    return false;
                }
            }
            if ((validDirectives & XConfigurationDirectives.SpecialCharacters) != 0)
                propertyValue = XSpecialCharacters.ReplaceSymbols(propertyValue);
            if (isRequired && string.IsNullOrEmpty(propertyValue))
            {
                error = "Required value is empty";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits "{Name:=a|ClassName:=B|X:=1}" (braces optional) into its name-value pairs; each
        /// value is resolved for aliases.
        /// </summary>
        protected static bool ResolvePropertyValuePairs(string sectionName, string itemName, string propertyName, string unparsedValue,
            string setDelimiter, string pairDelimiter, XConfigurationDirectiveTokens configurationDirectiveTokens,
            XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider,
            out Dictionary<string, string> namedValues, ref XConfigurationException exception)
        {
            namedValues = new Dictionary<string, string>();
            string text = unparsedValue.Trim();
            if (text.StartsWith("{") && text.EndsWith("}"))
                text = text.Substring(1, text.Length - 2);
            bool result = true;
            foreach (string pair in text.Split(new[] { setDelimiter }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (string.IsNullOrWhiteSpace(pair))
                    continue;
                int at = pair.IndexOf(pairDelimiter, StringComparison.Ordinal);
                if (at < 0)
                {
                    XConfiguration.AppendConfigurationError(ref exception,
                        $"[{sectionName}/{itemName}/{propertyName}] '{pair.Trim()}' is not a name{pairDelimiter}value pair");
                    result = false;
                    continue;
                }
                string name = pair.Substring(0, at).Trim();
                string value = pair.Substring(at + pairDelimiter.Length).Trim();
                string error;
                if (!ResolvePropertyValue(ref value, false, XConfigurationDirectives.Alias, configurationDirectiveTokens, specialSections,
                    encryptionProvider, XConfiguration.DefaultListDelimiter, out error))
                {
                    XConfiguration.AppendConfigurationError(ref exception, $"[{sectionName}/{itemName}/{propertyName}/{name}] {error}");
                    result = false;
                    continue;
                }
                if (namedValues.ContainsKey(name))
                {
                    XConfiguration.AppendConfigurationError(ref exception, $"[{sectionName}/{itemName}/{propertyName}] Duplicate name '{name}'");
                    result = false;
                    continue;
                }
                namedValues.Add(name, value);
            }
            return result;
        }
    }
}

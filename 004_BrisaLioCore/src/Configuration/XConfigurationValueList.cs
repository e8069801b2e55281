using System;
using System.Collections;
using System.Collections.Generic;

namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// A delimited list of strings read from one property value; each element is resolved for the
    /// directives the property allows.
    /// </summary>
    [Serializable]
    public class XConfigurationValueList : IEnumerable<string>
    {
        private readonly List<string> _values = new List<string>();
        private readonly string _delimiter;

        public XConfigurationValueList(string valueList, XConfigurationDirectives validDirectives)
            : this(valueList, validDirectives, XConfiguration.DefaultListDelimiter) { }

        public XConfigurationValueList(string valueList, XConfigurationDirectives validDirectives, string delimiter)
            : this(valueList, validDirectives, new XConfigurationDirectiveTokens(), new XSpecialConfigurationSections(),
                  new XDefaultConfigurationEncryptionProvider(), delimiter) { }

        public XConfigurationValueList(string valueList, XConfigurationDirectives validDirectives,
            XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections,
            IXConfigurationEncryptionProvider encryptionProvider, string delimiter)
        {
            _delimiter = delimiter;
            if (string.IsNullOrEmpty(valueList))
                return;
            foreach (string element in valueList.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries))
            {
                string value = element.Trim();
                string error;
                if (!XConfigurationPropertyValueParser.ResolvePropertyValue(ref value, false, validDirectives, configurationDirectiveTokens,
                    specialSections, encryptionProvider, delimiter, out error))
                    throw new XConfigurationException(XConfiguration.DefaultConfigurationExceptionMessage, error);
                _values.Add(value);
            }
        }

        public int Count { get { return _values.Count; } }

        public string this[int index] { get { return _values[index]; } }

        public string Delimiter { get { return _delimiter; } }

        public bool Contains(string value)
        {
            return _values.Contains(value);
        }

        /// <summary>Resolves every element of a delimited value in place.</summary>
        public static bool ResolveValueList(ref string valueList, XConfigurationDirectives validDirectives,
            XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections,
            IXConfigurationEncryptionProvider encryptionProvider, string delimiter, out string error)
        {
            error = null;
            if (string.IsNullOrEmpty(valueList))
                return true;
            var resolved = new List<string>();
            foreach (string element in valueList.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries))
            {
                string value = element.Trim();
                if (!XConfigurationPropertyValueParser.ResolvePropertyValue(ref value, false, validDirectives, configurationDirectiveTokens,
                    specialSections, encryptionProvider, delimiter, out error))
                    return false;
                resolved.Add(value);
            }
            valueList = string.Join(delimiter, resolved);
            return true;
        }

        public override string ToString()
        {
            return string.Join(_delimiter, _values);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _values.GetEnumerator();
        }
    }
}

/*
 * Holds configured objects keyed by member name, parsed from one text in which a set delimiter
 * separates members and a pair delimiter separates each name from its value. Parsing runs once, in
 * the constructors. The directive tokens, special sections and encryption provider are either
 * passed in or fetched for a configuration name, by default
 * "BrisaLio.Core.Configuration.DefaultName". Each value goes through directive resolution before
 * it is stored, and ToString writes the members back out with the current delimiters.
 */
namespace BrisaLio.Core.Configuration {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Text;

    [Serializable]
    public class XNamedConfiguredObjectSet : IEnumerable<KeyValuePair<string, XConfiguredObject>> {

        /// <summary>
        /// Keys use the default ordinal, case-sensitive comparer, so "Port" and "port" are separate
        /// members.
        /// </summary>
        Dictionary<string, XConfiguredObject> _namedConfiguredObjectSet = new Dictionary<string, XConfiguredObject>();

        /// <summary>
        /// Both delimiters start from the XConfiguration defaults. The delimiter-taking
        /// constructors replace them before parsing, since _FromString splits with these fields.
        /// </summary>
        string _namedConfiguredObjectSetDelimiter = XConfiguration.DefaultParameterSetDelimiter;

        string _namedConfiguredObjectSetPairDelimiter = XConfiguration.DefaultParameterPairDelimiter;

        string _namedConfiguredObjectSetClassName = String.Empty;

        public XNamedConfiguredObjectSet(string objectValueString) : this("BrisaLio.Core.Configuration.DefaultName", objectValueString) {
        }

        public XNamedConfiguredObjectSet(string configurationName, string objectValueString) {
            this._FromString(configurationName, objectValueString);
        }

        public XNamedConfiguredObjectSet(string objectValueString, string setDelimiter, string pairDelimiter) : this("BrisaLio.Core.Configuration.DefaultName", objectValueString, setDelimiter, pairDelimiter) {
        }

        public XNamedConfiguredObjectSet(string configurationName, string objectValueString, string setDelimiter, string pairDelimiter) {

            this._namedConfiguredObjectSetDelimiter = setDelimiter;
            this._namedConfiguredObjectSetPairDelimiter = pairDelimiter;

            this._FromString(configurationName, objectValueString);
        }

        public XNamedConfiguredObjectSet(string objectValueString, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider) {
            this._FromString(configurationDirectiveTokens, specialSections, encryptionProvider, objectValueString);
        }

        public XNamedConfiguredObjectSet(string objectValueString, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, string setDelimiter, string pairDelimiter) {

            this._namedConfiguredObjectSetDelimiter = setDelimiter;
            this._namedConfiguredObjectSetPairDelimiter = pairDelimiter;

            this._FromString(configurationDirectiveTokens, specialSections, encryptionProvider, objectValueString);
        }

        /// <summary>
        /// Leaves the set empty with the default delimiters; AddConfiguredObject and the internal
        /// delimiter setters can then fill it.
        /// </summary>
        public XNamedConfiguredObjectSet() {
        }

        public string SetDelimiter {
            get {
                return this._namedConfiguredObjectSetDelimiter;
            }
        }

        public string PairDelimiter {
            get {
                return this._namedConfiguredObjectSetPairDelimiter;
            }
        }

        /// <summary>
        /// A missing name throws KeyNotFoundException from the dictionary; TryGetValue avoids that.
        /// </summary>
        public XConfiguredObject this[string objectName] {
            get {
                return _namedConfiguredObjectSet[objectName];
            }
        }

        public ReadOnlyCollection<string> ObjectNames
        {
            get
            {
                // The keys are copied into a new list on each call, so the returned collection
                // does not follow later changes to the set; its order is the dictionary's
                // enumeration order.
                List<string> nameList = new List<string>(this._namedConfiguredObjectSet.Keys);

                return new ReadOnlyCollection<string>(nameList);
            }
        }

        public bool TryGetValue(string memberValueName, out XConfiguredObject memberValue) {
            return (_namedConfiguredObjectSet.TryGetValue(memberValueName, out memberValue));
        }

        /// <summary>
        /// The base check accepts every set and leaves errors untouched; because it is virtual, a
        /// derived set class can override it.
        /// </summary>
        public virtual bool ValidateNamedConfiguredObjectSet(string sectionName, string namedConfiguredObjectSetName, ref System.Collections.Generic.List<string> errors) {

            return true;
        }

        public override string ToString() {
            StringBuilder result = new StringBuilder();

            // first puts the set delimiter between entries only: with ";" and "=", members a=1 and
            // b=2 come out as "a=1;b=2". A class name, when set, is written first as its own name
            // and value entry.
            bool first = true;

            // add the class name if set
            if (!String.IsNullOrEmpty(_namedConfiguredObjectSetClassName)) {
                result.Append(XConfiguration.NamedConfiguredObjectSetClassNameParameterName);
                result.Append(_namedConfiguredObjectSetPairDelimiter);
                result.Append(_namedConfiguredObjectSetClassName);

                first = false;
            }

            foreach (KeyValuePair<string, XConfiguredObject> nvp in this._namedConfiguredObjectSet) {

                if (!first) {
                    result.Append(_namedConfiguredObjectSetDelimiter);
                }
                first = false;
                result.Append(nvp.Key);
                result.Append(_namedConfiguredObjectSetPairDelimiter);
                result.Append(nvp.Value.ConfigurationText);
            }

            return result.ToString();
        }

        private void _FromString(string configurationName, string objectValueString) {
            this._FromString(
                XConfiguration.GetConfigurationDirectiveTokens(configurationName),
                XConfiguration.GetSpecialSections(configurationName),
                XConfiguration.GetEncryptionProvider(configurationName),
                objectValueString);
        }

        private void _FromString(
            XConfigurationDirectiveTokens configurationDirectiveTokens,
            XSpecialConfigurationSections specialSections,
            IXConfigurationEncryptionProvider encryptionProvider,
            string objectValueString) {
            string resolveError;

            // Empty segments are dropped, so "a=1;;b=2" with ";" and "=" gives two members.
            IEnumerable<string> objectValueArray = objectValueString.Split(
                new string[] { this._namedConfiguredObjectSetDelimiter },
                StringSplitOptions.RemoveEmptyEntries);

            foreach (string nameValuePairString in objectValueArray) {
                // The split stops at two pieces, so a value may contain the pair delimiter:
                // "url=x=y" gives name "url" and value "x=y".
                string[] nameValueArray = nameValuePairString.Split(new string[] { this._namedConfiguredObjectSetPairDelimiter }, 2, StringSplitOptions.None);
                string memberValueName = nameValueArray[0].Trim();
                string unparsedMemberValue = nameValueArray[1]; // don't trim this value yet

                // resolve any directives present in text
                if (!XConfigurationPropertyValueParser.ResolvePropertyValue(ref unparsedMemberValue, false, XConfigurationDirectives.None,
                    configurationDirectiveTokens, specialSections, encryptionProvider,
                    XConfiguration.DefaultListDelimiter, out resolveError)) {
                    throw new XConfigurationException(String.Format("Member Value Set '{0}', Member '{1}', Error: '{2}'",
                        objectValueString, memberValueName, resolveError));
                }

                // add value only if not empty (empty members can be valid)
                if (!String.IsNullOrEmpty(unparsedMemberValue)) {
                    // Members whose resolved value is empty are never added, so "a=;a=1" keeps a=1
                    // without a duplicate error. "a=1; a=2" fails, because names are trimmed
                    // before the key check.
                    try {
                        this._namedConfiguredObjectSet.Add(
                            memberValueName,
                            new XConfiguredObject(memberValueName, unparsedMemberValue));
                    } catch (ArgumentException ex) {
                        throw new XConfigurationException(String.Format("Member Value Set '{0}', Member '{1}', Error: Duplicate Member Value Name",
                            objectValueString, memberValueName), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike parsing, a duplicate name here surfaces as the dictionary's own
        /// ArgumentException.
        /// </summary>
        internal void AddConfiguredObject(string objectName, XConfiguredObject configuredObject) {
            this._namedConfiguredObjectSet.Add(objectName, configuredObject);
        }

        /// <summary>
        /// Changing a delimiter after construction re-splits nothing; it only changes how ToString
        /// joins the stored members.
        /// </summary>
        internal void SetSetDelimiter(string setDelimiter) {
            this._namedConfiguredObjectSetDelimiter = setDelimiter;
        }

        internal void SetPairDelimiter(string pairDelimiter) {
            this._namedConfiguredObjectSetPairDelimiter = pairDelimiter;
        }

        #region IEnumerable<KeyValuePair<string,XConfiguredObject>> Members

        /// <summary>
        /// Both enumerators walk the live dictionary, so changing the set during enumeration throws
        /// InvalidOperationException.
        /// </summary>
        IEnumerator<KeyValuePair<string, XConfiguredObject>> IEnumerable<KeyValuePair<string, XConfiguredObject>>.GetEnumerator() {
            return this._namedConfiguredObjectSet.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return this._namedConfiguredObjectSet.GetEnumerator();
        }

        #endregion

    }
}

using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Collections.Generic;

namespace BrisaLio.Core.Configuration
{
    //------------------------------------------------------------
    //              XConfigurationParameter Class
    //------------------------------------------------------------
    
    /// <summary>
    /// The XConfigurationParameter structure encapsulates a parameter pair; a key (name) and a value.
    /// </summary>
    [Serializable]
    public struct XConfigurationParameter {
        /// <summary>
        /// This is a struct, so default(XConfigurationParameter) has a null key and value and
        /// bypasses the constructor checks.
        /// </summary>
        private string _key;
        private string _value;

        /// <summary>
        /// The constructor takes the key (name) and value to initialize the object.
        /// </summary>
        public XConfigurationParameter(string key, string value) {
            // The key must not be blank. The value may be empty but not null.
            XArgumentChecker.ThrowIfNullOrWhitespace(key,"key");
            XArgumentChecker.ThrowIfNull(value,"value");
            _key = key;
            _value = value;
        }

        /// <summary>
        /// The Key property is the parameter name.
        /// </summary>
        public string Key { get { return _key; } }

        /// <summary>
        /// The Value property is the parameter value(s). 
        /// </summary>
        public string Value { get { return _value; } }
        /// <summary>
        /// The ToValueList() method converts the Value(s) to a ConfigurationValueList.
        /// </summary>
        public XConfigurationValueList ToValueList() {
            // The value is split with no directives applied, so directive tokens in the value stay
            // literal text.
            return new XConfigurationValueList(_value,XConfigurationDirectives.None);
        }
        /// <summary>
        /// The ToValueList() method converts the Value(s) to a ConfigurationValueList.
        /// </summary>
        public XConfigurationValueList ToValueList(string delimiter) {
            return new XConfigurationValueList(_value,XConfigurationDirectives.None,delimiter);
        }
    }
    //------------------------------------------------------------
    //              XConfigurationParameterSet Class
    //------------------------------------------------------------
   
    /// <summary>
    /// The ConfigurationParameterList class parses an Xml element <xItem> attribute named Parameters into a collection
    /// of key value (name/value) pairs.
    /// </summary>
    [Serializable]
    public class XConfigurationParameterSet : IEnumerable<KeyValuePair<string, XConfigurationParameter>> {

        //----------------------------------------------------
        // LEGACY CTORS
        //----------------------------------------------------
        /// <summary>
        /// The constructor takes the argument 'parameterString' which should contain the parametername:=value pairs delimited 
        /// by '|'--"ppname1:=valuea|ppname2:=valueb". The constructor parses the parameter string and
        /// places the parameter pairs in the encapsulated Dictionary
        /// </summary>
        public XConfigurationParameterSet(string parameterString) : this(XConfiguration.DefaultConfigurationName, parameterString) {}

        /// <summary>
        /// Parameter names are compared ordinally and case-sensitively, so "Name" and "name" are
        /// different parameters.
        /// </summary>
        private Dictionary<string, XConfigurationParameter> _dictionary = new Dictionary<string, XConfigurationParameter>();
        private string _parameterSetDelimiter = XConfiguration.DefaultParameterSetDelimiter;
        private string _parameterPairDelimiter = XConfiguration.DefaultParameterPairDelimiter;
        /// <summary>
        /// When this is set, ToString puts a ParametersName pair first. It is never stored in
        /// _dictionary.
        /// </summary>
        private string _parametersClassName = string.Empty;

        /// <summary>
        /// The constructor requires a configuration name and a parameter string of the format Parameter:=Value pairs.
        /// </summary>
        public XConfigurationParameterSet(string configurationName, string parameterString) {
            // This resolves the tokens, special sections and encryption provider of the named
            // configuration. The name must be loaded, or the lookup in XConfiguration throws.
            _FromString(configurationName,parameterString);
        }

        /// <summary>
        /// The constructor requires a parameter string and the set and pair delimiters to use instead of 
        /// the default delimiters.
        /// </summary>
        public XConfigurationParameterSet(string parameterString, string parameterSetDelimiter, string parameterPairDelimiter) : 
            this(XConfiguration.DefaultConfigurationName,parameterString, parameterSetDelimiter, parameterPairDelimiter) {}
        /// <summary>
        /// The constructor requires a configuration name, a parameter string and the set and pair delimiters to use instead of 
        /// the default delimiters.
        /// </summary>
        public XConfigurationParameterSet(string configurationName, string parameterString, string parameterSetDelimiter, string parameterPairDelimiter) {
            // The delimiters must be set before parsing, because _FromString reads these fields.
            _parameterSetDelimiter = parameterSetDelimiter;
            _parameterPairDelimiter = parameterPairDelimiter;
            _FromString(configurationName,parameterString);
        }

        //--------------------------------------------------
        // LEGACY CTORS -- END
        //--------------------------------------------------

        /// <summary>
        /// The constructor requires as input a parameterSet string and uses the relevant configuration information to process the directives, special sections,
        /// and encryption composed into the parameter set, and it builds the parameter set from that information.
        /// </summary>
        public XConfigurationParameterSet(string parameterString, 
                                          XConfigurationDirectiveTokens configurationDirectiveTokens, 
                                          XSpecialConfigurationSections specialSections, 
                                          IXConfigurationEncryptionProvider encryptionProvider,
                                          string parameterSetDelimiter,
                                          string parameterPairDelimiter) {
            _parameterSetDelimiter = parameterSetDelimiter;
            _parameterPairDelimiter = parameterPairDelimiter;
            _FromString(configurationDirectiveTokens, specialSections, encryptionProvider, parameterString);
        }

        /// <summary>
        /// The constructor creates an empty ParameterSet instance.
        /// </summary>
        public XConfigurationParameterSet() {}

        /// <summary>
        /// The ParameterSetDelimiter property which returns the string used to separate the
        /// element of a parameter set. The default is the delimiter specified by XConfiguration.DefaultParameterSetDelimiter.
        /// </summary>
        public string ParameterSetDelimiter {
            get {
                return  _parameterSetDelimiter;
            }
        }

        /// <summary>
        /// The ParameterPairDelimiter property which returns th string used to separate the parameter name and the
        /// parameter value in a parameter element of a parameter set. The default is the delimiter specified by 
        /// XConfiguration.DefaultParameterPairDelimiter
        /// </summary>
        public string ParameterPairDelimiter {
            get {
                return _parameterPairDelimiter;
            }
        }

        /// <summary>
        /// The ParameterList indexer uses the parameter name to lookup and return the encapsulate parameter value.
        /// </summary>
        public XConfigurationParameter this[string parameterName] {
             get {
                return _dictionary[parameterName];
             }
        } 

        /// <summary>
        /// The ParameterNames property returns a ReadOnlyCollection containing the names of the parameters held in this 
        /// instance.
        /// </summary>
        public ReadOnlyCollection<String> ParameterNames {
            get {
                // The names are copied into a snapshot, so later AddParameter calls do not change
                // a collection already returned.
                List<String> names = new List<string>(_dictionary.Keys);
                return new ReadOnlyCollection<string>(names);
            }
        }

        /// <summary>
        /// The TryGetValue() method seeks the named parameter and returns true if the parameter is found and false otherwise.
        /// </summary>
        public bool TryGetValue(String parameterName, out XConfigurationParameter parameter) {
            return _dictionary.TryGetValue(parameterName, out parameter);
        }

        /// <summary>
        /// The ValidateReferences() may be overriden by a type derived from ConfigurationParameterSet if the values
        /// of the parameters specify ConfigurationSection names or item names, which need to be validated.
        /// </summary>
        public virtual bool ValidateReferences(string sectionName, string itemName, string parameterSetName, Dictionary<string,object> sections, ref XConfigurationException exception) {
            return true;
        }

        /// <summary>
        /// The ValidateParameterSetReferencesHelper() is a helper method for ParameterClasses that expect one or more values to be
        /// references into the section named by referenceSectionName. All values are checked for existence in that ConfigurationItemSection.
        /// </summary>
        protected static bool ValidateParameterSetReferencesHelper(string sectionName, string itemName, string parameterSetName, string parameterName, string[] parameterValues, string referenceSectionName, Dictionary<string,object> sections, ref XConfigurationException exception) {
            // A null array, an empty array or an empty first value counts as nothing to check, and
            // passes without looking at the reference section.
            if(parameterValues == null || parameterValues.Length == 0 ||
                string.IsNullOrEmpty(parameterValues[0])) {
                    return true;
            }
            bool returnValue = true;
            // ReferenceSectionName
            XConfigurationItemSection referenceSection; 
            if(!XConfigurationItem.TryGetConfigurationSection(sections,referenceSectionName, out referenceSection)) {
                XConfiguration.AppendConfigurationError(ref exception,string.Format("[{0}/{1}/{2}] Referenced section '{3}' not found",
                    sectionName,itemName,parameterSetName,referenceSectionName));
                returnValue = false;
            }else {
                // Every value is checked rather than stopping at the first miss, so one call
                // reports all missing references. Example: values {"a","b"}, with only "a" in the
                // section, appends one error for "b" and returns false.
                foreach(string s in parameterValues) {
                    if(!referenceSection.ContainsKey(s)) {
                        XConfiguration.AppendConfigurationError(ref exception,string.Format("[{0}/{1}/{2}/{3}] Parameter value '{4}' not found in referenced section '{5}'",
                            sectionName,itemName,parameterSetName,parameterName,s,referenceSectionName));
                        returnValue = false;
                    }
                }
            }
            return returnValue;
        }


        /// <summary>
        /// The ValidateParameterSetReferencesHelper() is a helper method for ParameterClasses that expect a value to be
        /// a reference into the section named by referenceSectionName.
        /// If the parameterValue is found in the section, this function will return true--otherwise false.
        /// </summary>
        protected static bool ValidateParameterSetReferencesHelper(string sectionName, string itemName, string parameterSetName, string parameterName, string parameterValue, string referenceSectionName, Dictionary<string,object> sections, ref XConfigurationException exception) {
            // A null or empty value means there is no reference, and it passes.
            if(string.IsNullOrEmpty(parameterValue)) {
                    return true;
            }
            bool returnValue = true;
            // ReferenceSectionName
            XConfigurationItemSection referenceSection; 
            if(!XConfigurationItem.TryGetConfigurationSection(sections,referenceSectionName, out referenceSection)) {
                XConfiguration.AppendConfigurationError(ref exception,string.Format("[{0}/{1}/{2}] Referenced section '{3}' not found",
                    sectionName,itemName,parameterSetName,referenceSectionName));
                returnValue = false;
            }else {
                if(!referenceSection.ContainsKey(parameterValue)) {
                    XConfiguration.AppendConfigurationError(ref exception,string.Format("[{0}/{1}/{2}/{3}] Parameter value '{4}' not found in referenced section '{5}'",
                        sectionName,itemName,parameterSetName,parameterName,parameterValue,referenceSectionName));
                    returnValue = false;
                }
            }
            return returnValue;
        }


        /// <summary>
        /// The ToString() method overrides the parent type's method and returns a string usable as a parameter string to 
        /// recreate the parameter set.
        /// </summary>
        public override string ToString() {
            StringBuilder result = new StringBuilder();
            bool first = true;
            // The class name goes first as a ParametersName pair. Example: with class "C" and
            // parameter x=1 under the default delimiters this gives "ParametersName:=C|x:=1".
            if(!String.IsNullOrEmpty(_parametersClassName)) {
                result.Append(XConfiguration.ParametersNameParameterName);
                result.Append(_parameterPairDelimiter);
                result.Append(_parametersClassName);
                first = false;
            }
            // The order of the other pairs follows dictionary enumeration. Values are written as
            // already resolved, so decrypted or expanded values appear in the output in place of
            // their original directives.
            foreach(KeyValuePair<string,XConfigurationParameter> n in _dictionary) {
                if(!first) {
                   result.Append(_parameterSetDelimiter); 
                }
                first = false;
                result.Append(n.Value.Key);
                result.Append(_parameterPairDelimiter);
                result.Append(n.Value.Value);
            }
            return result.ToString();
        }

        // Creates a ParameterSet from the passed in parameterString.
        private void _FromString(string configurationName, string parameterString) {
            _FromString(XConfiguration.GetConfigurationDirectiveTokens(configurationName),
                        XConfiguration.GetSpecialSections(configurationName),
                        XConfiguration.GetEncryptionProvider(configurationName), parameterString);
        }
        // Creates a ParameterSet from the passed in parameterString.
        private void _FromString(XConfigurationDirectiveTokens configurationDirectiveTokens,
                                 XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, string parameterString) {
            string errorString;
             // Empty segments are dropped, so "a:=1||b:=2" gives two pairs and an empty string
             // gives an empty set. A null parameterString throws NullReferenceException.
             var parameters = parameterString.Split(new string[]{_parameterSetDelimiter},StringSplitOptions.RemoveEmptyEntries);
            foreach(var p in parameters) {
                 // A segment with no pair delimiter yields a single element, and reading
                 // parameterPair[1] then throws IndexOutOfRangeException. Any further pair
                 // delimiters stay in the value.
                 string[] parameterPair = p.Split(new string[] {_parameterPairDelimiter},2,StringSplitOptions.None);

                 // Only the name is trimmed. Spaces around the value are kept as part of it.
                 string paramName = parameterPair[0].Trim();
                 string paramValue = parameterPair[1];
                // The value is resolved for directives and encryption before it is stored. Failing
                // to resolve it aborts the whole set with an exception.
                if(!XConfigurationPropertyValueParser.ResolvePropertyValue(ref paramValue, false, XConfigurationDirectives.None, configurationDirectiveTokens,specialSections,encryptionProvider,XConfiguration.DefaultListDelimiter, out errorString)) {
                    throw new XConfigurationException(
                        string.Format("Parameter Set '{0}', Parameter '{1}', Error: '{2}'",parameterString,paramName,errorString));
                }
                // A value that is empty after resolution is dropped without an error, so "x:="
                // adds no parameter.
                if(!string.IsNullOrEmpty(paramValue)) {
                    try {
                        // Dictionary.Add throws on a duplicate name. That exception is wrapped
                        // into a configuration error that names the parameter.
                        _dictionary.Add(paramName,new XConfigurationParameter(paramName, paramValue));
                    }
                    catch(ArgumentException cause) {
                        throw new XConfigurationException(
                            string.Format("Parameter Set '{0}', Parameter '{1}', Error: Duplicate Parameter Name",parameterString,paramName),cause);
                    }
                }
            }
        }

        internal void AddParameter(XConfigurationParameter parameter) {
            // Throws ArgumentException on a duplicate key. It does not go through directive
            // resolution.
            _dictionary.Add(parameter.Key, parameter);
        }
        internal void SetParametersClassName(string parametersClassName) {
            _parametersClassName = parametersClassName;
        }
        internal void SetParameterSetDelimiter(string parameterSetDelimiter) {
            _parameterSetDelimiter = parameterSetDelimiter;
        }
        internal void SetParameterPairDelimiter(string parameterPairDelimiter) {
            _parameterPairDelimiter = parameterPairDelimiter;
        }

        IEnumerator<KeyValuePair<string, XConfigurationParameter>> IEnumerable<KeyValuePair<string, XConfigurationParameter>>.GetEnumerator() {
            return _dictionary.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return _dictionary.GetEnumerator();
        }
    }
}

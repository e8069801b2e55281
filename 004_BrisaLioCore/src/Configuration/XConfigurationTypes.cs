/*
 * Defines the configuration item types that are filled from configuration text through
 * XConfigurationProperty attributes. It also holds the value parsers those attributes name and a
 * registry of special sections that the parsers receive. XTypeValueParser resolves an aliased
 * value, loads a Type by name and checks it against the attribute's IsKindOfType.
 * XValueListValueParser builds an XConfigurationValueList and checks each element against the
 * attribute's regex. Parsers and ValidateReferences report problems by appending to an
 * XConfigurationException passed by ref and returning false.
 * XObjectConfigurationItem.ValidateReferences reuses XTypeValueParser.IsKindOf once sections
 * exist, to match its class type against a named validator item.
 */
namespace BrisaLio.Core.Configuration
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    #region XConfiguredObject User Types

    /// <summary>
    /// Describes one configured object: its category, class type, caching flag, validator name,
    /// constructor arguments and member values. Each property is read-only here, and the attribute
    /// on its getter decides how its text is parsed and checked.
    /// </summary>
    [Serializable]
    public sealed class XObjectConfigurationItem : XConfigurationItem {

        XConfiguredObjectCategory _objectCategory;
        Type _objectClassType;
        bool _cacheInstance;
        XConfiguredObjectList _constructorArguments;
        XNamedConfiguredObjectSet _memberValues;
        object _value;

        #region Constructor

        public XObjectConfigurationItem() { }

        #endregion

        /// <summary>
        /// The regex and pick list allow only the exact words Object, Array or List, with Object as
        /// the default text, before XEnumValueParser turns the text into the enum.
        /// </summary>
        [XConfigurationProperty("", false, PropertyParserType = typeof(XEnumValueParser),
            DefaultValue = "Object", ValidationRegexString = "^Object$|^Array$|^List$", PickListValues = "Object, Array, List")]
        public XConfiguredObjectCategory ObjectCategory { get { return _objectCategory; } }

        /// <summary>
        /// The Alias directive lets the text be an alias that XTypeValueParser resolves before
        /// loading the type. No IsKindOfType is set, so any loadable type passes parsing, and only
        /// a named validator restricts it later.
        /// </summary>
        [XConfigurationProperty("", false, ValidDirectives = XConfigurationDirectives.Alias, PropertyParserType = typeof(XTypeValueParser))]
        public Type ObjectClassType { get { return _objectClassType; } }

        [XConfigurationProperty("", false, DefaultValue = "false")]
        public bool CacheInstance { get { return _cacheInstance; } }

        /// <summary>
        /// A name must start with a letter, followed by letters, digits, dots, hyphens or
        /// underscores.
        /// </summary>
        [XConfigurationProperty("", false, ValidationRegexString = "^[A-Za-z]+[A-Za-z\\d\\.\\-_]*$", PickListValues = "@dfxObjectTypeValidators")]
        public string ObjectTypeValidatorName { get { return _objectTypeValidatorName; } }
        /// <summary>
        /// Starts empty, which ValidateReferences reads as no validator and accepts at once.
        /// </summary>
        string _objectTypeValidatorName = string.Empty;

        [XConfigurationProperty("", false, PropertyParserType = typeof(XConfiguredObjectListValueParser))]
        public XConfiguredObjectList ConstructorArguments { get { return _constructorArguments; } }

        [XConfigurationProperty("", false, PropertyParserType = typeof(XNamedConfiguredObjectSetValueParser))]
        public XNamedConfiguredObjectSet MemberValues { get { return _memberValues; } }

        #region XConfigurationItem Virtuals and Overrides

        /// <summary>
        /// Checks the validator reference in three steps: the validators section must exist in
        /// sections, the named item must be in it, and ObjectClassType must pass IsKindOf against
        /// the item's KindOfType. The first failed step appends one error and returns false. For
        /// example, with KindOfType IDisposable, a class that implements IDisposable passes through
        /// the interface loop in IsKindOf.
        /// </summary>
        public override bool ValidateReferences(string sectionName, Dictionary<string, object> sections,
          ref XConfigurationException exception) {

            if (string.IsNullOrEmpty(ObjectTypeValidatorName)) {
                return true;
            }

            // Make sure that the ObjectTypeValidators section exists
            XConfigurationItemSection objectTypeValidatorsSection;
            if (!XConfigurationItem.TryGetConfigurationSection(sections, XConfiguration.ObjectTypeValidatorsSectionName,
              out objectTypeValidatorsSection)) {
                exception.AppendError($"Section {XConfiguration.ObjectTypeValidatorsSectionName} does not exist.");
                return false;
            }

            // Make sure the entry ObjectTypeValidatorName the validators section
            XObjectTypeValidatorConfigurationItem objectTypeValidator;
            if (!XConfigurationItem.TryGetConfigurationItem<XObjectTypeValidatorConfigurationItem>(objectTypeValidatorsSection,
              ObjectTypeValidatorName, out objectTypeValidator)) {
                exception.AppendError($"Item {ObjectTypeValidatorName} does not exist in Section {XConfiguration.ObjectTypeValidatorsSectionName}.");
                return false;
            }

            // If the ObjectTypeValidator exists, we MUST make sure that the instance type is correct
            if (!XTypeValueParser.IsKindOf(ObjectClassType, objectTypeValidator.KindOfType)) {
                exception.AppendError($"ObjectClassType in Section {XConfiguration.ObjectTypeValidatorsSectionName}, Item {Name} is not derived from {objectTypeValidator.KindOfType.ToString()}");
                return false;
            }

            return true;
        }

        #endregion

        #region Value

        public object Value {
            get {
                if (_value != null) { return _value; }

                throw new NotImplementedException("Look up Name in dfxObjects section");
            }
        }

        #endregion

    }

    /// <summary>
    /// Names a list class. The property is required, and XTypeValueParser rejects any type that is
    /// not, does not derive from and does not implement XConfiguredObjectList.
    /// </summary>
    [Serializable]
    public sealed class XObjectListClassConfigurationItem : XConfigurationItem {

        Type _objectListClassType;

        #region Contructor

        public XObjectListClassConfigurationItem() { }

        #endregion

        [XConfigurationProperty("", true, IsKindOfType = typeof(XConfiguredObjectList), PropertyParserType = typeof(XTypeValueParser))]
        public Type ObjectListClassType { get { return _objectListClassType; } }

        public override string ToString() {
            return base.ToString();
        }

        #region IDebugView

        public override string DebugView {
            get {
                return Dump("\r\n");
            }
        }

        #endregion

    }

    /// <summary>
    /// Target of XObjectConfigurationItem.ObjectTypeValidatorName. Its required KindOfType is the
    /// type that each object naming this validator must match under IsKindOf.
    /// </summary>
    public sealed class XObjectTypeValidatorConfigurationItem : XConfigurationItem {

        Type _kindOfType;

        [XConfigurationProperty("", true, ValidDirectives = XConfigurationDirectives.Alias, PropertyParserType = typeof(XTypeValueParser))]
        public Type KindOfType { get { return _kindOfType; } }

    }

    [Serializable]
    public sealed class XOperationConfigurationItem : XConfigurationItem {

        XConfigurationParameterSet _parameters;

        [XConfigurationProperty("", false, DefaultValue = "")]
        public XConfigurationParameterSet Parameters { get { return _parameters; } }

    }
    #endregion

    #region Parameter Types

    /// <summary>
    /// Maps a name to a parameter set class, and ClassType must be kind of
    /// XConfigurationParameterSet. The internal constructor with arguments lets code in this
    /// assembly set the class type directly instead of through parsing.
    /// </summary>
    [Serializable]
    public sealed class XParametersConfigurationItem : XConfigurationItem {

        Type _classType;

        internal XParametersConfigurationItem() { }
        internal XParametersConfigurationItem(string name, string friendlyName, string description, Type classType)
          : base(name, friendlyName, description) {
            _classType = classType;
        }

        [XConfigurationProperty("", true, IsKindOfType = typeof(XConfigurationParameterSet), PropertyParserType = typeof(XTypeValueParser))]
        public Type ClassType { get { return _classType; } }

        #region Object Overrides

        public override string ToString() {
            return base.ToString();
        }

        #endregion

        #region IDebugView

        public override string DebugView {
            get {
                return Dump("\r\n");
            }
        }

        #endregion

    }


    /// <summary>
    /// Read-only sequence of parameter sets: after construction there is no way to add or remove
    /// entries, only Count, indexing and enumeration. The list constructor copies the given
    /// elements with AddRange, which throws ArgumentNullException on a null argument.
    /// </summary>
    [Serializable]
    public class XConfigurationParameterSetList : IEnumerable<XConfigurationParameterSet> {

        #region Constructors

        public XConfigurationParameterSetList() { }

        public XConfigurationParameterSetList(IEnumerable<XConfigurationParameterSet> list) {
            _innerList.AddRange(list);
        }

        #endregion

        public int Count { get { return _innerList.Count; } }

        public XConfigurationParameterSet this[int index] {
            get { return _innerList[index]; }
        }

        /// <summary>
        /// Casts to T, so a wrong T throws InvalidCastException and an index outside the list
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public XConfigurationParameterSet GetAt<T>(int index) where T: XConfigurationParameterSet {
            return (T)this[index];
        }

        /// <summary>
        /// Non-throwing form of GetAt. It returns false for an empty list or an index outside
        /// 0..Count-1, for example index 3 when Count is 3, since 3 &gt; 2. It also returns false
        /// when the element is not a T, because the as-cast then yields null.
        /// </summary>
        public bool TryGetAt<T>(int index, out T parameterSet) where T : XConfigurationParameterSet {
            int count = _innerList.Count;
            if (count == 0 ||
                index < 0 ||
                index > count - 1) {
                parameterSet = default(T);
                return false;
            }

            parameterSet = _innerList[index] as T;
            return parameterSet != null;
        }

        #region Inner List

        string _delimiter = XConfiguration.DefaultListDelimiter;

        List<XConfigurationParameterSet> _innerList = new List<XConfigurationParameterSet>();

        /// <summary>
        /// Both interfaces are implemented explicitly, so foreach works but there is no public
        /// GetEnumerator, and both hand out the inner list's enumerator.
        /// </summary>
        IEnumerator<XConfigurationParameterSet> IEnumerable<XConfigurationParameterSet>.GetEnumerator() {
            return _innerList.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return _innerList.GetEnumerator();
        }

        #endregion

    }


    #endregion

    #region Setting Configuration Types

    /// <summary>
    /// A setting whose value comes from an XConfiguredObject built by XConfiguredObjectValueParser.
    /// The text may use the alias, encrypt, language string and special character directives.
    /// </summary>
    [Serializable]
    internal class XSettingConfigurationItem : XConfigurationItem {

        XConfiguredObject _configuredObject;
        object _value;

        public XSettingConfigurationItem() { }

        [XConfigurationProperty("", true, ValidDirectives = (XConfigurationDirectives.Alias |
            XConfigurationDirectives.Encrypt | XConfigurationDirectives.LanguageString | XConfigurationDirectives.SpecialCharacters),
            PropertyParserType = typeof(XConfiguredObjectValueParser), ValidationRegexString = "")]
        public XConfiguredObject ConfiguredObject { get { return _configuredObject; } }

        #region Value

        /// <summary>
        /// Needs ConfiguredObject to be set, since it reads through it with no null check.
        /// </summary>
        public object Value {
            get {
                // We want to generate the value each time we access it
                return _configuredObject.Value;
            }
        }

        #endregion

        #region Object Overrides

        /// <summary>
        /// Goes through Value, so formatting the item evaluates the configured object again each
        /// time.
        /// </summary>
        public override string ToString() {
            return $"{base.ToString()}; Value=\"{Value}\"";
        }

        #endregion

        #region IDebugView

        public override string DebugView {
            get {
                return Dump("\r\n");
            }
        }

        #endregion

    }

    #endregion

    #region Configuration Parser Types

    #region XConfigurationPropertyValueParser Implementations

    /// <summary>
    /// Passes each call straight to XCryptor's string helpers and keeps no state of its own.
    /// </summary>
    public class XSimpleConfigurationEncryptionProvider : IXConfigurationEncryptionProvider {
        public string Encrypt(string valueToEncrypt) {
            return XCryptor.EncryptToString(valueToEncrypt);
        }

        public string Decrypt(string valueToDecrypt) {
            return XCryptor.DecryptFromString(valueToDecrypt);
        }
    }

    /// <summary>
    /// Turns type-name text into a Type and, when the attribute asks for it, checks that type's
    /// kind. IsKindOf is also called from ValidateReferences.
    /// </summary>
    public sealed class XTypeValueParser : XConfigurationPropertyValueParser {

        #region Types

        // returns true if thisType is the same as, subclass of, or implements isKindOfType parameter
        public static bool IsKindOf(Type thisType, Type isKindOfType) {
            // Checks run in order: same type, then the base-class chain through IsSubclassOf
            // (which is false for interfaces), then each implemented interface. GetInterfaces
            // returns closed types, so List<int> matches IEnumerable<int> but not the open
            // IEnumerable<>.
            if (thisType == isKindOfType) { return true; }

            if (thisType.IsSubclassOf(isKindOfType)) { return true; }

            foreach (var interfaceType in thisType.GetInterfaces()) {
                if (interfaceType == isKindOfType) { return true; }
            }

            return false;
        }

        #endregion

        #region XConfigurationPropertyValueParser Overrides

        /// <summary>
        /// Returns true with a Type, or false with null. Failures after the empty check append one
        /// error first, and any exception is caught and reported the same way.
        /// </summary>
        public override bool ParseValue(out object parsedPropertyValue, XConfigurationPropertyDescriptor configurationPropertyDescriptor,
          XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections,
          IXConfigurationEncryptionProvider encryptionProvider, IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers,
          ref XConfigurationException exception) {

            // Only an exactly empty string takes this path, and it fails without appending an
            // error. Whitespace text goes on to the type lookup.
            if (configurationPropertyDescriptor.UnparsedValue == string.Empty) {
                parsedPropertyValue = null;
                return false;
            }

            try {
                string resolvedPropValue = configurationPropertyDescriptor.UnparsedValue;

                // Resolution runs only when the tokens mark the raw text as aliased. A failed
                // resolution records its message but does not stop, so the lookup below still runs
                // on whatever resolvedPropValue holds.
                if (configurationDirectiveTokens.IsAliased(configurationPropertyDescriptor.UnparsedValue) &&
                  !ResolvePropertyValue(ref resolvedPropValue, configurationPropertyDescriptor.ConfigurationPropertyAttribute.IsRequired,
                  configurationPropertyDescriptor.ConfigurationPropertyAttribute.ValidDirectives, configurationDirectiveTokens,
                  specialSections, encryptionProvider, configurationPropertyDescriptor.ConfigurationPropertyAttribute.ListDelimiter,
                  out var errorMessage)) {
                    XConfiguration.AppendConfigurationError(ref exception, errorMessage);
                }

                // Parse value as a Type name
                parsedPropertyValue = XActivator.GetTypeFromName(resolvedPropValue, true, false);

                // The message quotes the raw UnparsedValue rather than the resolved name. The path
                // is section/element/property, with a Parameter: prefix when the descriptor is a
                // parameter.
                if (parsedPropertyValue == null) {
                    XConfiguration.AppendConfigurationError(ref exception,
                      $"[{configurationPropertyDescriptor.XmlSectionName}/{configurationPropertyDescriptor.XmlSectionElementName}/" +
                      $"{(configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName)}]" +
                      $" Unable to find Type \'{configurationPropertyDescriptor.UnparsedValue}\'");
                    return false;
                }

                Type typeValue = (Type)parsedPropertyValue;
                Type kindOfType = configurationPropertyDescriptor.ConfigurationPropertyAttribute.IsKindOfType;
                // The kind check applies only when the attribute sets IsKindOfType. On a mismatch
                // the out value is reset to null, so a rejected Type never reaches the caller, as
                // when XObjectListClassConfigurationItem names a class unrelated to
                // XConfiguredObjectList.
                if (kindOfType != null) {
                    if (!IsKindOf(typeValue, kindOfType)) {
                        XConfiguration.AppendConfigurationError(ref exception,
                          $"[{configurationPropertyDescriptor.XmlSectionName}/{configurationPropertyDescriptor.XmlSectionElementName}/" +
                          $"{(configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName)}]" +
                          $" \'{configurationPropertyDescriptor.UnparsedValue}\' must be kind of type \'{kindOfType.Name}\'");
                        parsedPropertyValue = null;
                        return false;
                    }
                }
            }
            catch (Exception e) {
                // Catches failures from resolution, lookup or the kind check. It appends the full
                // exception text and also writes it to the console.
                XConfiguration.AppendConfigurationError(ref exception,
                  $"[{configurationPropertyDescriptor.XmlSectionName}/{configurationPropertyDescriptor.XmlSectionElementName}/" +
                  $"{(configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName)}]" +
                  $" Exception while parsing type name '{configurationPropertyDescriptor.XmlSectionName}\' ({e.Message})\n" + e.ToString());
                Console.WriteLine(e.ToString());
                parsedPropertyValue = null;
                return false;
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Parses delimited text into an XConfigurationValueList, using the attribute's directives and
    /// delimiter, and optionally validates each element.
    /// </summary>
    public sealed class XValueListValueParser : XConfigurationPropertyValueParser {

        #region XConfigurationPropertyValueParser Overrides

        public override bool ParseValue(out object parsedPropertyValue, XConfigurationPropertyDescriptor configurationPropertyDescriptor,
           XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections,
           IXConfigurationEncryptionProvider encryptionProvider, IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers,
           ref XConfigurationException exception) {

            string rawPropertyValue = configurationPropertyDescriptor.UnparsedValue;

            // Null, empty or whitespace text yields an empty list built with no directives and
            // reports success, so a blank list property is never an error here.
            if (string.IsNullOrWhiteSpace(rawPropertyValue)) {
                parsedPropertyValue = new XConfigurationValueList(string.Empty, XConfigurationDirectives.None,
                  configurationDirectiveTokens, specialSections, encryptionProvider,
                  configurationPropertyDescriptor.ConfigurationPropertyAttribute.ListDelimiter);
                return true;
            }

            parsedPropertyValue = new XConfigurationValueList(rawPropertyValue, configurationPropertyDescriptor.ConfigurationPropertyAttribute.ValidDirectives,
              configurationDirectiveTokens, specialSections, encryptionProvider, configurationPropertyDescriptor.ConfigurationPropertyAttribute.ListDelimiter);
            XConfigurationValueList valueList = (XConfigurationValueList)parsedPropertyValue;

            // If there is a regex, evaluate each value in the list, since we have already resolved directives we know there should not be a '$' or '#'
            bool result = true;
            System.Text.RegularExpressions.Regex validationRegex = configurationPropertyDescriptor.ConfigurationPropertyAttribute.ValidationRegex;
            // Every element is tested, and each mismatch appends its own error, so all bad values
            // are reported in one pass. For example, with regex ^\d+$ the list 1,x,y gives two
            // errors and returns false. The out value is nulled on the first mismatch while the
            // loop keeps walking the local valueList.
            if (validationRegex != null) {

                foreach (string singleValue in valueList) {
                    if (!validationRegex.IsMatch(singleValue)) {
                        XConfiguration.AppendConfigurationError(ref exception,
                          $"[{configurationPropertyDescriptor.XmlSectionName}/{configurationPropertyDescriptor.XmlSectionElementName}/" +
                          $"{configurationPropertyDescriptor.PropertyName}] Invalid value '{singleValue.ToString()}' in property value list");
                        parsedPropertyValue = null;

                        result = false;
                    }
                }

            }

            return result;
        }

        #endregion

    }

    #endregion

    #region Special Configuration Sections

    /// <summary>
    /// Sections keyed by name in a ConcurrentDictionary. Add keeps the first section stored under a
    /// name and silently ignores later ones, because TryAdd does not overwrite. The indexer throws
    /// KeyNotFoundException for an unknown name, while TryGetSection returns false instead.
    /// </summary>
    public class XSpecialConfigurationSections {
        private ConcurrentDictionary<string, XConfigurationItemSection> _sections = new ConcurrentDictionary<string, XConfigurationItemSection>();

        internal void Add(string sectionName, XConfigurationItemSection section) {
            _sections.TryAdd(sectionName, section);
        }

        public bool ContainsSection(string sectionName) {
            return _sections.ContainsKey(sectionName);
        }

        public bool TryGetSection(string sectionName, out XConfigurationItemSection section) {
            return _sections.TryGetValue(sectionName, out section);
        }

        public XConfigurationItemSection this[string sectionName] {
            get {
                return _sections[sectionName];
            }
        }

        /// <summary>
        /// Builds a new Dictionary on each access, with values typed as object to match the
        /// sections parameter of ValidateReferences. ToList takes the snapshot first, so sections
        /// added afterwards do not appear in a dictionary already returned.
        /// </summary>
        internal Dictionary<string, object> ValidationDictionary {
            get {
                return _sections.ToList().ToDictionary(item => item.Key, item => (object)(item.Value));
            }
        }
    }

    #endregion

    #endregion

}

using System;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// The XConfiguration class drives the loading of configurations into XConfiguration.
    /// </summary>
    public class XConfiguration
    {
        //----------------------------------------------------------------------------------
        #region Constants and Statics
        //----------------------------------------------------------------------------------
        
        /// <summary>
        /// The ConfigurationItemSectionParserName constant is the name of the ConfigurationSectionParser type corresponding
        /// to the ConfigurationItemSection type.
        /// </summary>
        public static readonly string ConfigurationItemSectionParserName = "BrisaLio.Core.ConfigurationItemSectionParser";

        /// <summary>
        /// The ConfigurationRootName constant is the name of the root of the configuration XML.
        /// </summary>
        public static readonly string ConfigurationRootName = "xConfiguration";

        /// <summary>
        /// The ConfigurationFragmentRootName constant is the name of the fragment root of the configuration XML.
        /// </summary>
        public static readonly string ConfigurationFragmentRootName = "xFragment";

        /// <summary>
        /// The ConfigurationItemSectionName constant defines the name of a XML <xSection> element.
        /// </summary>
        public static readonly string ConfigurationItemSectionName = "xSection";

        /// <summary>
        /// The ConfigurationItemElementName constant defines the name of a XML <xItem> element.
        /// </summary>
        public static readonly string ConfigurationItemElementName = "xItem";

        /// <summary>
        /// The NameAttrName constant defines the name of a  and <xSection> Name attribute in the XML.
        /// </summary>
        public static readonly string NameAttrName = "Name";

        /// <summary>
        /// The ClassNameAttrName constant defines the name of a  and <xSection> ClassName attribute in the XML.
        /// </summary>
        public static readonly string ClassNameAttrName = "ClassName";

        /// <summary>
        /// The FragmentFolderNameAttrName constant defines the name of a FragmentFolderName attribute in the XML.
        /// </summary>
        public static readonly string FragmentFolderNameAttrName = "FragmentFolderName";

        /// <summary>
        /// The SubfileExtension is the extension that a file needs to have to placed in, or loaded from a configuration fragment directory.
        /// </summary>
        public static readonly string SubfileExtension = "config";

        /// <summary>
        /// The IgnoreAttrName constant defines the name of an  and <xSection> Ignore attribute in the XML.
        /// </summary>
        public static readonly string IgnoreAttrName = "Ignore";

        /// <summary>
        /// The IncludeSubfoldersAttrName constant defines the name of a IncludeSubfolders attribute in the XML.
        /// </summary>
        public static readonly string IncludeSubfoldersAttrName = "IncludeSubfolders";

        /// <summary>
        /// The CustomSectionsSectionName constant defines the name of the CustomSections config section in the XML.
        /// </summary>
        public static readonly string CustomSectionsSectionName = "xCustomSections";

        /// <summary>
        /// The ConfigurationItemTypeAttrName constant defines the name of the ConfigurationItemType attribute in the XML.
        /// </summary>
        public static readonly string ConfigurationItemTypeAttrName = "ConfigurationItemType";

        /// <summary>
        /// The LanguageStringsSectionName constant defines the name of the LanguageStrings config section in the XML.
        /// </summary>
        public static readonly string LanguageStringsSectionName = "xLanguageStrings";
        /// <summary>
        /// The AliasesSectionName constant defines the name of the Aliases config section in the XML.
        /// </summary>
        public static readonly string AliasesSectionName = "xAliases";
        /// <summary>
        /// The ParametersSectionName constant defines the name of the Parameters config section in the XML.
        /// </summary>
        public static readonly string ParametersSectionName = "xParameters";
        /// <summary>
        /// The ConfigurationItemClassesSectionName constant defines the name of the ConfigurationItemClasses config section in the XML.
        /// </summary>
        public static readonly string ConfigurationItemClassesSectionName = "xConfigurationItemClasses";
        /// <summary>
        /// The ObjectTypeValidatorsSectionName constant defines the name of the ObjectTypeValidators config section in the XML.
        /// </summary>
        public static readonly string ObjectTypeValidatorsSectionName = "xObjectTypeValidators";
        /// <summary>
        /// The ObjectsSectionName constant defines the name of the Objects config section in the XML.
        /// </summary>
        public static readonly string ObjectsSectionName = "xObjects";
        /// <summary>
        /// The ConfigurationVersionSectionName constant defines the name of the ConfigurationVersion config section in the XML.
        /// </summary>
        public static readonly string ConfigurationVersionSectionName = "xConfigurationVersion";
        /// <summary>
        /// The StringPatternSetsSection constant defines the name of the StringPatternSets config section in the XML.
        /// </summary>
        public static readonly string StringPatternSetsSectionName = "xStringPatternSets";
        /// <summary>
        /// The StringPatternsSectionName constant defines the name of the StringPatterns config section in the XML.
        /// </summary>
        public static readonly string StringPatternsSectionName = "xStringPatterns";
        /// <summary>
        /// The SettingsSectionName constant defines the name of the Settings config section in the XML.
        /// </summary>
        public static readonly string SettingsSectionName = "xSettings";
        /// <summary>
        /// The ValueValidatorsSectionName constant defines the name of the ValueValidators config section in the XML.
        /// </summary>
        public static readonly string ValueValidatorsSectionName = "xValueValidators";
        /// <summary>
        /// The ValidatorSetsSectionName constant defines the name of the ValueValidatorSets config section in the XML.
        /// </summary>
        public static readonly string ValueValidatorSetsSectionName = "xValueValidatorSets";
        /// <summary>
        /// The CustomValidatorsSectionName constant defines the name of the CustomValidators config section in the XML.
        /// </summary>
        public static readonly string CustomValidatorsSectionName = "xCustomValueValidators";

        internal const string SectionParserClassTypeAttrName = "ParserClassType";

        internal const string StringObjectTypeName = "string";
        internal const string BooleanObjectTypeName = "bool";
        internal const string ByteObjectTypeName = "Byte";
        internal const string  SByteObjectTypeName = "SByte";
        internal const string CharObjectTypeName = "Char";
        internal const string DateTimeObjectTypeName = "DateTime";
        internal const string DecimalObjectTypeName = "Decimal";
        internal const string DoubleObjectTypeName = "Double";
        internal const string SingleObjectTypeName = "Single";
        internal const string Int16ObjectTypeName = "Int16";
        internal const string UInt16ObjectTypeName = "UInt16";
        internal const string Int32ObjectTypeName = "Int32";
        internal const string UInt32ObjectTypeName = "UInt32";
        internal const string Int64ObjectTypeName = "Int64";
        internal const string UInt64ObjectTypeName = "UInt64";
        internal const string ObjectObjectTypeName = "Object";
        internal const string PreconstructedObjectObjectTypeName = "Object+";

        /// <summary>
        /// The ConstructorArgumentsAttrName constant defines the name of the ConstructorArguments attribute of tag <xObject> tag in the  XML.
        /// </summary>
        public static readonly string ConstructorArgumentsAttrName = "ConstructorArguments";

        /// <summary>
        /// The MemberValuesAttrName constant defines the name of the MemberValues attribute of tag <xObject> tag in the  XML.
        /// </summary>
        public static readonly string MemberValuesAttrName = "MemberValues";

        /// <summary>
        /// The DefaultParametersName constant defines the name of the implied Parameters that will be passed to a Configured Object during construction.
        /// </summary>
        public static readonly string DefaultParametersName = "DefaultParameters";

        /// <summary>
        /// The ParametersNameParameterName constant defines the name of the Parameter that defines the name of the Parameter to be passed to a Configured Object set during construction.
        /// </summary>
        public static readonly string ParametersNameParameterName = "ParametersName";

        /// <summary>
        /// The DefaultParameterSetDelimiter constant sets the delimiter used to break a set of parameters into the individual parameter pairs.
        /// </summary>
        public static readonly string DefaultParameterSetDelimiter = "|";

        /// <summary>
        /// The DefaultParameterPairDelimiter constant defines the delimiter used to break a parameter pair into a parameter name and a parameter value.
        /// </summary>
        public static readonly string DefaultParameterPairDelimiter = ":=";

        /// <summary>
        /// The NamedObjectSetClassNameParameterName constant defines the name of the Parameter that holds the name of the ConfiguredObject class name,
        /// for NamedConfiguredObjectSets.
        /// </summary>
        public static readonly string NamedConfiguredObjectSetClassNameParameterName = "ObjectSetClassName";

        /// <summary>
        /// The DefaultTypeValuePairDelimiter defines the delimiter used to in both ObjectTypeValidators and CustomValueValidators to separate
        /// the type from it's value.
        /// </summary>
        public static readonly string DefaultTypeValuePairDelimiter = ":";
        /// <summary>
        /// The ConfigurationDirectiveTokensSectionName constant defines the name of the ConfigurationDirectiveTokens config section in the XML.
        /// </summary>
        public static readonly string ConfigurationDirectiveTokensSectionName = "xConfigurationDirectiveTokens";

        /// <summary>
        /// The DefaultListDelimiter constant defines the delimiter used to break a list or ValueValidator into separate tokens.
        /// </summary>
        public static readonly string DefaultListDelimiter = ",";

        /// <summary>
        /// The ReferencePickListToken defines the token that when present in a list element, tells the parser that the element is
        /// actually a reference to a ConfigurationItem, whose value should be pulled into the list.
        /// </summary>
        public static readonly string ReferencePickListToken = "@";

        /// <summary>
        /// The ConfigurationExceptionMessageKey is the key for the language string that holds the default configuration exception message.
        /// </summary>
        public static readonly string ConfigurationExceptionMessageKey = "ConfigurationExceptionMessage";
        /// <summary>
        /// A default configuration exception message.
        /// </summary>
        public static readonly string DefaultConfigurationExceptionMessage = "One or more errors were encountered while processing the Configuration. See the 'Errors' property.";

        /// <summary>
        /// DefaultConfigurationName constant specifies the default name for a XConfiguration. DefaultConfigurationName is the
        /// configuration used when configs are accessed without specifying a configuration name.
        /// </summary>
        public const string DefaultConfigurationName = "BrisaLio.Core.Configuration.DefaultName";

        /// <summary>
        /// The ConfigurationItemNameRegexString is the regex expressions that configuration item names must conform to.
        /// </summary>
        public const string ConfigurationItemNameRegexString = @"^[A-Za-z]+[A-Za-z\d\.\-_]*$";

        /// <summary>
        /// The single process-wide instance. It stays null until the first TryLoadConfiguration
        /// call, and every static accessor that dereferences it without a null check throws
        /// NullReferenceException before that call.
        /// </summary>
        private static XConfiguration _instance = null;
        /// <summary>
        /// Maps configuration name to its loaded set. Only writes made under the write lock keep it
        /// consistent for readers, because Dictionary is not safe for a concurrent reader and
        /// writer.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, XConfigurationSet> _sets;
        //----------------------------------------------------------------------------------
        #endregion
        //----------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------
        #region Constructors and Destructors
        //----------------------------------------------------------------------------------
        private XConfiguration()
        {
            // The instance starts with no configuration sets. Even DefaultConfigurationName has no
            // entry until a set with that name is loaded.
            _sets = new System.Collections.Generic.Dictionary<string, XConfigurationSet>();
        }
        //----------------------------------------------------------------------------------
        #endregion
        //----------------------------------------------------------------------------------

        public static bool IsInitialized
        {
            get
            {
                // This checks only that the instance exists, not that any set is loaded. After
                // TryLoadConfiguration runs once it stays true, even if that load failed or every
                // set was later unloaded.
                return _instance != null;
            }
        }

        /// <summary>
        /// Returns true only when the instance exists and holds a set under exactly this name. It
        /// takes the write lock even though it only reads, so it waits for all readers and blocks
        /// them while it runs.
        /// </summary>
        public static bool IsLoaded(string configurationName)
        {
            try
            {
                // The lock is entered inside the try. If EnterWriteLock itself throws, the finally
                // still calls ExitWriteLock on a lock this thread does not hold.
                XConfigurationReaderWriterLock.EnterWriteLock();
                if(!IsInitialized)
                {
                    return false;
                }
                XConfigurationSet configurationSet;
                return _instance._sets.TryGetValue(configurationName,out configurationSet);
            }
            finally
            {
                XConfigurationReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// This is the throwing form of TryLoadConfiguration. The exception it throws is the one
        /// the Try method built, so it carries the collected errors, or a wrapped cause message.
        /// </summary>
        public static void LoadConfiguration(XConfigurationSetup setup)
        {
            XConfigurationException exception;
            if(!TryLoadConfiguration(setup,out exception))
            {
                throw exception;
            }
        }

        /// <summary>
        /// Builds and initializes a new set, then registers it under its own Name. A set with the
        /// same name replaces the earlier one without disposing it. On failure nothing is
        /// registered and the out exception explains why.
        /// </summary>
        public static bool TryLoadConfiguration(XConfigurationSetup setup, out XConfigurationException exception)
        {
            try
            {
                XConfigurationReaderWriterLock.EnterWriteLock();

                // The instance is created lazily here, under the write lock, so two concurrent
                // first loads cannot create two instances.
                if(_instance == null)
                {
                    _instance = new XConfiguration();
                }

                XConfigurationSet cs = new XConfigurationSet();
                // The out parameter must be assigned before Initialize runs, because Initialize
                // takes it by ref and may append errors to it.
                exception = null;
                if(!cs.Initialize(setup, ref exception)) {
                    return false;
                }
                // AddConfigurationSet enters the write lock again while this method already holds
                // it. That only works if XConfigurationReaderWriterLock allows recursive
                // acquisition.
                AddConfigurationSet(cs);
                return true;
            }
            catch(Exception cause)
            {
                // Any unexpected exception is turned into a false return. Only the cause's Message
                // is kept; its stack and type are dropped.
                exception = new XConfigurationException(DefaultConfigurationExceptionMessage,cause.Message);
                return false;
            }
            finally
            {
                XConfigurationReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Unloads every set by disposing it and removing it. _instance must already exist, because
        /// there is no null check here.
        /// </summary>
        public static void UnloadAllConfigurations()
        {
            try {
                XConfigurationReaderWriterLock.EnterWriteLock();
                // The keys are copied first because UnloadConfiguration removes entries from
                // _sets, and removing entries while enumerating the live Keys collection would
                // throw InvalidOperationException.
                foreach(string key in new System.Collections.Generic.List<string>(_instance._sets.Keys))
                {
                    // This nests the write lock inside the one already held, so it relies on the
                    // lock being recursive, just as TryLoadConfiguration does.
                    UnloadConfiguration(key);
                }
                return;
            }
            finally {
                XConfigurationReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// An unknown name is ignored. A known set is disposed before its entry is removed, and
        /// both steps happen under the write lock so no reader sees a disposed set still
        /// registered.
        /// </summary>
        public static void UnloadConfiguration(string configurationName)
        {
            try {
                XConfigurationReaderWriterLock.EnterWriteLock();
                XConfigurationSet cs;
                if(_instance._sets.TryGetValue(configurationName, out cs)) {
                    cs.Dispose();
                    _instance._sets.Remove(configurationName);
                }
            }
            finally {
                XConfigurationReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Adds or replaces by set name. An existing set with the same name is overwritten and is
        /// not disposed.
        /// </summary>
        internal static void AddConfigurationSet(XConfigurationSet configurationSet)
        {
            try {
                XConfigurationReaderWriterLock.EnterWriteLock();
                _instance._sets[configurationSet.Name] = configurationSet;
            }
            finally {
                XConfigurationReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Throws if nothing was ever loaded. After that point it only briefly takes and releases
        /// the read lock, and it does not touch any loaded set.
        /// </summary>
        public static void ForceConfigurationReload() {
            if(_instance == null) {
                throw new XConfigurationException("XConfigurationManager.ForceConfigurationReload() cannot be called until after XConfiguration.Initialize() has been called.");
            }
            _instance._ForceConfigurationReload();
        }

        private void _ForceConfigurationReload() 
        {
            try 
            {
                XConfigurationReaderWriterLock.EnterReadLock();
            }
            finally 
            {
                XConfigurationReaderWriterLock.ExitReadLock();
            }
        }

        //----------------------------------------------------------------------------------
        #region Public Accessors
        //----------------------------------------------------------------------------------
       
        /// <summary>
        /// The GetConfigurationDirectiveTokens() method returns the XConfigurationDirectiveTokens used by XConfiguration for expanding
        /// Configuration Directives.
        /// </summary>
        public static XConfigurationDirectiveTokens GetConfigurationDirectiveTokens() 
        {
            return GetConfigurationDirectiveTokens(XConfiguration.DefaultConfigurationName);
        }
        /// <summary>
        /// The GetConfigurationDirectiveTokens() method returns the XConfigurationDirectiveTokens used for the specified Configuration for expanding
        /// Configuration Directives.
        /// </summary>
        public static XConfigurationDirectiveTokens GetConfigurationDirectiveTokens(string configurationName) {
            // Here the read lock is entered before the try, so a failure to acquire it never leads
            // to an unmatched exit. An unknown configurationName throws KeyNotFoundException.
            XConfigurationReaderWriterLock.EnterReadLock();
            try 
            {
                 // This requires that a set with this name is loaded. Before any load, _instance
                 // is null and this line throws NullReferenceException.
                 return _instance._sets[configurationName].DirectiveTokens;
            }
            finally 
            {
                XConfigurationReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The GetSpecialSections method returns the collection of all known xSection elements with reserved or special names.
        /// XConfigurationFramework reserved section names, along with any additional "SpecialSections" configured by the user.
        /// </summary>
        public static XSpecialConfigurationSections GetSpecialSections() 
        {
            return GetSpecialSections(XConfiguration.DefaultConfigurationName);
        }
        /// <summary>
        /// The GetSpecialSections method returns the collection of all known xSection elements with reserved or special names for 
        /// specified Configuration.
        /// XConfigurationFramework reserved section names, along with any additional "SpecialSections" configured by the user.
        /// </summary>
        public static XSpecialConfigurationSections GetSpecialSections(string configurationName) 
        {
            XConfigurationReaderWriterLock.EnterReadLock();
            try 
            {
                // Same preconditions as GetConfigurationDirectiveTokens: the instance must exist
                // and the name must be loaded, or this throws.
                return _instance._sets[configurationName].SpecialSections;
            }
            finally 
            {
                XConfigurationReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The GetEncryptionProvider() method returns the currently defined IXConfigurationEncryptionProvider.
        /// </summary>
        public static IXConfigurationEncryptionProvider GetEncryptionProvider()
        {
            return GetEncryptionProvider(XConfiguration.DefaultConfigurationName);
        }
        /// <summary>
        /// The GetEncryptionProvider() method returns the currently defined IXConfigurationEncryptionProvider for the specified Configuration. 
        /// </summary>
        public static IXConfigurationEncryptionProvider GetEncryptionProvider(string configurationName)
        {
            XConfigurationReaderWriterLock.EnterReadLock();
            try 
            {
                // Same preconditions: the instance must exist and the name must be loaded, or this
                // throws.
                return _instance._sets[configurationName].EncryptionProvider;
            }
            finally 
            {
                XConfigurationReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Creates the exception on first use, so callers can pass null and collect errors from
        /// many checks into one exception.
        /// </summary>
        public static void AppendConfigurationError(ref XConfigurationException exception, string error) {
            if(exception == null) {
                exception = new XConfigurationException(DefaultConfigurationExceptionMessage);
            }
            exception.AppendError(error);
        }
        /// <summary>
        /// The same lazy creation as AppendConfigurationError, but it appends a whole sequence of
        /// errors at once.
        /// </summary>
        public static void AppendConfigurationErrors(ref XConfigurationException exception, System.Collections.Generic.IEnumerable<string> errors) {
            if(exception == null) {
                exception = new XConfigurationException(DefaultConfigurationExceptionMessage);
            }
            exception.AppendErrors(errors);
        }

        
        /// <summary>
        /// The GetCustomSection() method returns the named custom section object held in the XConfiguration custom sections collection. If the specified custom section
        /// object was not found, null is returned. 
        /// </summary>
        public static object GetCustomSection(string sectionName) 
        {
            return GetCustomSection(XConfiguration.DefaultConfigurationName,sectionName);
        }
        /// <summary>
        /// The GetCustomSection() method returns the named custom section object held in the XConfiguration custom sections collection. If the specified custom section
        /// object was not found, null is returned. 
        /// </summary>
        public static object GetCustomSection(string configurationName, string sectionName) {
            // This is checked before taking the lock, so a missing instance gives a clear
            // configuration error rather than a NullReferenceException.
            if(_instance == null) 
            {
                throw new XConfigurationException("XConfiguration.Initialize() must be called before accessing configuration.");
            }
            try 
            {
                XConfigurationReaderWriterLock.EnterReadLock();
                // An unknown configurationName throws KeyNotFoundException here. Only the section
                // lookup is delegated, and what it returns for an unknown section depends on
                // XConfigurationSet.GetCustomSection.
                return _instance._sets[configurationName].GetCustomSection(sectionName);
            }
            finally 
            {
                XConfigurationReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The TryGetCustomSection() method attempts to retrieve the named custom section object held in the XConfiguration custom sections collection.
        /// This function returns true if the object was found and false otherwise.  
        /// </summary>
        public static bool TryGetCustomSection(string sectionName, out object section) {
            return TryGetCustomSection(XConfiguration.DefaultConfigurationName,sectionName, out section);
        }
        /// <summary>
        /// The TryGetCustomSection() method attempts to retrieve the named custom section object held in the XConfiguration custom sections collection.
        /// This function returns true if the object was found and false otherwise.  
        /// </summary>
        public static bool TryGetCustomSection(string configurationName, string sectionName, out object section) {
            if(_instance == null) 
            {
                throw new XConfigurationException("XConfiguration.Initialize() must be called before accessing configuration.");
            }
            // A missing configuration name gives false instead of throwing, unlike
            // GetCustomSection.
            bool sectionFound = false;
            try 
            {
                XConfigurationReaderWriterLock.EnterReadLock();
                section = null;
                XConfigurationSet configurationSet;
                sectionFound = _instance._sets.TryGetValue(configurationName,out configurationSet);
                if(sectionFound) {
                    sectionFound = configurationSet.TryGetCustomSection(sectionName, out section);
                }
                return sectionFound;
            }
            finally 
            {
                XConfigurationReaderWriterLock.ExitReadLock();
            }
        }
    
        /// <summary>
        /// The GetSection() method returns the XConfigurationItemSection corresponding to the xsection with the specified name. If the
        /// specified xsection was not found, null is returned. 
        /// </summary>
        public static XConfigurationItemSection GetSection(string sectionName) 
        {
            return GetSection(XConfiguration.DefaultConfigurationName,sectionName);
        }
        /// <summary>
        /// The GetSection() method returns a Dictionary whose keys and values correspond exactly to the corresponding values in the XConfigurationItemSection for
        /// the xsection with the specified name.  If the specified xsection was not found, null is returned. 
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, T> GetSection<T>(string sectionName) where T : XConfigurationItem
        {
            return GetSection<T>(XConfiguration.DefaultConfigurationName, sectionName);
        }
        /// <summary>
        /// The GetSection() method returns the XConfigurationItemSection corresponding to the xsection with the specified configuration name and section name.
        /// If the specified xsection was not found, null is returned. 
        /// </summary>
        public static XConfigurationItemSection GetSection(string configurationName, string sectionName) 
        {
            // This is a direct cast, so a custom section of another type throws
            // InvalidCastException instead of returning null.
            return (XConfigurationItemSection)GetCustomSection(configurationName,sectionName);
        }
        /// <summary>
        /// The GetSection() method returns a Dictionary whose keys and values correspond exactly to the corresponding values in the XConfigurationItemSection for
        /// the xsection with the specified configuration name and section name.  If the specified xsection was not found, null is returned. 
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, T> GetSection<T>(string configurationName, string sectionName) where T: XConfigurationItem
        {
            // This builds a new Dictionary, so later changes to the section are not reflected in
            // it. An item that is not a T throws InvalidCastException, and a null section gives
            // null.
            XConfigurationItemSection itemSection = GetSection(configurationName, sectionName);
            return itemSection == null ? null : _ToTypedDictionary<T>(itemSection);
        }

        /// <summary>
        /// Copies the section under the read lock, so a writer adding an item meanwhile cannot break the copy.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, T> _ToTypedDictionary<T>(XConfigurationItemSection section) where T : XConfigurationItem
        {
            XConfigurationReaderWriterLock.EnterReadLock();
            try {
                return section.ToDictionary(item => item.Key, item => (T)item.Value);
            }
            finally {
                XConfigurationReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The TryGetSection() method attempts to retrieve the XConfigurationItemSection corresponding to the xsection with the specified name.
        /// This function returns true if the section was found and false otherwise.  
        /// </summary>
        public static bool TryGetSection(string sectionName, out XConfigurationItemSection section) {
            return TryGetSection(XConfiguration.DefaultConfigurationName,sectionName, out section);
        }


        /// <summary>
        /// The TryGetSection() method attempts to retrieve a Dictionary whose keys and values correspond exactly to the corresponding
        /// values in the XConfigurationItemSection for the xsection with the specified name.
        /// This function returns true if the section was found and false otherwise.  
        /// </summary>
        public static bool TryGetSection<T>(string sectionName, out System.Collections.Generic.Dictionary<string, T> section) 
            where T: XConfigurationItem
        {
            return TryGetSection<T>(XConfiguration.DefaultConfigurationName, sectionName, out section);
        }
        /// <summary>
        /// The TryGetSection() method attempts to retrieve the XConfigurationItemSection corresponding to the xsection with the specified 
        /// configuration name and section name.
        /// This function returns true if the section was found and false otherwise.  
        /// </summary>
        public static bool TryGetSection(string configurationName, string sectionName, out XConfigurationItemSection section) {
            object customSection;
            if(!TryGetCustomSection(configurationName, sectionName, out customSection)) {
                section = null;
                return false;
            }
            // A section that exists but is not an XConfigurationItemSection is reported as not
            // found.
            section = customSection as XConfigurationItemSection;
            return (section != null);
        }

        /// <summary>
        /// The TryGetSection() method attempts to retrieve a Dictionary whose keys and values correspond exactly to the corresponding
        /// values in the XConfigurationItemSection for the xsection with the specified configuration name and section name.
        /// This function returns true if the section was found and false otherwise.  
        /// </summary>
        public static bool TryGetSection<T>(string configurationName, string sectionName, 
            out System.Collections.Generic.Dictionary<string, T> section) where T:XConfigurationItem {
            section = null;
            XConfigurationItemSection typedSection;
            if(TryGetSection(configurationName,sectionName,out typedSection)) {
                // The cast to T is unchecked. A found section holding an item of another type
                // throws InvalidCastException instead of returning false.
                section = _ToTypedDictionary<T>(typedSection);
            }
            return (section != null);
        }

        /// <summary>
        /// The GetConfigurationItem() method retrieves a XConfigurationItem of the specified type from the xsection
        /// with the specified name held in the XConfiguration config sections.
        /// </summary>
        public static T GetConfigurationItem<T>(string sectionName, string itemName) where T: XConfigurationItem 
        {
            return GetConfigurationItem<T>(XConfiguration.DefaultConfigurationName, sectionName,itemName);
        }
        /// <summary>
        /// The GetConfigurationItem() method retrieves a XConfigurationItem of the specified type from the xsection
        /// with the specified configuration name, section name held in the XConfiguration config sections.
        /// </summary>
        public static T GetConfigurationItem<T>(string configurationName, string sectionName, string itemName) where T: XConfigurationItem
        {
            // Throws KeyNotFoundException for an unknown item, and it builds a full dictionary
            // copy of the section on every call.
            return GetSection<T>(configurationName,sectionName)[itemName];
        }

        /// <summary>
        /// The TryGetConfigurationItem() method attempts to retrieve a XConfigurationItem of the specified type from the xsection
        /// with the specified name held in the XConfiguration config sections.
        /// This function returns true if the configuration item was found and false otherwise.  
        /// </summary>
        public static bool TryGetConfigurationItem<T>(string sectionName, string itemName, out T configurationItem) 
            where T: XConfigurationItem 
        {
            return TryGetConfigurationItem<T>(XConfiguration.DefaultConfigurationName, sectionName,itemName, out configurationItem);
        }

        /// <summary>
        /// The TryGetConfigurationItem() method attempts to retrieve a XConfigurationItem of the specified type from the xsection
        /// with the specified configuration, sectionname held in the XConfiguration config sections.
        /// This function returns true if the configuration item was found and false otherwise.  
        /// </summary>
        public static bool TryGetConfigurationItem<T>(string configurationName, string sectionName, string itemName, out T configurationItem) 
            where T: XConfigurationItem 
        {
            configurationItem = null;
            System.Collections.Generic.Dictionary<string, T> section;
            if(!TryGetSection<T>(configurationName,sectionName,out section)) {
                return false;
            }

            // This looks up the item in a copied dictionary. That is why the item is typed T, and
            // it also means every item in the section must be castable to T.
            if(!section.TryGetValue(itemName,out configurationItem)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The TryAddConfigurationItem() method attempts to add a XConfigurationItem of the specified type to the xsection
        /// with the specified name held in the XConfiguration config sections.
        /// This function returns true if the configuration item was added and false otherwise.  
        /// </summary>
        public static bool TryAddConfigurationItem<T>(string sectionName, T configurationItem) 
            where T: XConfigurationItem 
        {
            return TryAddConfigurationItem<T>(XConfiguration.DefaultConfigurationName, sectionName, configurationItem);
        }

        /// <summary>
        /// The TryAddConfigurationItem() method attempts to add a XConfigurationItem of the specified type to the xsection
        /// with the specified configuration, sectionname held in the XConfiguration config sections.
        /// This function returns true if the configuration item was added and false otherwise.  
        /// </summary>
        public static bool TryAddConfigurationItem<T>(string configurationName, string sectionName, T configurationItem) 
            where T: XConfigurationItem 
        {
            XConfigurationItemSection section;
            if(!TryGetSection(configurationName,sectionName,out section)) {
                return false;
            }
            // The key is the item's Name, so adding an item whose name is already present fails
            // rather than replacing it.
            XConfigurationReaderWriterLock.EnterWriteLock();
            try {
                if(section.ContainsKey(configurationItem.Name)) {
                    return false;
                }
                
                // The check above and this add both run under the write lock.
                section.Add(configurationItem.Name,configurationItem);
                return true;
            }
            finally {
                XConfigurationReaderWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Does nothing if the section or the item is missing. Unlike TryAddConfigurationItem, it
        /// changes the section without the write lock.
        /// </summary>
        public static void RemoveConfigurationItem(string configurationName, string sectionName, string itemName) { 
            XConfigurationItemSection section;
            if(!TryGetSection(configurationName,sectionName,out section)) {
                return;
            }

            if(section.ContainsKey(itemName)) {
                section.Remove(itemName);
            }
        }

        /// <summary>
        /// The GetSectionNames() method returns a IEnumerable&lt;string&gt; holding the names of the configuration
        /// sections held in the XConfiguration sections container.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> GetSectionNames() 
        {
            // This is an instance method while the rest of the API is static. It works only on an
            // XConfiguration reference.
            return GetSectionNames(XConfiguration.DefaultConfigurationName);
        }
        /// <summary>
        /// The GetSectionNames() method returns a IEnumerable&lt;string&gt; holding the names of the configuration
        /// sections held in the XConfiguration sections container.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> GetSectionNames(string configurationName) 
        {
            if(_instance == null) 
            {
                throw new XConfigurationException("XConfigurationManager.Initialize() must be called before accessing configuration.");
            }
            try 
            {
                XConfigurationReaderWriterLock.EnterReadLock();
                // This reads the instance's own _sets, not _instance._sets. An unknown name throws
                // KeyNotFoundException.
                return _sets[configurationName].GetSectionNames();
            }
            finally 
            {
                XConfigurationReaderWriterLock.ExitReadLock();
            }
        }


        /// <summary>
        /// The GetAlias() method returns the value for a specified Alias and handles recursive Alias resolution based on the "resolve" argument.
        /// </summary>
        public static string GetAlias(string aliasName)  
        {
            return GetAlias(XConfiguration.DefaultConfigurationName, aliasName,true);
        } 
        /// <summary>
        /// The GetAlias() method returns the value for a specified Alias and handles recursive Alias resolution based on the "resolve" argument.
        /// </summary>
        public static string GetAlias(string aliasName, bool resolve) 
        {
            return GetAlias(XConfiguration.DefaultConfigurationName, aliasName, resolve);
        }
        /// <summary>
        /// The GetAlias() method returns the value for a specified Alias and handles recursive Alias resolution based on the "resolve" argument.
        /// </summary>
        public static string GetAlias(string configurationName, string aliasName) 
        {
            return GetAlias(configurationName,aliasName,true);
        }
        /// <summary>
        /// The GetAlias() method returns the value for a specified Alias and handles recursive Alias resolution based on the "resolve" argument for the 
        /// specified Configuration.
        /// </summary>
        public static string GetAlias(string configurationName, string aliasName, bool resolve) 
        {
            // The lock guards only the lookup of the set. The alias resolution after the finally
            // runs without holding the lock.
            XConfigurationReaderWriterLock.EnterReadLock();
            XConfigurationSet configurationSet;
            try 
            {
                // An unknown configurationName throws KeyNotFoundException, and an unloaded
                // instance throws NullReferenceException.
                configurationSet = _instance._sets[configurationName];
            }
            finally 
            {
                XConfigurationReaderWriterLock.ExitReadLock();
            }
            return configurationSet.GetAlias(aliasName,resolve);
        }

        /// <summary>
        /// The TryGetAlias() method returns true when the value for a specified Alias was found and handles recursive Alias resolution based on 
        /// the "resolve" argument.
        /// </summary>
        public static bool TryGetAlias(string aliasName, out string alias) 
        {
            return TryGetAlias(XConfiguration.DefaultConfigurationName, aliasName, out alias, true);
        }
        /// <summary>
        /// The TryGetAlias() method returns true when the value for a specified Alias was found and handles recursive Alias resolution based on 
        /// the "resolve" argument.
        /// </summary>
        public static bool TryGetAlias(string aliasName, out string alias, bool resolve) 
        {
            return TryGetAlias(XConfiguration.DefaultConfigurationName, aliasName, out alias, resolve);
        }
        /// <summary>
        /// The TryGetAlias() method returns true when the value for a specified Alias was found and handles recursive Alias resolution based on 
        /// the "resolve" argument.
        /// </summary>
        public static bool TryGetAlias(string configurationName, string aliasName, out string alias) 
        {
            return TryGetAlias(configurationName,aliasName,out alias,true);
        }
        /// <summary>
        /// The TryGetAlias() method returns true when the value for a specified Alias was found and handles recursive Alias resolution based on 
        /// the "resolve" argument.
        /// </summary>
        public static bool TryGetAlias(string configurationName, string aliasName, out string aliasValue, bool resolve) 
        {
            XConfigurationReaderWriterLock.EnterReadLock();
            XConfigurationSet configurationSet;
            try 
            {
                // Only the alias lookup is a Try: an unknown configuration name still throws here,
                // not a false return.
                configurationSet = _instance._sets[configurationName];
            }
            finally 
            {
                XConfigurationReaderWriterLock.ExitReadLock();
            }
            return configurationSet.TryGetAlias(aliasName,out aliasValue,resolve);
        }

        /// <summary>
        /// The GetLanguageString() method will return the LanguageString in the configured language.
        /// </summary>
        public static string GetLanguageString(string languageStringName) 
        {
            return GetLanguageString(XConfiguration.DefaultConfigurationName,languageStringName);
        }
        /// <summary>
        /// The GetLanguageString() method will return the LanguageString in the configured language for the specified Configuration.
        /// </summary>
        public static string GetLanguageString(string configurationName, string languageStringName) 
        {
            // The lock covers only the dictionary lookup. The language string is resolved outside
            // it on the set that was captured.
            XConfigurationReaderWriterLock.EnterReadLock();
            XConfigurationSet configurationSet;
            try 
            {
                configurationSet = _instance._sets[configurationName];
            }
            finally 
            {
                XConfigurationReaderWriterLock.ExitReadLock();
            }
            return configurationSet.GetLanguageString(languageStringName);
        }

        /// <summary>
        /// The TryGetLanguageString() method attempts to retrieve the value for the named LanguageString. This function returns true if the lookup
        /// was successful and the LanguageString was found.
        /// </summary>
        public static bool TryGetLanguageString(string languageStringName, out string languageString) 
        {
            return TryGetLanguageString(XConfiguration.DefaultConfigurationName, languageStringName, out languageString);
        }
        /// <summary>
        /// The TryGetLanguageString() method attempts to retrieve the value for the named LanguageString. This function returns true if the lookup
        /// was successful and the LanguageString was found.
        /// </summary>
        public static bool TryGetLanguageString(string configurationName, string languageStringName, out string languageString) 
        {
            XConfigurationReaderWriterLock.EnterReadLock();
            XConfigurationSet configurationSet;
            try 
            {
                // An unknown configuration name throws here instead of returning false.
                configurationSet = _instance._sets[configurationName];
            }
            finally 
            {
                XConfigurationReaderWriterLock.ExitReadLock();
            }
            return configurationSet.TryGetLanguageString(languageStringName, out languageString);
        }
        //---------------------------------------------------------------------
        #endregion
        //---------------------------------------------------------------------
    }
}

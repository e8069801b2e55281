/*
 * Holds one loaded configuration: its setup, storage, encryption provider, directive tokens and
 * the parsed sections keyed by name. Initialize creates the encryption provider and storage from
 * the setup's types, has the storage read its settings and load the XML document, and then has
 * XConfigurationProcessor process it. The lookup methods read the sections dictionary; the Get
 * methods throw on a missing or mismatched entry, while the Try methods return false. The alias
 * and language string helpers read those two named sections, and alias values can optionally have
 * their directives resolved.
 */
namespace BrisaLio.Core.Configuration
{
	internal class XConfigurationSet : System.IDisposable
	{

		#region variables
		private IXConfigurationStorage _storage;
		private XConfigurationSetup _setup;
		private IXConfigurationEncryptionProvider _encryptionProvider;
		/// <summary>
		/// Stays null until Sections is assigned, so the lookup methods only work after it has been
		/// set.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, object> _sections;
		private XSpecialConfigurationSections _specialSections;
		private string _configurationXml;
		private bool _isInitializing;
		#endregion variables

		public string Name {
			get {
				return _setup.ConfigurationName;
			}
		}

		internal XConfigurationSetup Setup {
			get {
				return _setup;
			}
		}

		internal XConfigurationDirectiveTokens DirectiveTokens {
			get {
				return _configurationDirectiveTokens;
			}
		}

		internal XSpecialConfigurationSections SpecialSections {
			get {
				return _specialSections;
			}
			set {
				_specialSections = value;
			}
		}

		internal System.Collections.Generic.Dictionary<string, object> Sections {
			get {
				return _sections;
			}
			set {
				_sections = value;
			}
		}

		public IXConfigurationEncryptionProvider EncryptionProvider {
			get {
				return _encryptionProvider;
			}
		}

		public string ConfigurationXml {
			get {
				return _configurationXml;
			}
		}

		#region constructor destructor
		public XConfigurationSet ()
		{

		}
		#endregion constructor destructor

		#region methods
		/// <summary>
		/// The steps run in this order and stop at the first one that fails, returning false.
		/// Storage settings are processed before the document is read, and the document is read
		/// before it is processed.
		/// </summary>
		internal bool Initialize(XConfigurationSetup setup, ref XConfigurationException exception)
		{
			_isInitializing = true;
			_setup = setup;
			// The provider and storage types come from the setup, and System.Activator builds them
			// with their public parameterless constructors.
			_encryptionProvider = (IXConfigurationEncryptionProvider)System.Activator.CreateInstance (setup.EncryptionProviderType);
			_storage = (IXConfigurationStorage)System.Activator.CreateInstance (setup.ConfigurationStorageType);
			if (!_storage.ProcessStorageSettings (_setup.StorageSettings, ref exception)) {
				return false;
			}
			System.Xml.XmlDocument configurationDocument;
			if (!_storage.ReadConfiguration (out configurationDocument, ref exception)) {
				return false;
			}
			if (!XConfigurationProcessor.ProcessConfiguration (this, configurationDocument, _configurationDirectiveTokens, _encryptionProvider, ref exception)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Only the storage is released. Setting it to null makes any later Dispose call do
		/// nothing.
		/// </summary>
		public void Dispose ()
		{
			if (_storage != null) {
				_storage.Dispose ();
				_storage = null;
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException when no section has that name.
		/// </summary>
		internal object GetCustomSection(string sectionName)
		{
			return _sections [sectionName];
		}

		internal bool TryGetCustomSection(string sectionName, out object section)
		{
			return _sections.TryGetValue (sectionName, out section);
		}

		/// <summary>
		/// The cast throws InvalidCastException when the section is not an
		/// XConfigurationItemSection; TryGetSection returns false in that case instead.
		/// </summary>
		internal XConfigurationItemSection GetSection(string sectionName)
		{
			return (XConfigurationItemSection)GetCustomSection (sectionName);
		}

		internal bool TryGetSection(string sectionName, out XConfigurationItemSection section)
		{
			object sectionObject;
			if (!TryGetCustomSection (sectionName, out sectionObject))	{
				section = null;
				return false;
			}
			section = sectionObject as XConfigurationItemSection;
			return (section != null);
		}

		internal T GetConfigurationItem<T>(string sectionName, string itemName) where T : XConfigurationItem
		{
			// Throws when the section or item is missing or when the item is not a T.
			return (T)GetSection (sectionName) [itemName];
		}

		internal bool TryGetConfigurationItem<T>(string sectionName, string itemName, out T configurationItem) where T : XConfigurationItem
		{
			configurationItem = null;
			XConfigurationItemSection section;
			XConfigurationItem foundConfigurationItem;
			// Returns false both when the section or item is absent and when the item found is not
			// a T.
			if (!TryGetSection(sectionName, out section) || !section.Find(itemName, out foundConfigurationItem))	{
				return false;
			}

			configurationItem = foundConfigurationItem as T;
			return (configurationItem != null);
		}

		internal System.Collections.Generic.IEnumerable<string> GetSectionNames()
		{
			return _sections.Keys;
		}

		internal string GetAlias(string aliasName)
		{
			return GetAlias (aliasName, true);
		}

		/// <summary>
		/// When resolve is true, the stored value is passed through ResolvePropertyValue with the
		/// alias, encrypt and language string directives enabled, and the delimiter it returns is
		/// discarded. Throws if the aliases section or the entry is missing.
		/// </summary>
		internal string GetAlias(string aliasName, bool resolve)
		{
			var aliasSection = GetSection (XConfiguration.AliasesSectionName);
			var aliasItem = (XAliasConfigurationItem)aliasSection [aliasName];
			var aliasValue = aliasItem.Value;
			if (resolve) {
				string delimiter;
				XConfigurationPropertyValueParser.ResolvePropertyValue (ref aliasValue, true, XConfigurationDirectives.Alias | XConfigurationDirectives.Encrypt | XConfigurationDirectives.LanguageString, DirectiveTokens, _specialSections, _encryptionProvider, XConfiguration.DefaultListDelimiter, out delimiter);
			}
			return aliasValue;
		}

		internal bool TryGetAlias(string aliasName, out string aliasValue)
		{
			return TryGetAlias (aliasName, out aliasValue, true);
		}

		internal bool TryGetAlias(string aliasName, out string aliasValue, bool resolve)
		{
			aliasValue = null;
			XConfigurationItemSection aliasSection;
			if (!XConfiguration.TryGetSection (XConfiguration.AliasesSectionName, out aliasSection)) {
				return false;
			}
			if (!aliasSection.ContainsKey(aliasName)) {
				return false;
			}
			return _TryGetAliasFromSection (aliasName, aliasSection, resolve, out aliasValue);
		}

		/// <summary>
		/// Uses the same resolution as GetAlias, but returns false with a null value instead of
		/// throwing when Find does not return the entry.
		/// </summary>
		private bool _TryGetAliasFromSection(string aliasName, XConfigurationItemSection aliasSection, bool resolve, out string aliasValue)
		{
			XAliasConfigurationItem aliasItem;
			if (!aliasSection.Find (aliasName, out aliasItem)) {
				aliasValue = null;
				return false;
			}
			aliasValue = aliasItem.Value;
			if (resolve) {
				string delimiter;
				XConfigurationPropertyValueParser.ResolvePropertyValue (ref aliasValue, true, XConfigurationDirectives.Alias | XConfigurationDirectives.Encrypt | XConfigurationDirectives.LanguageString, DirectiveTokens, _specialSections, _encryptionProvider, XConfiguration.DefaultListDelimiter, out delimiter);
			}
			return true;
		}

		internal string GetLanguageString(string languageStringName)
		{
			return GetConfigurationItem<XLanguageStringConfigurationItem> (XConfiguration.LanguageStringsSectionName, languageStringName).Value;
		}

		/// <summary>
		/// Returns false and a null string when the item is missing or is not a language string
		/// item.
		/// </summary>
		public bool TryGetLanguageString(string languageStringName, out string languageString)
		{
			languageString = null;
			XLanguageStringConfigurationItem languageStringItem;
			bool result = TryGetConfigurationItem<XLanguageStringConfigurationItem> (XConfiguration.LanguageStringsSectionName, languageStringName, out languageStringItem);
			if (result) {
				languageString = languageStringItem.Value;
			}
			return result;
		}
		#endregion methods

		/// <summary>
		/// Created along with the set, passed to the processor during Initialize, and exposed
		/// through DirectiveTokens.
		/// </summary>
		private XConfigurationDirectiveTokens _configurationDirectiveTokens = new XConfigurationDirectiveTokens();
	}
}

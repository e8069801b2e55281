/*
 * Builds configuration item objects from name/value text pairs by reflection. CreateItem and
 * CreateChildItem make an instance of the item class and write its name into the private _name
 * field. They then hand off to _CreateItem, which goes through the class's public properties that
 * carry XConfigurationPropertyAttribute. For each one it picks the raw text or the attribute
 * default, parses it with a parser chosen by the attribute or by GetKnownPropertyValueParserType,
 * and writes the result into the backing private field. Property lists are cached per type in a
 * shared concurrent dictionary, while parser instances are cached in the dictionary the caller
 * passes in. Problems are appended to the ref exception instead of being thrown, so one pass can
 * report several bad properties.
 */
namespace BrisaLio.Core.Configuration
{
	public static class XConfigurationItemClassFactory
	{
		/// <summary>
		/// Builds a top-level item. It returns null only when the class is not derived from
		/// XConfigurationItem; otherwise it returns the item even if errors were appended for some
		/// of its properties.
		/// </summary>
		public static XConfigurationItem CreateItem(System.Type configurationItemClassType, System.Collections.Generic.Dictionary<string, string> propertyValuePairs, string sectionName, string itemName, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, System.Collections.Generic.IDictionary<System.Type, XConfigurationPropertyValueParser> propertyValueParsers, ref XConfigurationException exception)
		{

			XArgumentChecker.ThrowIfNull (propertyValuePairs, "propertyValuePairs");
			if (!configurationItemClassType.IsSubclassOf (typeof(XConfigurationItem))) {
				XConfiguration.AppendConfigurationError (ref exception, System.String.Format ("[{0}] The ConfigurationItem class {1} is not derived from {2}", sectionName, configurationItemClassType.Name, typeof(XConfigurationItem).Name));
				return null;
			}
			XConfigurationItem configurationItem = (XConfigurationItem)XActivator.CreateInstance (configurationItemClassType, true);
			// The name goes straight into the private _name field before any property parsing, and
			// is not taken from the property pairs.
			XConfigurationItemClassFactory._SetPrivateFieldValue (sectionName, itemName, XConfiguration.NameAttrName, configurationItem, "_name", itemName, ref exception);
			return XConfigurationItemClassFactory._CreateItem (configurationItem, propertyValuePairs, sectionName, itemName, configurationDirectiveTokens, specialSections, encryptionProvider, propertyValueParsers, ref exception);
		}

		/// <summary>
		/// Builds an item that sits inside a collection property. Its error path is
		/// "itemName/collectionPropertyName", so item "Main" with collection "Servers" reports as
		/// "Main/Servers".
		/// </summary>
		public static XConfigurationItem CreateChildItem(System.Type configurationItemClassType, System.Collections.Generic.Dictionary<string, string> propertyValuePairs, string sectionName, string itemName, string collectionPropertyName, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, System.Collections.Generic.IDictionary<System.Type, XConfigurationPropertyValueParser> propertyValueParsers, ref XConfigurationException exception)
		{
			XArgumentChecker.ThrowIfNull (propertyValuePairs, "propertyValuePairs");
			XConfigurationItem configurationItem = (XConfigurationItem)XActivator.CreateInstance (configurationItemClassType, true);
			// The name comes from the pairs themselves, and the dictionary indexer throws
			// KeyNotFoundException when that entry is absent. Removing the entry afterwards
			// changes the caller's dictionary and keeps the name from being matched against a
			// property.
			string name = propertyValuePairs [XConfiguration.NameAttrName];
			propertyValuePairs.Remove (XConfiguration.NameAttrName);
			XConfigurationItemClassFactory._SetPrivateFieldValue (sectionName, itemName + "/" + collectionPropertyName, XConfiguration.NameAttrName, configurationItem, "_name", name, ref exception);

			return XConfigurationItemClassFactory._CreateItem (configurationItem, propertyValuePairs, sectionName, itemName + "/" + collectionPropertyName, configurationDirectiveTokens, specialSections, encryptionProvider, propertyValueParsers, ref exception);
		}
			
		/// <summary>
		/// Fills every attributed property of the item and returns the same instance. For each
		/// property the text comes from the supplied pair, else from the attribute default; with
		/// neither, the property is skipped. A required property with a missing or blank value adds
		/// an error instead.
		/// </summary>
		private static XConfigurationItem _CreateItem(XConfigurationItem configurationItem, System.Collections.Generic.Dictionary<string, string>  propertyValuePairs, string sectionName, string itemName, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, System.Collections.Generic.IDictionary<System.Type, XConfigurationPropertyValueParser> propertyValueParsers, ref XConfigurationException exception)
		{
			System.Collections.Generic.HashSet<string> unusedProperties = new System.Collections.Generic.HashSet<string> ();
			foreach (System.Collections.Generic.KeyValuePair<string, string> pair in propertyValuePairs) {
				unusedProperties.Add (pair.Key);
			}
			System.Type configurationItemClassType = configurationItem.GetType ();
			System.Reflection.PropertyInfo[] cachedItemFactoryProperties;
			// Reflection results are cached per concrete type. If two threads race, both compute
			// the array and TryAdd keeps the first, and both arrays come from the same
			// GetProperties call on the same type.
			if (!XConfigurationItemClassFactory.ItemFactoryPropertyCache.TryGetValue (configurationItemClassType, out cachedItemFactoryProperties)) {
				cachedItemFactoryProperties = configurationItemClassType.GetProperties ();
				XConfigurationItemClassFactory.ItemFactoryPropertyCache.TryAdd (configurationItemClassType, cachedItemFactoryProperties);
			}
			foreach (System.Reflection.PropertyInfo propertyInfo in cachedItemFactoryProperties) {
				// Only the first XConfigurationPropertyAttribute found is used, and properties
				// without one are ignored entirely.
				object[] attributes = propertyInfo.GetCustomAttributes (true);
				XConfigurationPropertyAttribute configurationPropertyAttribute = null;
				foreach (object attribute in attributes) {
					configurationPropertyAttribute = attribute as XConfigurationPropertyAttribute;
					if (configurationPropertyAttribute != null)
						break;
				}
				if (configurationPropertyAttribute == null)
					continue;
				string propertyName = propertyInfo.Name;
				string propertyValueText;
				if (!propertyValuePairs.TryGetValue (propertyName, out propertyValueText)) {
					if (configurationPropertyAttribute.IsRequired) {
						XConfiguration.AppendConfigurationError (ref exception, System.String.Format ("[{0}/{1}/{2}] Missing required property", sectionName, itemName, propertyName));
						continue;
					}
					// An optional property with no pair and no default is left at whatever value
					// the field already holds.
					if (configurationPropertyAttribute.DefaultValue == null)
						continue;
					propertyValueText = configurationPropertyAttribute.DefaultValue;
				}
				propertyValueText = propertyValueText.Trim ();
				// A blank optional value falls back to the default when one exists. With no
				// default, the empty string goes on to the parser.
				if (propertyValueText == System.String.Empty) {
					if (configurationPropertyAttribute.IsRequired) {
						XConfiguration.AppendConfigurationError (ref exception, System.String.Format ("[{0}/{1}/{2}] Missing required property value", sectionName, itemName, propertyName));
						unusedProperties.Remove (propertyName);
						continue;
					}
					if (configurationPropertyAttribute.DefaultValue != null) {
						propertyValueText = configurationPropertyAttribute.DefaultValue;
					}
				}
				propertyValueText = propertyValueText.Trim ();

				object propertyValue = null;
				var propertyDescriptor = new XConfigurationPropertyDescriptor (sectionName, itemName, propertyValueText, configurationPropertyAttribute, propertyInfo);
				var parserType = configurationPropertyAttribute.PropertyParserType;

				// A parser type named on the attribute takes precedence over the lookup by
				// property type.
				if (parserType == null) {
					parserType = XConfigurationItemClassFactory.GetKnownPropertyValueParserType (propertyInfo.PropertyType);
				}
				// Parsers are created once per parser type and reused from the caller's
				// dictionary. The same dictionary is passed into ParseValue, so parsers it calls
				// can reuse it too.
				if (!propertyValueParsers.ContainsKey (parserType)) {
					propertyValueParsers [parserType] = (XConfigurationPropertyValueParser)XActivator.CreateInstance (parserType, true);
				}
				// A failed parse leaves the field untouched and skips to the next property.
				if (!propertyValueParsers [parserType].ParseValue (out propertyValue, propertyDescriptor, configurationDirectiveTokens, specialSections, encryptionProvider, propertyValueParsers, ref exception)) {
					unusedProperties.Remove (propertyName);
					continue;
				}
				string privateFieldName = XConfigurationItemClassFactory._GetPrivateFieldName (configurationPropertyAttribute, propertyInfo);
				XConfigurationItemClassFactory._SetPrivateFieldValue (sectionName, itemName, propertyInfo.Name, configurationItem, privateFieldName, propertyValue, ref exception);
				unusedProperties.Remove (propertyName);
			}

			return configurationItem;
		}

		/// <summary>
		/// Maps a property type to a parser type by testing in a fixed order, falling back to
		/// XDefaultPropertyValueParser. For example, a bool property gets XBooleanValueParser, an
		/// enum gets XEnumValueParser, and an int gets the default parser.
		/// </summary>
		internal static System.Type GetKnownPropertyValueParserType(System.Type propertyType)
		{
			if (propertyType == typeof(System.Type))
				return typeof(XTypeValueParser);
			if (propertyType == typeof(bool))
				return typeof(XBooleanValueParser);
			if (propertyType == typeof(XConfigurationValueList))
				return typeof(XValueListValueParser);
			if (propertyType == typeof(XConfigurationParameterSet))
				return typeof(XConfigurationParameterSetValueParser);
			if (propertyType == typeof(XConfigurationParameterSetList))
				return typeof(XConfigurationParameterSetListValueParser);
			if (propertyType.IsEnum)
				return typeof(XEnumValueParser);
			if (propertyType == typeof(System.Text.Encoding))
				return typeof(XEncodingValueParser);
			if (propertyType == typeof(System.Net.IPAddress))
				return typeof(XIPAddressValueParser);
			// XConfigurationItem itself and every subclass share one parser, so properties typed
			// as derived item classes resolve here.
			if (propertyType == typeof(XConfigurationItem) || propertyType.IsSubclassOf(typeof(XConfigurationItem)))
				return typeof(XConfigurationItemValueParser);
			// Only the open generic definitions XConfigurationList<> and
			// XConfigurationDictionary<> are recognized; any other generic type uses the default
			// parser.
			if (propertyType.IsGenericType) {
				if (
					propertyType.GetGenericTypeDefinition () == typeof(XConfigurationList<>))
					return typeof(XConfigurationListValueParser);
				if (propertyType.GetGenericTypeDefinition () == typeof(XConfigurationDictionary<>))
					return typeof(XConfigurationDictionaryValueParser);
			}

			return typeof(XDefaultPropertyValueParser);
		}

		/// <summary>
		/// Uses the attribute's PrivateFieldName, trimmed, when it has visible text. Otherwise it
		/// derives "_" plus the property name with its first letter lowercased, so "Port" becomes
		/// "_port".
		/// </summary>
		private static string _GetPrivateFieldName(XConfigurationPropertyAttribute configurationPropertyAttribute, System.Reflection.PropertyInfo propertyInfo)
		{
			string privateFieldName = configurationPropertyAttribute.PrivateFieldName;
			if (!System.String.IsNullOrWhiteSpace(privateFieldName)) {
				privateFieldName = privateFieldName.Trim ();
			}
			if (System.String.IsNullOrWhiteSpace (privateFieldName)) {
				string propertyName = propertyInfo.Name;
				privateFieldName = "_" + System.Char.ToLower (propertyName [0]).ToString () + propertyName.Substring (1);
			}

			return privateFieldName;
		}

		/// <summary>
		/// Writes a non-public instance field by name. It searches from the item's runtime type up
		/// through its base classes, stopping before object, and the first type that declares the
		/// field is used.
		/// </summary>
		private static void _SetPrivateFieldValue(string sectionName, string itemName, string propertyName, XConfigurationItem configurationItem, string privateFieldName, object value, ref XConfigurationException exception)
		{
			// GetField with these flags does not return private fields declared on base classes,
			// so each ancestor has to be queried in turn.
			for (System.Type type = configurationItem.GetType (); type != typeof(object); ) {
				System.Reflection.FieldInfo privateField = type.GetField (privateFieldName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

				if (privateField != null) {
					try {
						privateField.SetValue (configurationItem, value);
					} catch (System.Exception ex) {
						XConfiguration.AppendConfigurationError (ref exception, System.String.Format ("[{0}/{1}/{2}] {3} occurred. Info: {4}", sectionName, itemName, propertyName, ex.GetType ().Name, ex.ToString ()));
						return;
					}
					return;
				}
				type = type.BaseType;
				continue;
			}
			// Reached only when no class in the hierarchy declares a field with that name.
			XConfiguration.AppendConfigurationError (ref exception, System.String.Format ("[{0}/{1}/{2}] Private Field '{3}.{4}' not found", sectionName, itemName, propertyName, configurationItem.GetType ().Name, privateFieldName));
		}

		/// <summary>
		/// Shared by all callers and threads, which is why a concurrent dictionary is used.
		/// </summary>
		private static System.Collections.Concurrent.ConcurrentDictionary<System.Type, System.Reflection.PropertyInfo[]> ItemFactoryPropertyCache = new System.Collections.Concurrent.ConcurrentDictionary<System.Type, System.Reflection.PropertyInfo[]>();

	}
}

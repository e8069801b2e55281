/*
 * Turns one XML configuration section into an XConfigurationItemSection. Create reads the
 * section's item type attribute and resolves and checks that type. It then walks the child
 * elements, turns each element's attributes into name/value pairs, and asks
 * XConfigurationItemClassFactory to build the item, keeping those that pass their own validation.
 * Errors are appended to the ref exception and parsing continues where possible, returning null
 * only when the section header itself is unusable.
 */
namespace BrisaLio.Core.Configuration
{
	public class XConfigurationItemSectionParser : IXConfigurationSectionParser
	{
		/// <summary>
		/// Returns a section keyed by item name, leaving out items that fail validation. It returns
		/// null when the type attribute is missing or empty, the type cannot be resolved, or the
		/// type is not derived from XConfigurationItem.
		/// </summary>
		public XConfigurationItemSection Create(XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, string sectionName, System.Xml.XmlNode section, ref XConfigurationException exception)
		{
			var configurationItems = new System.Collections.Generic.Dictionary<string, XConfigurationItem> ();
			System.Xml.XmlAttribute configurationItemTypeAttribute = section.Attributes [XConfiguration.ConfigurationItemTypeAttrName];
			if (configurationItemTypeAttribute == null) {
				XConfiguration.AppendConfigurationError (ref exception, System.String.Format ("[{0}] Missing required attribute {1}", sectionName, XConfiguration.ConfigurationItemTypeAttrName));
				return null;
			}
			string configurationItemType = configurationItemTypeAttribute.Value;
			if (System.String.IsNullOrEmpty (configurationItemType)) {
				XConfiguration.AppendConfigurationError (ref exception, System.String.Format ("[{0}] Missing required value for attribute {1}", sectionName, XConfiguration.ConfigurationItemTypeAttrName));
				return null;
			}
			System.Type configurationItemClassType = null;
			try {
				configurationItemClassType = XActivator.GetTypeFromName (configurationItemType, true, false);
			} catch (System.Exception ex) {
				XConfiguration.AppendConfigurationError (ref exception, System.String.Format ("[{0}] An exception was thrown while creating an instance of {1}: ({2})", sectionName, configurationItemType, ex.Message));
				// Besides the short message kept in the error, the full exception text is written
				// to the console.
				System.Console.WriteLine (ex.ToString ());
				return null;
			}
			if (!configurationItemClassType.IsSubclassOf (typeof(XConfigurationItem))) {
				XConfiguration.AppendConfigurationError (ref exception, System.String.Format ("[{0}] ConfigurationItemType {1} is not derived from {2}", sectionName, configurationItemType, typeof(XConfigurationItem).Name));
				return null;
			}
			foreach (System.Xml.XmlNode node in section.ChildNodes) {
				if (node.NodeType != System.Xml.XmlNodeType.Element)
					continue;
				// Elements whose name begins with an underscore are skipped silently; any other
				// unexpected name adds an error.
				if (node.Name.StartsWith ("_"))
					continue;
				if (node.Name != XConfiguration.ConfigurationItemElementName) {
					XConfiguration.AppendConfigurationError (ref exception, System.String.Format ("[{0}] All elements must be named {1}", sectionName, XConfiguration.ConfigurationItemElementName));
					continue;
				}
				if (node.Attributes == null) {
					XConfiguration.AppendConfigurationError (ref exception, System.String.Format ("[{0}] An element has no Attributes", sectionName));
					continue;
				}
				// An item whose ignore attribute reads as true is skipped before the name and
				// duplicate checks.
				System.Xml.XmlAttribute ignoreAttribute = node.Attributes [XConfiguration.IgnoreAttrName];
				if (ignoreAttribute != null) {
					if (XConfigurationPropertyValueParser.IsTrue (ignoreAttribute.Value)) {
						continue;
					}
				}

				System.Xml.XmlAttribute nameAttribute = node.Attributes [XConfiguration.NameAttrName];
				if (nameAttribute == null) {
					XConfiguration.AppendConfigurationError (ref exception, System.String.Format ("[{0}] An item is missing the required 'Name' property", sectionName));
					continue;
				}
				string itemName = nameAttribute.Value;
				// The first item with a given name is kept, and later items with the same name add
				// an error and are dropped.
				if (configurationItems.ContainsKey (itemName)) {
					XConfiguration.AppendConfigurationError (ref exception, System.String.Format ("[{0}/{1}] Duplicate item name", sectionName, itemName));
					continue;
				}
				var propertyValuePairs = new System.Collections.Generic.Dictionary<string, string> ();
				// The name and ignore attributes are left out of the pairs, so the factory never
				// tries to match them against properties.
				foreach (System.Xml.XmlAttribute attribute in node.Attributes) {
					string attributeName = attribute.Name;
					if (attributeName == XConfiguration.NameAttrName || attributeName == XConfiguration.IgnoreAttrName)
						continue;
					propertyValuePairs.Add (attributeName, attribute.Value);
				}
				// Passing this instance's parser cache lets parser instances be reused across all
				// items and all calls on this section parser.
				XConfigurationItem configurationItem = XConfigurationItemClassFactory.CreateItem (configurationItemClassType, propertyValuePairs, sectionName, itemName, configurationDirectiveTokens, specialSections, encryptionProvider, _propertyValueParsers, ref exception);
				if (!configurationItem.ValidateConfigurationItem (sectionName, ref exception))
					continue;
				configurationItems [configurationItem.Name] = configurationItem;
			}
			return new XConfigurationItemSection (configurationItems);
		}
		/// <summary>
		/// Parser instances keyed by parser type, filled on demand by the factory.
		/// </summary>
		private System.Collections.Concurrent.ConcurrentDictionary<System.Type, XConfigurationPropertyValueParser> _propertyValueParsers = new System.Collections.Concurrent.ConcurrentDictionary<System.Type, XConfigurationPropertyValueParser> () ;
	}
}

/*
 * Reads configuration from an XML file and merges fragment files into it. ProcessStorageSettings
 * must run first, because ReadConfiguration loads from the path in the settings it stores.
 * ReadConfiguration reloads the file and compares its version text with the last one seen. Only on
 * a change does it record the new version and append elements from fragment files into the
 * matching sections. Folders and files are processed in parallel, and a lock serializes writes to
 * the main document.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace BrisaLio.Core.Configuration
{
	public class XXmlFileConfigurationStorage : IXConfigurationStorage, IDisposable
	{
		public const int MinimumChangeCheckMillisecondsShort = 1000;
		public const int MinimumChangeCheckMillisecondsLong = 5000;

		private int _configurationChangeCheckMillisecondsLong;
		private int _configurationChangeCheckMillisecondsShort;
		private string _configurationVersion = "0";
		private XXmlConfigurationFileSettings _settings;

		/// <summary>
		/// Accepts only XXmlConfigurationFileSettings, keeps them for ReadConfiguration and
		/// converts the intervals to milliseconds. It returns true and sets exception to null.
		/// </summary>
		public bool ProcessStorageSettings(XConfigurationStorageSettings settings, ref XConfigurationException exception)
		{
			XArgumentChecker.ThrowIfNotInstanceOf(typeof(XXmlConfigurationFileSettings), settings, "settings");

			this._settings = (XXmlConfigurationFileSettings)settings;

			if (this._configurationChangeCheckMillisecondsShort < MinimumChangeCheckMillisecondsLong)
			{
				this._configurationChangeCheckMillisecondsShort = MinimumChangeCheckMillisecondsLong;
			}

			// Seconds times 1000, raised to at least 5000: 20 s gives 20000 ms, and 3 s gives
			// 3000, which becomes 5000.
			_configurationChangeCheckMillisecondsLong = MinimumChangeCheckMillisecondsShort * _settings.ChangeCheckSecondsLong;
			if (this._configurationChangeCheckMillisecondsLong < MinimumChangeCheckMillisecondsLong)
			{
				this._configurationChangeCheckMillisecondsLong = MinimumChangeCheckMillisecondsLong;
			}
			// Seconds times 1000, e.g. 10 s gives 10000 ms.
			_configurationChangeCheckMillisecondsShort = MinimumChangeCheckMillisecondsShort * _settings.ChangeCheckSecondsShort;

			exception = null;
			return true;
		}

		/// <summary>
		/// Returns false when the version is unchanged, leaving configurationXml loaded but without
		/// fragments. A missing or blank version element throws XConfigurationException instead of
		/// filling exception.
		/// </summary>
		public bool ReadConfiguration(out XmlDocument configurationXml, ref XConfigurationException exception)
		{
			configurationXml = new XmlDocument();
			configurationXml.Load(this._settings.XmlFilePath);

			XmlNode versionElement = configurationXml.SelectSingleNode(XConfiguration.ConfigurationRootName + "/" + XConfiguration.ConfigurationVersionSectionName);
			if (versionElement == null)
			{
				throw new XConfigurationException(string.Format("Configuration file is missing Section '{0}'.", XConfiguration.ConfigurationVersionSectionName));
			}
			var currentVersion = versionElement.InnerText;
			if (string.IsNullOrWhiteSpace(currentVersion))
			{
				throw new XConfigurationException(string.Format("Section '{0}' requires a value.", XConfiguration.ConfigurationVersionSectionName));
			}
			// The stored version starts as "0", so a file whose version is "0" counts as unchanged
			// even on the first read. Case is ignored, so "v2" equals "V2".
			if (string.Compare(currentVersion, _configurationVersion, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return false;
			}
			_configurationVersion = currentVersion;

			_LoadConfigurationFragments(configurationXml, ref exception);
			return true;
		}

		public bool WriteConfiguration(XmlDocument configurationXml, ref XConfigurationException exception)
		{
			throw new NotImplementedException("XXmlFileConfigurationStorage.WriteConfiguration() is not implemented!");
		}

		private void _LoadConfigurationFragments(XmlDocument xmlDoc, ref XConfigurationException exception)
		{
			// The base path is the directory of the loaded file, taken from the document's file
			// URI; fragment folder names are resolved relative to it.
			var l_uri = new Uri(xmlDoc.BaseURI);
			var basePath = Path.GetDirectoryName(l_uri.LocalPath);

			// Get list of all section nodes that have a fragment folder name and a name attribute
			var sectionsNodes = xmlDoc.SelectNodes(
				string.Format(
					"{0}/{1}[@{2} and @{3}]",
					XConfiguration.ConfigurationRootName, XConfiguration.ConfigurationItemSectionName, XConfiguration.FragmentFolderNameAttrName, XConfiguration.NameAttrName
					)
				);

			var opt = new ParallelOptions();
			// -1 sets no limit on concurrent operations; the same options are reused for the inner
			// loop over files.
			opt.MaxDegreeOfParallelism = -1;
			Parallel.ForEach(sectionsNodes.Cast<XmlNode>(), opt, sectionNode =>
				{
					// The XPath filter above guarantees that both attributes exist, so these
					// lookups return nodes.
					var sectionName = sectionNode.SelectSingleNode("@" + XConfiguration.NameAttrName).Value;
					var subFolderName = sectionNode.SelectSingleNode("@" + XConfiguration.FragmentFolderNameAttrName).Value;

					SearchOption searchOption = SearchOption.TopDirectoryOnly;
					var includeSubfolders = sectionNode.SelectSingleNode("@" + XConfiguration.IncludeSubfoldersAttrName);
					if (includeSubfolders != null && XConfigurationPropertyValueParser.IsTrue(includeSubfolders.Value, true))
					{
						searchOption = SearchOption.AllDirectories;
					}

					// Files are matched by extension only; when the include-subfolders attribute
					// is true, files in nested folders are merged too.
					var subFileFolder = Path.Combine(basePath, subFolderName);
					var subFiles = Directory.EnumerateFiles(
						subFileFolder, "*." + XConfiguration.SubfileExtension, searchOption
						);
					Parallel.ForEach(subFiles, opt, fileName =>
						{
							// EnumerateFiles already returns paths that start with subFileFolder,
							// which is rooted, so Path.Combine returns fileName as it is.
							var fragmentFile = Path.Combine(subFileFolder, fileName);

							XmlDocument fragmentXmlDoc = new XmlDocument();
							// An exception from loading any fragment leaves Parallel.ForEach as an
							// AggregateException.
							fragmentXmlDoc.Load(fragmentFile);

							var xPath =
								string.Format(
									"{0}/{1}[@{2} = '{3}']",
									XConfiguration.ConfigurationFragmentRootName, XConfiguration.ConfigurationItemSectionName, XConfiguration.NameAttrName, sectionName
									);
							var fragmentSections = fragmentXmlDoc.SelectNodes(xPath);

							// Files of one section run at the same time and append to the same node.
							// XmlDocument is not thread-safe, so all changes to it are locked on the
							// document.
							lock (xmlDoc)
							foreach (XmlNode fragmentSection in fragmentSections)
							{
								foreach (XmlNode fragmentNode in fragmentSection.ChildNodes)
								{
									if (fragmentNode.NodeType != XmlNodeType.Element)
										continue;
									// Nodes from the fragment document cannot be appended to
									// xmlDoc directly, so a new element is created in xmlDoc. Only
									// its name and attributes are copied, not its children or
									// text.
									XmlElement node = xmlDoc.CreateElement(fragmentNode.Name);
									XmlAttributeCollection attrs = fragmentNode.Attributes;
									if (attrs != null)
										foreach (XmlAttribute attr in attrs)
											node.SetAttribute(attr.Name, attr.Value);

									// Elements are appended in the order threads take the lock, so
									// their order across files is not fixed.
									sectionNode.AppendChild(node);
								}
							}
						}
						);
				}
				);
		}

		public void Dispose()
		{
		}
	}
}

using System;
using System.Xml;

namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// The Storage strategy pattern for the ConfigurationUpdater. All storage management operations are delegated to this interface.
    /// </summary>
    public interface IXConfigurationStorage : IDisposable
    {
        /// <summary>
        /// Processes configuration storage settings.
        /// </summary>
        /// <param name="settings">The XConfigurationStorageSettings to process.</param>
        /// <param name="exception">The configuration exception</param>
        /// <returns>Success</returns>
        bool ProcessStorageSettings(XConfigurationStorageSettings settings, ref XConfigurationException exception);

        /// <summary>
        /// Reads the configuration file and returns the XML
        /// </summary>
        /// <param name="configurationXml">The configuration XML.</param>
        /// <param name="exception">The configuration exception</param>
        /// <returns>Success</returns>
        bool ReadConfiguration(out XmlDocument configurationXml, ref XConfigurationException exception);

        /// <summary>
        /// Writes the configuration file.
        /// </summary>
        /// <param name="configurationXml">The configuration XML.</param>
        /// <param name="exception">The configuration exception</param>
        /// <returns>Success</returns>
        bool WriteConfiguration(XmlDocument configurationXml, ref XConfigurationException exception);
    }
}

/*
 * Storage that keeps nothing. ProcessStorageSettings and WriteConfiguration ignore their input,
 * set the ref exception to null and return true. ReadConfiguration builds a minimal document in
 * memory: the root element holds a version section containing 0 and an empty custom-sections
 * element, all named by XConfiguration constants. Dispose does nothing.
 */
namespace BrisaLio.Core.Configuration {
    using System;
    using System.Xml;

    internal class XNullConfigurationStorage : IXConfigurationStorage, IDisposable {
        public bool ProcessStorageSettings(XConfigurationStorageSettings settings, ref XConfigurationException exception) {

            exception = null;

            return true;
        }

        public bool ReadConfiguration(out XmlDocument configurationXml, ref XConfigurationException exception) {

            string nullConfigurationXmlText = String.Format(
                "<?xml version=\"1.0\" ?><{0}><{1}>0</{1}><{2}></{2}></{0}>",
                XConfiguration.ConfigurationRootName,
                XConfiguration.ConfigurationVersionSectionName,
                XConfiguration.CustomSectionsSectionName);

            configurationXml = new XmlDocument();
            configurationXml.LoadXml(nullConfigurationXmlText);

            exception = null;

            return true;
        }

        public bool WriteConfiguration(XmlDocument configurationXml, ref XConfigurationException exception) {

            exception = null;

            return true;
        }

        public void Dispose() {
        }
    }
}

/*
 * Declares an internal parser that builds one XConfigurationItemSection from an XML section node
 * and reports failure through the by-reference exception argument.
 */
using System.Xml;
using BrisaLio.Core.Configuration;

namespace BrisaLio.Core.Configuration
{
    internal interface IXConfigurationSectionParser
    {
        XConfigurationItemSection Create(XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, string sectionName, XmlNode section, ref XConfigurationException exception);
    }
}

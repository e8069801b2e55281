using System.Reflection;

namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// What a property value parser is given: where the text came from, the text itself, the
    /// property's attribute and PropertyInfo, and (for a parameter set) the parameter's name.
    /// </summary>
    public class XConfigurationPropertyDescriptor
    {
        public XConfigurationPropertyDescriptor(string xmlSectionName, string xmlSectionElementName, string unparsedValue,
            XConfigurationPropertyAttribute configurationPropertyAttribute, PropertyInfo propertyInfo)
        {
            XmlSectionName = xmlSectionName;
            XmlSectionElementName = xmlSectionElementName;
            UnparsedValue = unparsedValue;
            ConfigurationPropertyAttribute = configurationPropertyAttribute;
            PropertyInfo = propertyInfo;
            PropertyName = propertyInfo.Name;
        }

        public XConfigurationPropertyDescriptor(string xmlSectionName, string xmlSectionElementName, string unparsedValue,
            XConfigurationPropertyAttribute configurationPropertyAttribute, PropertyInfo propertyInfo, string parameterName)
            : this(xmlSectionName, xmlSectionElementName, unparsedValue, configurationPropertyAttribute, propertyInfo)
        {
            PropertyName = parameterName;
            IsParameter = true;
        }

        public string XmlSectionName { get; }
        public string XmlSectionElementName { get; }
        public string UnparsedValue { get; set; }
        public XConfigurationPropertyAttribute ConfigurationPropertyAttribute { get; }
        public PropertyInfo PropertyInfo { get; }
        public string PropertyName { get; }
        public bool IsParameter { get; }
    }
}

using System;
using System.Text.RegularExpressions;

namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// Marks a property of an XConfigurationItem as read from the configuration XML attribute of the
    /// same name. The parsed value is stored in the private field PrivateFieldName (by default
    /// "_" + the property name with a lower-case first letter).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class XConfigurationPropertyAttribute : Attribute
    {
        private string _validationRegexString = string.Empty;
        private Regex _validationRegex;
        private string _pickListValues = string.Empty;
        private string[] _pickListValueList;

        public XConfigurationPropertyAttribute(string description, bool isRequired)
        {
            Description = description;
            IsRequired = isRequired;
        }

        public string Description { get; }
        public bool IsRequired { get; }
        public string DefaultValue { get; set; }
        public Type PropertyParserType { get; set; }
        public Type IsKindOfType { get; set; }
        public string PrivateFieldName { get; set; }
        /// <summary>The value is a list whose every element must be in the pick list.</summary>
        public bool IsMultivaluePickList { get; set; }
        public XConfigurationDirectives ValidDirectives { get; set; } = XConfigurationDirectives.None;
        public int Radix { get; set; } = 10;
        public string ListDelimiter { get; set; } = XConfiguration.DefaultListDelimiter;
        public string SetDelimiter { get; set; } = XConfiguration.DefaultParameterSetDelimiter;
        public string PairDelimiter { get; set; } = XConfiguration.DefaultParameterPairDelimiter;
        public string ObjectValuePairDelimiter { get; set; } = XConfiguration.DefaultTypeValuePairDelimiter;

        public string ValidationRegexString
        {
            get { return _validationRegexString; }
            set
            {
                _validationRegexString = value ?? string.Empty;
                _validationRegex = string.IsNullOrEmpty(_validationRegexString) ? null : new Regex(_validationRegexString);
            }
        }

        /// <summary>Null when no ValidationRegexString is given.</summary>
        public Regex ValidationRegex
        {
            get { return _validationRegex; }
        }

        /// <summary>Comma separated allowed values; "@Section" names every item of that section.</summary>
        public string PickListValues
        {
            get { return _pickListValues; }
            set
            {
                _pickListValues = value ?? string.Empty;
                _pickListValueList = string.IsNullOrWhiteSpace(_pickListValues) ? null :
                    Array.ConvertAll(_pickListValues.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), v => v.Trim());
            }
        }

        public string[] PickListValueList
        {
            get { return _pickListValueList; }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BrisaLio.Core.Configuration
{
    /// <summary>An item of the xAliases section: "@:Name" in another value reads as Value.</summary>
    [Serializable]
    public sealed class XAliasConfigurationItem : XConfigurationItem
    {
        private string _value;

        [XConfigurationProperty("", true)]
        public string Value { get { return _value; } }
    }

    /// <summary>An item of the xConfigurationItemClasses section: the class a list item's ClassName names.</summary>
    [Serializable]
    public sealed class XConfigurationItemClassConfigurationItem : XConfigurationItem
    {
        private Type _classType;

        [XConfigurationProperty("", true, IsKindOfType = typeof(XConfigurationItem),
            PropertyParserType = typeof(XTypeValueParser))]
        public Type ClassType { get { return _classType; } }
    }

    /// <summary>An item of the xStringPatterns section: a named regular expression.</summary>
    [Serializable]
    public sealed class XStringPattern : XConfigurationItem
    {
        private string _pattern;

        [XConfigurationProperty("", true)]
        public string Pattern { get { return _pattern; } }

        /// <summary>True when the value matches one of the named patterns of the default configuration.</summary>
        public static bool MatchStringPattern(string value, IEnumerable<string> stringPatternNames)
        {
            if (value == null)
                return false;
            foreach (string name in stringPatternNames)
            {
                XStringPattern pattern;
                if (XConfiguration.TryGetConfigurationItem(XConfiguration.StringPatternsSectionName, name, out pattern) &&
                    Regex.IsMatch(value, pattern.Pattern))
                    return true;
            }
            return false;
        }
    }

    /// <summary>A typed value written "Type:value" (XConfiguredObjectValueParser).</summary>
    [Serializable]
    public class XConfiguredObject
    {
        public XConfiguredObject(string unparsedValue, object value)
        {
            UnparsedValue = unparsedValue;
            Value = value;
        }

        public string UnparsedValue { get; }
        public object Value { get; }

        /// <summary>The text the value was configured with.</summary>
        public string ConfigurationText { get { return UnparsedValue; } }

        public override string ToString()
        {
            return Value?.ToString();
        }
    }

    /// <summary>A delimited list of typed values (constructor arguments).</summary>
    [Serializable]
    public class XConfiguredObjectList : IEnumerable<XConfiguredObject>
    {
        private readonly List<XConfiguredObject> _innerList = new List<XConfiguredObject>();

        internal void Add(XConfiguredObject configuredObject) { _innerList.Add(configuredObject); }

        public int Count { get { return _innerList.Count; } }

        public XConfiguredObject this[int index] { get { return _innerList[index]; } }

        public IEnumerator<XConfiguredObject> GetEnumerator() { return _innerList.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return _innerList.GetEnumerator(); }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using StatSender.Interfaces;

namespace StatSender.Interfaces
{
    /// <summary>
    /// A node of the report: a name, an optional value and child nodes in the order added.
    /// </summary>
    public interface IStatItem
    {
        string Name { get; }
        string Value { get; }
        IReadOnlyList<IStatItem> Items { get; }
        IStatItem Add(string name, string value = null);
        void AddIfNotNullOrEmpty(string name, string value);
    }

    /// <summary>
    /// The root of a report of the given format.
    /// </summary>
    public interface IStatData : IStatItem
    {
        string Format { get; }
        string ToXml();
    }
}

namespace StatSender
{
    public static class StatSenderHelper
    {
        public static IStatData CreateStatDataFormat(string format) => new StatData(format);
    }

    internal class StatItem : IStatItem
    {
        private readonly List<IStatItem> _items = new List<IStatItem>();

        public StatItem(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
        public IReadOnlyList<IStatItem> Items => _items;

        public IStatItem Add(string name, string value = null)
        {
            var item = new StatItem(name, value);
            _items.Add(item);
            return item;
        }

        public void AddIfNotNullOrEmpty(string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                Add(name, value);
            }
        }

        internal XElement ToElement()
        {
            return new XElement(XmlConvert(Name), Value, _items.Cast<StatItem>().Select(q => q.ToElement()));
        }

        private static string XmlConvert(string name) => System.Xml.XmlConvert.EncodeLocalName(name);
    }

    internal class StatData : StatItem, IStatData
    {
        public StatData(string format) : base("stat", null)
        {
            Format = format;
        }

        public string Format { get; }

        /// <summary>
        /// &lt;stat format="…"&gt; with one element per node; a value is the element's text.
        /// </summary>
        public string ToXml()
        {
            var root = ToElement();
            root.SetAttributeValue("format", Format);
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }
}

using System.Collections.Generic;

namespace BrisaLio.Core.Configuration
{
    /// <summary>The items of one xSection, keyed by item name.</summary>
    public class XConfigurationItemSection : Dictionary<string, XConfigurationItem>
    {
        public XConfigurationItemSection(IDictionary<string, XConfigurationItem> items) : base(items) { }

        /// <summary>Finds the named item; false when it is missing or not a T.</summary>
        public bool Find<T>(string itemName, out T configurationItem) where T : XConfigurationItem
        {
            XConfigurationItem item;
            TryGetValue(itemName, out item);
            configurationItem = item as T;
            return configurationItem != null;
        }
    }
}

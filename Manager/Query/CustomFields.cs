using System;
using System.Collections.Generic;
using System.Linq;

namespace Manager.Query
{
    public static class CustomFields
    {
        /// <summary>The default values of the custom fields of a type of object, by field key: a new object starts with them.</summary>
        public static Dictionary<Guid, string> GetDefaultCustomFields(ObjectStore objects, Guid fileId, Type type) =>
            objects.Get(fileId).OfType<Model.CustomField>().Where(x => x.Type == Serialization.GetGuidByType(type) && !string.IsNullOrEmpty(x.DefaultValue)).ToDictionary(x => x.Key, x => x.DefaultValue);
    }
}

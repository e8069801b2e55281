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

    public static class CustomFieldExtensions
    {
        /// <summary>An object's custom field values as those of a T (an account converted into another kind): each value under
        /// T's custom field of the same name; a value no such field takes is left behind.</summary>
        public static Dictionary<Guid, string> CopyCustomFields<T>(byte[] fileId, Dictionary<Guid, string> customFields) where T : Model.Object
        {
            if (customFields == null)
                return null;
            var fields = ApplicationData.Get(fileId).OfType<Model.CustomField>().ToArray();
            var values = fields.Where(x => x.Name != null && customFields.ContainsKey(x.Key)).GroupBy(x => x.Name).ToDictionary(x => x.Key, x => customFields[x.First().Key]);
            return fields.Where(x => x.Type == Serialization.GetGuidByType(typeof(T)) && x.Name != null && values.ContainsKey(x.Name)).ToDictionary(x => x.Key, x => values[x.Name]);
        }
    }
}

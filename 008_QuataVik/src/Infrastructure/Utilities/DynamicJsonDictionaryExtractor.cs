/*
 * Turns an object graph into nested string-keyed dictionaries by reflection. Each public,
 * non-indexed property becomes one entry. Value-type, string and interface-typed values are stored
 * as they are, and class-typed values recurse into a child dictionary. Arrays of value types or
 * strings are stored as they are, while arrays of reference types become sequences of child
 * dictionaries. The result has the same IDictionary<string, object> shape that
 * IAppConfig.SerializeToJsonDictionary returns.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace QuataVik.Infrastructure.Utilities;

public static class DynamicJsonDictionaryExtractor
{
    public static IDictionary<string, object> Serialize(object obj)
    {
        var result = new Dictionary<string, object>();
        foreach (var property in obj.GetType().GetProperties())
        {
            // Indexers are skipped because GetValue without index arguments cannot read them, and
            // properties without a public getter are skipped as well.
            if (property.GetGetMethod()?.IsPublic != true || property.GetIndexParameters().Length > 0)
            {
                continue;
            }

            if (property.PropertyType.IsArray)
            {
                if (property.PropertyType.GetElementType()!.IsValueType || property.PropertyType.GetElementType() == typeof(string))
                {
                    result.Add(property.Name, property.GetValue(obj)!);
                }
                else
                {
                    // The cast to object[] succeeds only for arrays of reference types; a null
                    // array value is stored as null.
                    var childs = (object[])property.GetValue(obj)!;
                    // Select is deferred, so the child objects are serialized only when the stored
                    // sequence is enumerated, not during this call.
                    result.Add(property.Name, childs?.Select(Serialize)!);
                }
            }
            else if (property.PropertyType.IsClass && property.PropertyType != typeof(string))
            {
                var child = property.GetValue(obj);
                // A null class-typed property becomes an empty dictionary rather than null, so
                // nested objects always appear as a dictionary.
                result.Add(property.Name, child is not null ? Serialize(child) : new Dictionary<string, object>());

            }
            else
            {
                // Enums, structs and interface-typed properties land here, because only class
                // types other than string take the recursive branch.
                result.Add(property.Name, property.GetValue(obj)!);
            }
        }

        return result;
    }
}

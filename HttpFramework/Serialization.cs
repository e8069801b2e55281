using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;

namespace HttpFramework
{
    public static class Serialization
    {
        public static string BytesToUrlString(byte[] bytes) =>
            System.Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        public static byte[] UrlStringToBytes(string value)
        {
            value = value.Replace('-', '+').Replace('_', '/');
            return System.Convert.FromBase64String(value + new string('=', (4 - value.Length % 4) % 4));
        }

        /// <summary>A new T whose public fields and properties take the posted values of the same names.</summary>
        public static T Parse<T>(this IFormCollection form) where T : new()
        {
            var o = new T();
            // Arrays of objects come as Name[i].Member (Name alone may carry their count).
            var nested = form.Keys.Where(x => x.IndexOf('[') > 0 && x.IndexOf("].", StringComparison.Ordinal) > 0).GroupBy(x => x.Substring(0, x.IndexOf('['))).ToArray();
            // Name alone, the count of an array of objects with no line posted, leaves the array unset.
            foreach (var key in form.Keys.Where(x => x.IndexOf('[') < 0 && !nested.Any(y => y.Key == x) && !(typeof(T).GetField(x)?.FieldType.GetElementType() is { IsClass: true } e && e != typeof(string))))
                SetMember(o, key, form[key]);
            foreach (var group in nested)
            {
                var field = typeof(T).GetField(group.Key, BindingFlags.Public | BindingFlags.Instance);
                if (field == null || !field.FieldType.IsArray)
                    continue;
                var items = group.Select(x => (Index: int.TryParse(x.Substring(x.IndexOf('[') + 1, x.IndexOf(']') - x.IndexOf('[') - 1), out var i) ? i : -1, Member: x.Substring(x.IndexOf("].", StringComparison.Ordinal) + 2), Key: x)).Where(x => x.Index >= 0 && x.Index < 10000).ToArray();
                var array = Array.CreateInstance(field.FieldType.GetElementType(), items.Length == 0 ? 0 : items.Max(x => x.Index) + 1);
                for (var i = 0; i < array.Length; i++)
                {
                    var item = Activator.CreateInstance(field.FieldType.GetElementType());
                    foreach (var x in items.Where(x => x.Index == i))
                        SetMember(item, x.Member, form[x.Key]);
                    array.SetValue(item, i);
                }
                field.SetValue(o, array);
            }
            return o;
        }

        /// <summary>Sets the public field or property of that name (the most derived one) from text: numbers in the
        /// culture given, else in the current one (the format the pages write them in; a page's address writes them invariant).</summary>
        public static bool SetMember(object o, string name, StringValues values, CultureInfo culture = null)
        {
            for (var type = o.GetType(); type != null; type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                var field = type.GetField(name, flags);
                if (field != null && !field.IsInitOnly)
                {
                    field.SetValue(o, Convert(values, field.FieldType, culture));
                    return true;
                }
                var property = type.GetProperty(name, flags);
                if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(o, Convert(values, property.PropertyType, culture));
                    return true;
                }
            }
            return false;
        }

        /// <summary>The value of that type the text gives; text that doesn't parse as it answers 400.</summary>
        public static object Convert(StringValues values, Type type, CultureInfo culture = null)
        {
            try
            {
                return ConvertValues(values, type, culture);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                throw new HttpResponseException(400, $"\"{values}\" is not a valid {(Nullable.GetUnderlyingType(type) ?? type).Name}.");
            }
        }

        static object ConvertValues(StringValues values, Type type, CultureInfo culture)
        {
            if (type == typeof(byte[]))
                return string.IsNullOrEmpty(values.LastOrDefault()) ? null : UrlStringToBytes(values.LastOrDefault());
            if (type.IsArray)
            {
                var itemType = type.GetElementType();
                var items = values.SelectMany(x => (x ?? "").Split(',')).Where(x => x != "").ToArray();
                var array = Array.CreateInstance(itemType, items.Length);
                for (var i = 0; i < items.Length; i++)
                    array.SetValue(ConvertOne(items[i], itemType, culture), i);
                return array;
            }
            // A checked box posts "true" next to its hidden "false": any "true" wins.
            if (type == typeof(bool) || type == typeof(bool?))
                return values.Count == 0 ? (type == typeof(bool) ? (object)false : null) : values.Any(x => string.Equals(x, "true", StringComparison.OrdinalIgnoreCase) || x == "on");
            return ConvertOne(values.LastOrDefault(), type, culture);
        }

        static object ConvertOne(string text, Type type, CultureInfo culture)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (string.IsNullOrEmpty(text))
                return underlying != null || !type.IsValueType ? (type == typeof(string) ? text : null) : Activator.CreateInstance(type);
            type = underlying ?? type;
            if (type == typeof(string))
                return text;
            if (type == typeof(Guid))
                return Guid.Parse(text);
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(bool))
                return text == "true" || text == "on";
            return System.Convert.ChangeType(text, type, culture ?? CultureInfo.CurrentCulture);
        }
    }
}

using System;

namespace Manager.Model
{
    /// <summary>Base of every stored object: its key in the business's store.</summary>
    public abstract class Object
    {
        public Guid Key;

        public static Guid GetGuidByType(Type type) => Serialization.GetGuidByType(type);

        /// <summary>Points every reference to oldKey (in this object's fields, its lines' fields and key
        /// arrays) at newKey instead; true when anything changed. The object's own Key stays.</summary>
        public bool Replace(Guid oldKey, Guid newKey) => Replace(this, oldKey, newKey, true);

        static bool Replace(object o, Guid oldKey, Guid newKey, bool top)
        {
            var changed = false;
            foreach (var field in o.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                if (top && field.Name == nameof(Key))
                    continue;
                var value = field.GetValue(o);
                if (value is Guid g && g == oldKey)
                {
                    field.SetValue(o, newKey);
                    changed = true;
                }
                else if (value is Guid[] keys)
                {
                    for (var i = 0; i < keys.Length; i++)
                        if (keys[i] == oldKey)
                        {
                            keys[i] = newKey;
                            changed = true;
                        }
                }
                else if (value is System.Array items && field.FieldType.GetElementType().IsClass && field.FieldType.GetElementType() != typeof(string))
                {
                    foreach (var item in items)
                        if (item != null)
                            changed |= Replace(item, oldKey, newKey, false);
                }
            }
            return changed;
        }
    }
}

using System;

namespace Manager.Model.Attributes
{
    /// <summary>The field holds the key of an object of this type (a form built from its model offers those objects).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReferencesAttribute : Attribute
    {
        public readonly Type Type;

        public ReferencesAttribute(Type type) { Type = type; }
    }
}

using System;

namespace Manager.Model.Attributes
{
    /// <summary>Script run in the form's view model when the Target field changes (not while the stored values load).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class SubscriptionAttribute : Attribute
    {
        public string Target;
        public string Function;
    }

    /// <summary>A computed field Name of the form's view model; Function is the body returning its value, Index orders them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ComputedObservableAttribute : Attribute
    {
        public string Name;
        public string Function;
        public int Index;
    }
}

using System;

namespace NakedObjects
{
    /// <summary>The column is among those a naked table shows by default.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DefaultAttribute : Attribute
    {
    }

    /// <summary>The column's values stand in its middle.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CenterAttribute : Attribute
    {
    }

    /// <summary>The column is as narrow as its values.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MinWidthAttribute : Attribute
    {
    }
}

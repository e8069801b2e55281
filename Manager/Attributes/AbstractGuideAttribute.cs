using System;

namespace Manager.Attributes
{
    /// <summary>A mark that puts text into the guides: what the attribute writes for the member it stands on.</summary>
    public abstract class AbstractGuideAttribute : Attribute
    {
        public abstract string GetText(object owner);
    }
}

using System;

namespace Manager.Model
{
    /// <summary>Base of every stored object: its key in the business's store.</summary>
    public abstract class Object
    {
        public Guid Key;
    }
}

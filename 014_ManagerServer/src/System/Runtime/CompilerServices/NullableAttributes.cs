/*
 * Declares two internal attribute classes that record nullable annotation flags as bytes. Both are
 * marked Embedded, allow one use per target, and are not inherited.
 */
#pragma warning disable
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    [Microsoft.CodeAnalysis.Embedded]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// The single flag byte passed to the constructor, stored as given.
        /// </summary>
        public byte Flag { get; }
        public NullableContextAttribute(byte value)
        {
            Flag = value;
        }
    }

    
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    [Microsoft.CodeAnalysis.Embedded]
    internal sealed class NullableAttribute : Attribute
    {
        public byte[] NullableFlags { get; }
        public NullableAttribute(byte value)
        {
            // Wraps the single value in a one-element array, so NullableFlags is an array
            // whichever constructor is used.
            NullableFlags = new byte[] { value };
        }
        
        public NullableAttribute(byte[] value)
        {
            // Keeps the given array reference, so a null argument leaves NullableFlags null.
            NullableFlags = value;
        }
    }
}
#pragma warning restore

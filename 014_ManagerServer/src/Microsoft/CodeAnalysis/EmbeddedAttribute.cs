/*
 * Declares an empty, sealed marker attribute, which is applied to the nullable attribute classes.
 */
namespace Microsoft.CodeAnalysis
{
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        sealed class EmbeddedAttribute : global::System.Attribute
        {
        }
}

/*
 * Marker attribute with no data that can be put once on a class, struct, delegate, enum or
 * interface.
 */
namespace Microsoft.CodeAnalysis
{
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Delegate | System.AttributeTargets.Enum | System.AttributeTargets.Interface, AllowMultiple = false)]
    internal sealed class EmbeddedAttribute : System.Attribute
    {
        public EmbeddedAttribute()
        { }
    }
}

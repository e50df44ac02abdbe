/*
 * Declares a data-free marker attribute in the System.Runtime.CompilerServices namespace, itself
 * tagged with the Embedded marker above.
 */
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Allowed once per target; Inherited = false keeps it from passing to derived classes or
    /// overriding members.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class 
        | AttributeTargets.Constructor
        | AttributeTargets.Event
        | AttributeTargets.Field
        | AttributeTargets.Method
        | AttributeTargets.Module
        | AttributeTargets.Parameter
        | AttributeTargets.Property,
        AllowMultiple = false,
        Inherited = false)]
    [Microsoft.CodeAnalysis.Embedded]
    internal sealed class IsReadOnlyAttribute : Attribute
    {
        public IsReadOnlyAttribute()
        {
        }
    }
}

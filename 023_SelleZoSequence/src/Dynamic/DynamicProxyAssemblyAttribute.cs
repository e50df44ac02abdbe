using System;

namespace SelleZo.Sequence.Dynamic
{
    /// <summary>
    /// Defines an attribute to describe a dynamic proxy assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
    // ReSharper disable once InconsistentNaming
    public sealed class DynamicProxyAssemblyAttribute : Attribute
    {
    }
}

using System;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Marks a control that has a Lightweight render mode; others render Classic.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class LightweightRenderingAttribute : Attribute
    {
    }
}

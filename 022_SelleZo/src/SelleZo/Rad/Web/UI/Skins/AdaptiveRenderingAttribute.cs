using System;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Marks a control that also renders in Mobile mode; RenderMode.Auto resolves to Mobile for
    /// mobile browsers only on such controls.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class AdaptiveRenderingAttribute : Attribute
    {
    }
}

using System;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// A stylesheet resource a control needs in the given render mode, found in the assembly of
    /// ResourceType.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequiredCssAttribute : Attribute
    {
        public RequiredCssAttribute(string resourceName, RenderMode renderMode, Type resourceType)
        {
            ResourceName = resourceName;
            RenderMode = renderMode;
            ResourceType = resourceType;
        }

        public string ResourceName { get; private set; }

        public RenderMode RenderMode { get; private set; }

        public Type ResourceType { get; private set; }
    }
}

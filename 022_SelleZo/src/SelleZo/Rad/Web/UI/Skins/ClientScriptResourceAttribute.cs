using System;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Names the client component type of a control and the embedded script that defines it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class ClientScriptResourceAttribute : Attribute
    {
        public ClientScriptResourceAttribute(string componentType, string resourcePath)
        {
            ComponentType = componentType;
            ResourcePath = resourcePath;
        }

        public string ComponentType { get; private set; }

        public string ResourcePath { get; private set; }
    }
}

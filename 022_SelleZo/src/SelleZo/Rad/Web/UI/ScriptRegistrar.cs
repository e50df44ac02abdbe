using System;
using System.Collections.Generic;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The client scripts a control type needs, from its ClientScriptResource attributes.
    /// </summary>
    public static class ScriptRegistrar
    {
        /// <summary>One reference per script resource of the type; none for a null type.</summary>
        public static IEnumerable<ScriptReference> GetScriptReferences(Type controlType)
        {
            List<ScriptReference> references = new List<ScriptReference>();
            if (controlType == null)
            {
                return references;
            }
            foreach (ClientScriptResourceAttribute attribute in controlType.GetCustomAttributes(typeof(ClientScriptResourceAttribute), true))
            {
                references.Add(new ScriptReference(attribute.ResourcePath, controlType.Assembly.FullName));
            }
            return references;
        }
    }
}

/*
 * Hides six Rad control properties from the designer's property grid by swapping each descriptor
 * for a non-browsable copy under the same key.
 */
using System.Collections;
using System.ComponentModel;

namespace SelleZo.Rad.Web.Design.Adapters
{
    internal sealed class RadControlDesignerAdapterHelper
    {
        internal static void FilterProperties(IDictionary properties)
        {
            HideProperty("EnableEmbeddedBaseStylesheet", properties);
            HideProperty("EnableEmbeddedScripts", properties);
            HideProperty("EnableEmbeddedSkins", properties);
            HideProperty("EnableTheming", properties);
            HideProperty("EnableAjaxSkinRendering", properties);
            HideProperty("Skin", properties);
        }

        internal static void HideProperty(string propertyName, IDictionary properties)
        {
            // A name with no entry yields null and is skipped, so controls lacking one of these
            // properties are unaffected.
            PropertyDescriptor descriptor = (PropertyDescriptor)properties[propertyName];

            if (descriptor != null)
            {
                // The copy keeps the original descriptor with BrowsableAttribute(false) added.
                properties[propertyName] = TypeDescriptor.CreateProperty(descriptor.ComponentType, descriptor, new BrowsableAttribute(false));
            }
        }
    }
}

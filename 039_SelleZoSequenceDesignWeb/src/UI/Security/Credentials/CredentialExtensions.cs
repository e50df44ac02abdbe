/*
 * Extension methods that find and create the web designer for a credential or a credential type.
 * Both read the DesignerAttribute entries that TypeDescriptor reports, instantiate the designer
 * and hand it the service provider. GetDesigner also initializes the designer with the credential,
 * while GetDesignerWidth only asks the new instance for its width.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Drawing.Design;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.Security.Credentials
{
    public static class CredentialExtensions
    {
        public static IWebDesigner GetDesigner(this ICredential Credential, IServiceProvider serviceProvider)
        {
            IWebDesigner designerInstance = null;
            Type designerType = null;
            // Only attributes whose base type resolves to something assignable to IWebDesigner
            // count, and when several match, the last one wins. An unresolvable base type name
            // gives null, which IsAssignableFrom rejects.
            foreach (DesignerAttribute item in TypeDescriptor.GetAttributes(Credential).OfType<DesignerAttribute>())
            {
                if (typeof(IWebDesigner).IsAssignableFrom(Type.GetType(item.DesignerBaseTypeName)))
                    designerType = Type.GetType(item.DesignerTypeName);
            }
            if (designerType != null)
            {
                // Activator.CreateInstance needs a public parameterless constructor on the
                // designer type.
                designerInstance = (IWebDesigner)Activator.CreateInstance(designerType);
                if (designerInstance != null)
                {
                    ICredentialDesigner credentialDesigner = designerInstance as ICredentialDesigner;
                    if (credentialDesigner != null)
                    {
                        // The provider is set before Initialize so the designer can already reach
                        // services, such as the control loader, once it holds the credential.
                        credentialDesigner.SetProvider(serviceProvider);
                    }
                    designerInstance.Initialize(Credential);
                    return designerInstance;
                }
            }
            return null;
        }

        public static Unit GetDesignerWidth(this Type type, IServiceProvider serviceProvider)
        {
            IWebDesigner designerInstance = null;
            Type designerType = null;
            foreach (DesignerAttribute item in TypeDescriptor.GetAttributes(type).OfType<DesignerAttribute>())
            {
                if (typeof(IWebDesigner).IsAssignableFrom(Type.GetType(item.DesignerBaseTypeName)))
                    designerType = Type.GetType(item.DesignerTypeName);
            }
            if (designerType != null)
            {
                designerInstance = (IWebDesigner)Activator.CreateInstance(designerType);
                if (designerInstance != null)
                {
                    ICredentialDesigner credentialDesigner = designerInstance as ICredentialDesigner;
                    if (credentialDesigner != null)
                    {
                        credentialDesigner.SetProvider(serviceProvider);
                    }

                    // The width comes from ICredentialDesigner.Width, which CredentialDesigner
                    // forwards to its protected Width; when no designer attribute matches, zero
                    // pixels are returned below.
                    return ((ICredentialDesigner)designerInstance).Width;
                }
            }
            return Unit.Pixel(0);
        }

        public static Unit GetDesignerWidth(this ICredential Credential, IServiceProvider serviceProvider)
        {
            return GetDesignerWidth(Credential.GetType(), serviceProvider);
        }
    }
}

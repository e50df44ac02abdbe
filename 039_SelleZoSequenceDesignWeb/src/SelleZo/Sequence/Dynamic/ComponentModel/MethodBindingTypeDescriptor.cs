/*
 * Builds the property list for a method binding from the capabilities of a service proxy rather
 * than from the binding's own properties. The editor must also be an IMethodBindingEditor: its
 * factory creates a proxy for its service name, and the proxy's settings decide which security and
 * call options appear. Apart from Name, which comes from the default descriptor, those options are
 * read and written through properties of the editor object itself, found by reflection on its
 * runtime type. A binding extension on the proxy can append further descriptors built for the
 * parent of the editor's root binding.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

using SelleZo.Sequence.ServiceModel;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Design;
using SelleZo.Sequence.Design.Web.UI.Editors;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
    /// <summary>
    /// Derives from CustomTypeDescriptor directly rather than the generic binding base, so it holds
    /// no reference to the binding instance.
    /// </summary>
    class MethodBindingTypeDescriptor : CustomTypeDescriptor
    {
        IBindingEditor editor;

        internal MethodBindingTypeDescriptor(IBindingEditor editor, ICustomTypeDescriptor parent)
            : base(parent)
        {
            this.editor = editor;
        }

        internal IBindingEditor Editor
        {
            get { return this.editor; }
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return this.GetProperties(null);
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            IMethodBindingEditor methodBindingEditor = this.editor as IMethodBindingEditor;
            // Without a method editor, or later without a proxy, there is nothing to describe, so
            // an empty collection is returned.
            if (methodBindingEditor == null)
            {
                return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
            }

            // CreateProxy is called again on every GetProperties call, so each property query goes
            // through the factory.
            DynamicProxy proxy = methodBindingEditor.Factory.CreateProxy(methodBindingEditor.ServiceName);

            if (proxy == null)
            {
                return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
            }

            // Name is the only property taken from the default descriptor; it is relabelled
            // "(Name)" and grouped under General.
            var nameDesc =
                new TypeBindingPropertyDescriptor(
                    base.GetProperties(attributes)
                        .OfType<PropertyDescriptor>()
                        .FirstOrDefault(p => p.Name == "Name"),
                    new Attribute[]
                    {
                        new DisplayNameAttribute("(Name)"),
                        new CategoryAttribute("General")
                    });

            List<PropertyDescriptor> descriptors = new List<PropertyDescriptor>();
            descriptors.Add(nameDesc);

            var settings = proxy.Settings;

            // Each supported capability adds its editors, and the list keeps this order: Name,
            // credential fields, authentication, one-way, then extension properties.
            if (settings.SupportsImpersonation)
            {
                // Looked up by name on the concrete editor type, so that type must expose a public
                // CredentialType property; the same holds for CredentialName, AuthenticationType
                // and IsOneWay below.
                PropertyDescriptor credentialTypeDesc =
                    new MethodBindingEditorPropertyDescriptor(
                        this.editor.GetType().GetProperty("CredentialType"),
                        new Attribute[]
                        {
                            new CategoryAttribute("Security"),
                            new DisplayNameAttribute("Credential Type"),
                            new RefreshPropertiesAttribute(RefreshProperties.Repaint),
                            BasicUIBrowsableAttribute.Yes
                        });
                PropertyDescriptor credentialNameDesc =
                    new MethodBindingEditorPropertyDescriptor(
                        this.editor.GetType().GetProperty("CredentialName"),
                        new Attribute[]
                        {
                            new CategoryAttribute("Security"),
                            new DisplayNameAttribute("Credential Name"),
                            new EditorAttribute(typeof(CredentialWebUITypeEditor), typeof(IWebUITypeEditor)),
                            new RefreshPropertiesAttribute(RefreshProperties.Repaint),
                            BasicUIBrowsableAttribute.Yes
                        });

                descriptors.Add(credentialTypeDesc);
                descriptors.Add(credentialNameDesc);
            }

            if (settings.SupportsAuthentication)
            {
                PropertyDescriptor authenticationTypeDesc =
                    new MethodBindingEditorPropertyDescriptor(
                        this.editor.GetType().GetProperty("AuthenticationType"),
                        new Attribute[]
                        {
                            new CategoryAttribute("Security"),
                            new DisplayNameAttribute("Authentication Type"),
                            new EditorAttribute(typeof(AuthenticationTypeWebUITypeEditor), typeof(IWebUITypeEditor)),
                            BasicUIBrowsableAttribute.Yes
                        });

                descriptors.Add(authenticationTypeDesc);
            }

            if (settings.SupportsOneWayMethod)
            {
                PropertyDescriptor isOneWayDesc =
                    new MethodBindingEditorPropertyDescriptor(
                        this.editor.GetType().GetProperty("IsOneWay"),
                        new Attribute[]
                        {
                            new CategoryAttribute("General"),
                            new DisplayNameAttribute("IsOneWay"),
                        });

                descriptors.Add(isOneWayDesc);
            }

            // Only the first BindingExtension among the proxy's extensions is consulted.
            var supportsDynamicProxyExtensions = proxy.Extensions.OfType<BindingExtension>().FirstOrDefault();
            if (supportsDynamicProxyExtensions != null)
            {
                // The parent of the editor's root binding is cast to TypeTypeBinding, so it has to
                // be one; a null descriptor from the extension adds nothing.
                var additionalProperties = supportsDynamicProxyExtensions.GetBindingTypeDescriptor((TypeTypeBinding)editor.RootBinding.Parent);
                if (additionalProperties != null)
                {
                    foreach (PropertyDescriptor pd in additionalProperties.GetProperties())
                    {
                        descriptors.Add(pd);
                    }
                }
            }

            return new PropertyDescriptorCollection(descriptors.ToArray());
        }
    }
}

/*
 * Adjusts how the consumer activity's properties appear in the designer's property grid. The
 * provider builds on the provider registered for Activity and wraps each descriptor it returns in
 * AzureServiceBusConsumerActivityTypeDescriptor. That descriptor lets its base fill the property
 * list first. It then gives FactoryName and BindingsXml a web editor and basic-UI visibility, with
 * a localized display name for FactoryName, and hides CredentialName and CredentialType. Each
 * replacement is a pass-through descriptor that changes only attributes; reading, writing,
 * resetting and serializing still go to the original descriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.AzureServiceBus.Activities;
using SelleZo.Sequence.AzureServiceBus.Utility;
using SelleZo.Sequence.ComponentModel;
using System.Linq;
using System.Runtime.Remoting.Lifetime;
using SelleZo.Sequence.Conditions;
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.AzureServiceBus.ComponentModel
{
    internal sealed class AzureServiceBusConsumerActivityTypeDescriptionProvider : TypeDescriptionProvider
    {
        /// <summary>
        /// Built on the provider registered for Activity, so the base descriptor, and everything
        /// not replaced here, comes from that provider.
        /// </summary>
        public AzureServiceBusConsumerActivityTypeDescriptionProvider() : base(TypeDescriptor.GetProvider(typeof(Activity)))
        {
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            // A new descriptor is created on every call, wrapping the parent's descriptor for the
            // same type and instance.
            return new AzureServiceBusConsumerActivityTypeDescriptor(objectType, base.GetTypeDescriptor(objectType, instance));
        }
    }

    internal class AzureServiceBusConsumerActivityTypeDescriptor : DefaultOperationActivityTypeDescriptor<AzureServiceBusConsumerActivity>
    {
        public AzureServiceBusConsumerActivityTypeDescriptor(Type objectType, ICustomTypeDescriptor parent)
            : base(objectType, parent)
        {
        }


        protected override void SetProperties(PropertyDescriptorCollection properties, List<PropertyDescriptor> list)
        {
            Guard.ArgumentNotNull("properties", properties);
            Guard.ArgumentNotNull("list", list);

            // The base fills the list first. The loop then replaces entries in place by index, so
            // the count and order of properties stay as the base left them.
            base.SetProperties(properties, list);

            for (int index = 0; index < list.Count; index++)
            {
                PropertyDescriptor property = list[index];

                if (property.Name == "FactoryName")
                {
                    // The PropertyDescriptor(MemberDescriptor, Attribute[]) constructor combines
                    // the original's attributes with these, and a new attribute replaces an
                    // existing one of the same kind.
                    list[index] = new AzureServiceBusConsumerActivityPropertyDescriptor(  property,
                        new EditorAttribute("SelleZo.Sequence.AzureServiceBus.Design.Web.UI.Editors.AzureServiceBusConsumerWebUITypeEditor, SelleZo.Sequence.AzureServiceBus.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
                            typeof(IWebUITypeEditor)), new RsDisplayNameAttribute("CmAzureServiceBusConsumerActivityFactoryName"), BasicUIBrowsableAttribute.Yes);
                }
                else if (property.Name == "BindingsXml")
                {
                    list[index] = new AzureServiceBusConsumerActivityPropertyDescriptor(  property,
                        new EditorAttribute("SelleZo.Sequence.Design.Web.UI.Editors.DynamicMethodActivityBindingsXmlWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
                            typeof(IWebUITypeEditor)), BasicUIBrowsableAttribute.Yes);
                }
                else if (property.Name == "CredentialName" || property.Name == "CredentialType")
                {
                    // Hiding changes only what the grid shows; the values are still read and
                    // written through the original descriptor.
                    list[index] = new AzureServiceBusConsumerActivityPropertyDescriptor(  property,
                        new BrowsableAttribute(false));
                }
            }
        }

        private class AzureServiceBusConsumerActivityPropertyDescriptor : PropertyDescriptor
        {
            /// <summary>
            /// The original descriptor. Every value operation, and the type and design-time
            /// queries, are forwarded to it.
            /// </summary>
            private PropertyDescriptor owner;

            internal AzureServiceBusConsumerActivityPropertyDescriptor(PropertyDescriptor owner, params Attribute[] attributes)
                : base(owner, attributes)
            {
                this.owner = owner;
            }

            public override bool DesignTimeOnly
            {
                get { return owner.DesignTimeOnly; }
            }

            public override bool IsReadOnly
            {
                get
                {
                    // A ReadOnlyAttribute among the combined attributes wins; without one, the
                    // original descriptor's answer is used.
                    var ro = this.Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
                    return ro != null ? ro.IsReadOnly : owner.IsReadOnly;
                }
            }

            public override Type ComponentType
            {
                get { return owner.ComponentType; }
            }

            public override Type PropertyType
            {
                get { return owner.PropertyType; }
            }

            public override object GetValue(object component)
            {
                return owner.GetValue(component);
            }

            public override bool CanResetValue(object component)
            {
                return owner.CanResetValue(component);
            }

            public override void ResetValue(object component)
            {
                owner.ResetValue(component);
            }

            public override void SetValue(object component, object value)
            {
                owner.SetValue(component, value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return owner.ShouldSerializeValue(component);
            }
        }
    }
}

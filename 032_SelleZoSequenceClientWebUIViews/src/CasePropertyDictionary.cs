/*
 * Presents a list of case properties as the read-only properties of a single object, so that
 * component-model tooling and data binding can read each one by name. The constructor wraps each
 * CaseProperty in a nested descriptor and freezes them into one collection. The indexer and the
 * ICustomTypeDescriptor members both read from that collection. Each descriptor returns its
 * CaseProperty's stored value whatever component is passed, and writes to it are ignored.
 */
namespace SelleZo.Sequence.Client.Web.UI.Views
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using SelleZo.Sequence.Client.Models;

    public sealed class CasePropertyDictionary : ICustomTypeDescriptor
    {
        private PropertyDescriptorCollection properties;

        /// <summary>
        /// A null sequence is accepted and yields an empty collection, so lookups then return null.
        /// </summary>
        internal CasePropertyDictionary(IEnumerable<CaseProperty> properties)
        {
            var caseProperties = new List<PropertyDescriptor>();

            if (properties != null)
            {
                foreach (var property in properties)
                {
                    caseProperties.Add(new CasePropertyDescriptor(property));
                }
            }

            // Built once here and never changed afterwards, so later changes to the source
            // sequence are not seen.
            this.properties = new PropertyDescriptorCollection(caseProperties.ToArray());
        }

        public object this[string propertyName]
        {
            get
            {
                // Name matching ignores case, so "status" finds a property named "Status"; an
                // unknown name returns null rather than throwing.
                var property = properties.Find(propertyName, true);

                // A null component is passed because the descriptor ignores it and returns its own
                // stored value.
                if (property != null) { return property.GetValue(null); }

                return null;
            }
        }

        internal PropertyDescriptorCollection GetProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(null);
        }

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            return new AttributeCollection();
        }

        /// <summary>
        /// Only attributes, component name, properties and property owner are answered; the other
        /// descriptor members throw NotSupportedException.
        /// </summary>
        string ICustomTypeDescriptor.GetClassName()
        {
            throw new NotSupportedException();
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            return GetType().FullName;
        }

        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            throw new NotSupportedException();
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            throw new NotSupportedException();
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            throw new NotSupportedException();
        }

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            throw new NotSupportedException();
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            throw new NotSupportedException();
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The attribute filter is ignored, so every caller gets the same full collection.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            return properties;
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(null);
        }

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        private class CasePropertyDescriptor : PropertyDescriptor
        {
            private CaseProperty property;

            /// <summary>
            /// The CaseProperty name becomes the descriptor name, which is the key used by Find and
            /// by binding, and no attributes are attached.
            /// </summary>
            internal CasePropertyDescriptor(CaseProperty property)
                : base(property.Name, null)
            {
                this.property = property;
            }

            public override Type ComponentType => typeof(CasePropertyDictionary);

            public override Type PropertyType => property.Type;

            public override bool IsReadOnly => true;

            /// <summary>
            /// The alias is only what is shown to users; lookups still go by Name.
            /// </summary>
            public override string DisplayName => property.Alias;

            public override object GetValue(object component)
            {
                return property.Value;
            }

            public override void SetValue(object component, object value)
            {
                // NOOP
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override void ResetValue(object component)
            {
                // NOOP
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}

/*
 * Models an entity type as abstract metadata: its name, container, CLR types, data source, member
 * lists and associations, plus lookup of a member by name. It also exposes that metadata to
 * System.ComponentModel through ICustomTypeDescriptor. Consumers that query the descriptor get one
 * EntityPropertyDescriptor for each entry in Members. That collection is built on the first
 * request and cached per instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Modeling
{
	[DebuggerDisplay("Name={Name}")]
	public abstract class EntityType : ICustomTypeDescriptor
	{
        public abstract EntityName Name { get; }
        public abstract EntityContainer Container { get; }
        public abstract Type ClrType { get; }
        public abstract Type ClrElementType { get; }
        public abstract EntityDataSource DataSource { get; }
        public abstract bool IsDataTable { get; }
        public abstract ReadOnlyCollection<EntityProperty> Members { get; }
        public abstract EntityProperty DisplayMember { get; }
        public abstract ReadOnlyCollection<EntityProperty> PersistentMembers { get; }
        public abstract ReadOnlyCollection<EntityProperty> KeyMembers { get; }
        public abstract ReadOnlyCollection<EntityProperty> SystemMembers { get; }
        public abstract ReadOnlyCollection<EntityAssociation> Associations { get; }

        public abstract EntityProperty GetMember(string name);

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Reports no class-level attributes for the entity type to descriptor consumers.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            return new AttributeCollection(null);
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            throw new NotImplementedException();
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            return this.Name.LocalName;
        }

        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            throw new NotImplementedException();
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            throw new NotImplementedException();
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            throw new NotImplementedException();
        }

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            throw new NotImplementedException();
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            throw new NotImplementedException();
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lazily built cache shared by both GetProperties overloads; it stays null until the first
        /// call and is never rebuilt afterwards.
        /// </summary>
        private PropertyDescriptorCollection properties;

        /// <summary>
        /// The attributes filter is not applied, so every call returns the same cached collection
        /// whatever argument is passed.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            // Double-checked locking: the outer test skips the lock once the cache exists, and the
            // inner test stops a thread that was waiting on the lock from building it a second
            // time.
            if (properties == null)
            {
                lock (this)
                {
                    if (properties == null)
                    {
                        var list = new List<EntityPropertyDescriptor>();

                        // Descriptors follow the order of Members at the time of the first call,
                        // and that snapshot is what all later calls return.
                        foreach (var i in Members)
                            list.Add(new EntityPropertyDescriptor(i));

                        properties = new PropertyDescriptorCollection(list.ToArray());
                    }
                }
            }

            return properties;
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            // Forwards with a null filter, so both overloads share the one cache.
            return ((ICustomTypeDescriptor)this).GetProperties(null);
        }

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            // The entity type itself is reported as the owner of every descriptor's values.
            return this;
        }

        #endregion
    }
}

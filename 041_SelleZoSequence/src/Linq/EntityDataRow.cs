/*
 * Holds one entity's field values in a name-keyed dictionary, optionally bound to an EntityType
 * that checks names and supplies default values and CLR types. Reads go through Field, which
 * returns a stored value or the member's type default. Writes go through SetField, which skips
 * unchanged values and raises PropertyChanging before and PropertyChanged after each stored scalar
 * change. Assigning an association object also copies its related key and display values into this
 * row's own fields. The ICustomTypeDescriptor members hand property discovery to the entity type,
 * and a nested debugger view lists the stored entries with their declared types.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;

namespace SelleZo.Sequence.Linq
{
    [Serializable, DebuggerTypeProxy(typeof(EntityDataRow.EntityDataRowDebugView))]
    [EntityDataRowCustomMemberProvider]
    class EntityDataRow : IDataRow, ICloneable, ICustomTypeDescriptor, INotifyPropertyChanging, INotifyPropertyChanged
    {
        #region Internal types

        /// <summary>
        /// The debugger builds this from the row. It reads the row's private dictionary directly,
        /// so it shows exactly what is stored and not the defaults Field would fill in.
        /// </summary>
        internal sealed class EntityDataRowDebugView
        {
            #region Fields

            private EntityDataRow row;

            #endregion

            #region Constructor

            public EntityDataRowDebugView(EntityDataRow row)
            {
                this.row = row;
            }

            #endregion

            #region Implementation

            [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
            public KeyValuePair[] Items
            {
                get
                {
                    var items = row.values;

                    // The dictionary is null when a public constructor was given null, so the view
                    // returns an empty array instead of throwing.
                    if (items != null)
                    {
                        // Copies the entries in the dictionary's enumeration order, and RootHidden
                        // on Items makes each element appear directly under the row.
                        var keyValuePairs = new KeyValuePair[items.Count];
                        var i = 0;
                        foreach (var item in items)
                        {
                            keyValuePairs[i] = new KeyValuePair(item.Key, item.Value, row.entityType);
                            ++i;
                        }

                        return keyValuePairs;
                    }

                    return new KeyValuePair[0];
                }
            }

            #endregion

            [DebuggerDisplay("{Value}", Name = "[{Name}]", Type = "{Type}")]
            internal class KeyValuePair
            {
                #region Fields

                private EntityType entityType;
                private string name;
                private object value;

                #endregion

                #region Constructor

                public KeyValuePair(string name, object value, EntityType entityType)
                {
                    this.value = value;
                    this.name = name;
                    this.entityType = entityType;
                }

                #endregion

                #region Implementation

                public string Name
                {
                    get { return name; }
                }

                public object Value
                {
                    get { return value; }
                }

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                public string Type
                {
                    get
                    {
                        // Prefers the declared CLR type of the matching member and falls back to
                        // the value's runtime type. For example, a member declared as nullable int
                        // holding 5 shows the declared type, while an untyped row holding 5 shows
                        // Int32.
                        Type type = null;

                        if (entityType != null)
                        {
                            EntityProperty member = entityType.GetMember(name);
                            if (member != null)
                            {
                                type = member.ClrType;
                            }
                        }

                        if (type == null && value != null)
                        {
                            type = value.GetType();
                        }

                        if (type != null)
                        {

                            return "object(" + TypeUtil.GetTypeFriendlyName(type) + ")";
                        }

                        // Reached when there is no matching member and the value is null, so the
                        // type column stays blank.
                        return string.Empty;
                    }
                }

                #endregion
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Not serialized, so a deserialized row keeps only the name and values. Its EntityType
        /// stays null until the EntityType property is set again, and until then no name checks or
        /// type defaults apply.
        /// </summary>
        [NonSerialized]
        private EntityType entityType;
        /// <summary>
        /// Kept apart from entityType so the name survives serialization, and so rows built from a
        /// bare name still report one.
        /// </summary>
        private string entityTypeName;
        /// <summary>
        /// Lookups follow whatever comparer the dictionary was created with, which is
        /// OrdinalIgnoreCase only when the row creates its own dictionary.
        /// </summary>
        private IDictionary<string, object> values;

        #endregion

        #region Constructors

        public EntityDataRow() : this(EntityTypeScope.Current)
        {
        }

        /// <summary>
        /// Stores the caller's dictionary reference as is, so later changes made through either
        /// reference are shared.
        /// </summary>
        public EntityDataRow(EntityType entityType, IDictionary<string, object> values)
        {
            this.entityType = entityType;
            if (entityType != null)
            {
                this.entityTypeName = entityType.Name.LocalName;
            }
            this.values = values;
        }
        public EntityDataRow(string entityTypeName, IDictionary<string, object> values)
        {
            this.entityTypeName = entityTypeName;
            this.values = values;
        }

        /// <summary>
        /// This constructor, also reached from the parameterless one, is the only one that creates
        /// the dictionary, and that dictionary ignores case in names.
        /// </summary>
        internal EntityDataRow(EntityType entityType)
        {
            this.entityType = entityType;
            if (entityType != null)
            {
                this.entityTypeName = entityType.Name.LocalName;
            }
            this.values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Uses the same checks and defaults as Field and SetField, so an unknown name throws
        /// ArgumentOutOfRangeException whenever an entity type is set.
        /// </summary>
        public object this[string property]
        {
            [EntityPropertyExpressionNormalizer]
            get { return this.Field(property); }
            set { this.SetField(property, value); }
        }


        internal EntityType EntityType
        {
            get { return this.entityType; }
            // Assigning null clears the type but leaves the previous name in place.
            set
            {
                this.entityType = value;
                if (value != null)
                {
                    this.entityTypeName = value.Name.LocalName;
                }
            }
        }

        internal string EntityTypeName
        {
            get { return this.entityTypeName; }
        }

        internal IDictionary<string, object> Values
        {
            get { return this.values; }
        }

        [EntityPropertyExpressionNormalizer]
        public object Field(string property)
        {
            // When a type is bound, a name it does not know throws. With no type, any name is
            // accepted and an absent one yields null.
            EntityProperty member = null;
            if (this.EntityType != null)
            {
                member = this.EntityType.GetMember(property);
                if (member == null)
                {
                    throw new ArgumentOutOfRangeException("property");
                }
            }

            object value;
            // A stored value wins, even a stored null. Otherwise a typed scalar member yields its
            // CLR default, for example 0 for an absent int member, while association members yield
            // null.
            if (this.TryGetPropertyValue(property, out value))
            {
                return value;
            }
            else if (member != null && !member.IsAssociation)
            {
                return TypeUtil.GetDefaultValue(member.ClrType);
            }

            return null;
        }

        /// <summary>
        /// Skips the entity type check and the type defaults. An absent name gives default(T), and
        /// a stored value is cast directly, so a stored value of another type makes the cast throw.
        /// </summary>
        public T Field<T>(string property)
        {
            object value;
            if (this.TryGetPropertyValue(property, out value))
            {
                return (T)value;
            }

            return default(T);
        }

        public void SetField(string property, object value)
        {
            EntityProperty member = null;
            if (this.EntityType != null)
            {
                member = this.EntityType.GetMember(property);
                if (member == null)
                {
                    throw new ArgumentOutOfRangeException("property");
                }
            }

            // The assigned value is an object of the related entity, and its values are read into
            // this row's own key and display fields.
            if (member != null && member.IsAssociation)
            {
                EntityAssociation association = member.Association;
                if (association.IsForeignKey)
                {
                    // KeyMembers and RelatedKeyMembers are paired by index: local key i receives
                    // related key i read from the assigned object, or its own type default when
                    // the object is null. Each write goes through SetField, so those key fields
                    // raise change events.
                    for (int i = 0; i < association.KeyMembers.Count; i++)
                    {
                        if (value == null)
                        {
                            this.SetField(association.KeyMembers[i].Name, TypeUtil.GetDefaultValue(association.KeyMembers[i].ClrType));
                        }
                        else
                        {
                            this.SetField(association.KeyMembers[i].Name, association.RelatedKeyMembers[i].ClrMember.GetValue(value));
                        }
                    }
                }

                // Both ends must be known before the display text is copied, and on null the local
                // display field gets the related member type's default.
                if (association.DisplayMember != null && association.RelatedDisplayMember != null)
                {
                    if (value == null)
                    {
                        this.SetField(association.DisplayMember.Name, TypeUtil.GetDefaultValue(association.RelatedDisplayMember.ClrType));
                    }
                    else
                    {
                        this.SetField(association.DisplayMember.Name, association.RelatedDisplayMember.ClrMember.GetValue(value));
                    }
                }

                // The association object itself is stored without an equality check and without
                // change events for the association name.
                this.values[property] = value;
                return;
            }

            object currentValue;
            // An absent entry counts as the type default, so writing the default to an unset field
            // does nothing: setting an absent int member to 0 stores nothing and raises no events.
            if (!this.TryGetPropertyValue(property, out currentValue))
            {
                currentValue = member != null ? TypeUtil.GetDefaultValue(member.ClrType) : null;
            }

            // object.Equals compares boxed values by value, so writing 5 over a stored 5 is
            // skipped.
            if (object.Equals(currentValue, value))
            {
                return;
            }

            // Changing fires before the dictionary update and Changed fires after it, so handlers
            // see the old value and then the new one.
            this.OnPropertyChanging(property);
            this.values[property] = value;
            this.OnPropertyChanged(property);
        }
        /// <summary>
        /// Boxes the value and reuses the non-generic path, keeping the same checks and
        /// notifications.
        /// </summary>
        public void SetField<T>(string property, T value)
        {
            this.SetField(property, (object)value);
        }

        /// <summary>
        /// The backing event is exposed only through the explicit interface member, so subscribers
        /// must go through INotifyPropertyChanging.
        /// </summary>
        private event PropertyChangingEventHandler propertyChanging;
        event PropertyChangingEventHandler INotifyPropertyChanging.PropertyChanging
        {
            add { this.propertyChanging += value; }
            remove { this.propertyChanging -= value; }
        }

        private event PropertyChangedEventHandler propertyChanged;
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { this.propertyChanged += value; }
            remove { this.propertyChanged -= value; }
        }

        private void OnPropertyChanging(string property)
        {
            if (this.propertyChanging != null)
            {
                this.propertyChanging(this, new PropertyChangingEventArgs(property));
            }
        }

        private void OnPropertyChanged(string property)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// A plain dictionary lookup with no entity type check and no defaults.
        /// </summary>
        private bool TryGetPropertyValue(string property, out object value)
        {
            return values.TryGetValue(property, out value);
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Makes a shallow copy: values keep the same object references, and event subscribers are
        /// not carried over.
        /// </summary>
        public object Clone()
        {
            EntityDataRow clone;

            if (this.entityType == null)
            {
                // An untyped clone gets a dictionary with the default comparer, so its names
                // compare case-sensitively even if the source ignored case.
                Dictionary<string, object> values = new Dictionary<string, object>();

                foreach (var item in this.values)
                {
                    values.Add(item.Key, item.Value);
                }

                return new EntityDataRow(this.entityTypeName, values);
            }

            // A typed clone gets a fresh case-insensitive dictionary, and only entries named after
            // persistent members are copied. Any other stored entries are dropped.
            clone = new EntityDataRow(this.entityType);
            foreach (var property in this.entityType.PersistentMembers)
            {
                object value;
                if (this.values.TryGetValue(property.Name, out value))
                {
                    clone.values[property.Name] = value;
                }
            }
            return clone;
        }

        #endregion

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Apart from the component name, the property lists and the property owner, these
        /// descriptor members throw NotSupportedException.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            throw new NotSupportedException();
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            throw new NotSupportedException();
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            return this.EntityTypeName;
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
        /// Delegates to the entity type, so data binding sees the type's members instead of this
        /// class's CLR properties, and an untyped row exposes none.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            if (EntityType != null)
            {
                return ((ICustomTypeDescriptor)EntityType).GetProperties(attributes);
            }

            return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            if (EntityType != null)
            {
                return ((ICustomTypeDescriptor)EntityType).GetProperties();
            }

            return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
        }

        /// <summary>
        /// Returning the row makes property descriptors read and write against this row.
        /// </summary>
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion
    }
}

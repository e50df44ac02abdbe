using System;
using System.Collections.Generic;
using System.Data;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using SelleZo.Sequence.Data.Utility;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Provides properties for accessing entities.
    /// </summary>
    [Serializable]
    [DataContract]
    internal abstract class EntityBase : PropertyBag, IPersistedPropertyBag, IEntityWithKey,
        IEntityWithRelationships, IEntityWithChangeTracker
    {
        /// <summary>
        /// The materializer is cached per type and rebuilt on demand after deserialization, which
        /// is why it is excluded from serialization.
        /// </summary>
        [NonSerialized]
        private EntityMaterializer materializer;
        /// <summary>
        /// The change tracker and relationship manager belong to the object context and are not
        /// carried across serialization; only the entity key is.
        /// </summary>
        [NonSerialized]
        private IEntityChangeTracker changeTracker;
        private EntityKey entityKey;
        [NonSerialized]
        private RelationshipManager relationships;

        internal EntityBase()
        { }

        #region IEntityWithKey

        EntityKey IEntityWithKey.EntityKey
        {
            get { return entityKey; }
            set
            {
                // The key is reported to the change tracker as a member change, using a name that
                // no mapped scalar property can have.
                if (changeTracker != null)
                {
                    changeTracker.EntityMemberChanging("-EntityKey-");
                }
                entityKey = value;
                if (changeTracker != null)
                {
                    changeTracker.EntityMemberChanged("-EntityKey-");
                }
            }
        }

        #endregion

        #region IEntityWithRelationships

        RelationshipManager IEntityWithRelationships.RelationshipManager
        {
            get
            {
                // Created lazily on first access and then reused for the lifetime of the instance.
                if (relationships == null)
                {
                    relationships = RelationshipManager.Create(this);
                }
                return relationships;
            }
        }

        #endregion

        #region IPersistedPropertyBag

        bool IPersistedPropertyBag.IsPersisted
        {
            // An entity counts as persisted only when it has a key and that key is not a temporary
            // one assigned before saving.
            get { return entityKey != null && !entityKey.IsTemporary; }
        }

        object IPersistedPropertyBag.Key
        {
            get { return ((IEntityWithKey)this).EntityKey; }
            // A value that is not an EntityKey is stored as null rather than throwing.
            set { ((IEntityWithKey)this).EntityKey = value as EntityKey; }
        }

        #endregion

        // ----------------------------------------------------------------------

        #region PropertyBag

        /// <summary>
        /// When overridden in a derived class, gets all the available names of the properties 
        /// which have get accessors.
        /// </summary>
        /// <value>
        /// The property names, or an empty collection if none present.
        /// </value>
        public override IEnumerable<string> PropertyGetters
        {
            get
            {
                EnsureMaterializer();
                // Mapped properties and runtime properties are merged without duplicates, and the
                // column that stores the serialized extended properties is hidden from the list.
                return base.PropertyGetters
                    .Union(materializer.PropertyGetters)
                    .Except(new string[] { ExtendedPropertyName });
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets all the available names of the properties 
        /// which have set accessors.
        /// </summary>
        /// <value>
        /// The property names, or an empty collection if none present.
        /// </value>
        public override IEnumerable<string> PropertySetters
        {
            get
            {
                EnsureMaterializer();
                // Only mapped properties that have a set accessor are listed.
                return base.PropertySetters
                    .Union(materializer.PropertyGetters.Where(materializer.ContainsSet))
                    .Except(new string[] { ExtendedPropertyName });
            }
        }

        #endregion

        // ----------------------------------------------------------------------

        #region Public Interface

        /// <summary>
        /// Gets the name of the extended property.
        /// </summary>
        /// <value>
        /// The name of the extended property.
        /// </value>
        protected virtual string ExtendedPropertyName
        {
            // Returning null means no column stores extended properties, and changes to runtime
            // properties are then not reported to the change tracker.
            get { return null; }
        }

        #endregion

        // ----------------------------------------------------------------------

        #region PropertyBag Override

        /// <summary>
        /// Determines whether this instance contains a get accessor
        /// for the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>
        /// 	<c>true</c> if the specified property exists; 
        /// otherwise <c>false</c>.
        /// </returns>
        public override bool ContainsGet(string propertyName)
        {
            return ContainsGet(propertyName, false);
        }

        /// <summary>
        /// Determines whether this instance contains a set accessor
        /// for the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>
        /// 	<c>true</c> if the specified property exists; 
        /// otherwise <c>false</c>.
        /// </returns>
        public override bool ContainsSet(string propertyName)
        {
            return ContainsSet(propertyName, false);
        }

        /// <summary>
        /// Gets the property value of the specified name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Value of the property or <c>null</c> if it does not exists.</returns>
        public override object Get(string propertyName)
        {
            EnsureMaterializer();
            // Mapped properties take precedence over a runtime property of the same name.
            if (materializer.ContainsGet(propertyName))
            {
                return materializer.GetValue(propertyName, this);
            }
            return base.Get(propertyName);
        }

        /// <summary>
        /// Gets the property value of the specified name and type.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Value of the property or the default for its type.</returns>
        public override T Get<T>(string propertyName)
        {
            EnsureMaterializer();
            if (materializer.ContainsGet(propertyName))
            {
                return materializer.Get<T>(propertyName, this);
            }
            return base.Get<T>(propertyName);
        }

        /// <summary>
        /// Gets the property value of the specified name and type and
        /// returns a value indicating the operation success.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyValue">Value of the property.</param>
        /// <returns><c>true</c> if the property is found, otherwise <c>false</c>.</returns>
        public override bool TryGet<T>(string propertyName, out T propertyValue)
        {
            EnsureMaterializer();
            if (materializer.ContainsGet(propertyName))
            {
                propertyValue = materializer.Get<T>(propertyName, this);
                return true;
            }
            return base.TryGet<T>(propertyName, out propertyValue);
        }

        /// <summary>
        /// Sets a property propertyValue associated with the specified name.
        /// </summary>
        /// <typeparam name="T">Type of the propertyValue.</typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">Value to set.</param>
        public override void Set<T>(string propertyName, T value)
        {
            // The true argument restricts the check to mapped properties, so runtime properties
            // always go to the base bag.
            if (ContainsSet(propertyName, true))
            {
                // Writes to mapped properties are serialized on the bag's SyncRoot so concurrent
                // setters do not interleave.
                lock (SyncRoot)
                {
                    materializer.Set(propertyName, this, value);
                }
            }
            else
            {
                // Values that persist themselves are kept in the bag without marking the
                // extended-properties column as changed, since the serializer also skips them.
                var skip = value is IPersistedPropertyBag
                    || value is IPersistedWorkflowElement
                    || value is IPersistedWorkflowElementCollection;
                if (!skip)
                {
                    // Changing and changed notifications bracket the write so the tracker sees the
                    // extended-properties column before and after.
                    ReportExtendedPropertiesChanging();
                }
                base.Set<T>(propertyName, value);
                if (!skip)
                {
                    ReportExtendedPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Sets a property propertyValue associated with the specified name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">Value to set.</param>
        public override void Set(string propertyName, object value)
        {
            if (ContainsSet(propertyName, true))
            {
                lock (SyncRoot)
                {
                    materializer.SetValue(propertyName, this, value);
                }
            }
            else
            {
                var skip = value is IPersistedPropertyBag
                    || value is IPersistedWorkflowElement
                    || value is IPersistedWorkflowElementCollection;
                if (!skip)
                {
                    ReportExtendedPropertiesChanging();
                }
                base.Set(propertyName, value);
                if (!skip)
                {
                    ReportExtendedPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Removes the property associated with the specified name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public override void Remove(string propertyName)
        {
            EnsureMaterializer();
            if (materializer.ContainsGet(propertyName))
            {
                // Removing a mapped property cannot delete the column, so the value is reset
                // instead: value types get their default, for example an int becomes 0, and
                // reference types become null.
                var value = materializer.GetValue(propertyName, this);
                // A mapped property that is already null is left as it is, even when it is
                // read-only.
                if (value != null)
                {
                    if (materializer.ContainsSet(propertyName))
                    {
                        lock (SyncRoot)
                        {
                            var type = value.GetType();
                            materializer.SetValue(
                                propertyName, this,
                                type.IsValueType ? Activator.CreateInstance(type) : null);
                        }
                    }
                    else
                    {
                        // A non-null mapped property without a setter cannot be reset, so removal
                        // throws.
                        throw DbThrowUtil.EntityBasePropertyIsReadOnly(propertyName);
                    }
                }
            }
            else
            {
                ReportExtendedPropertiesChanging();
                base.Remove(propertyName);
                ReportExtendedPropertiesChanged();
            }
        }

        /// <summary>
        /// Reports the specified property as changing.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public void ReportPropertyChanging(string propertyName)
        {
            // Before a change tracker is attached nothing is reported, so changes made at that
            // point are not seen by the tracker.
            if (changeTracker != null)
            {
                // Mapped members are reported by name; any other name is reported as a change to
                // the extended-properties column.
                if (ContainsSet(propertyName, true))
                {
                    changeTracker.EntityMemberChanging(propertyName);
                }
                else
                {
                    ReportExtendedPropertiesChanging();
                }
            }
        }

        /// <summary>
        /// Reports the specified property as changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public void ReportPropertyChanged(string propertyName)
        {
            if (changeTracker != null)
            {
                if (ContainsSet(propertyName, true))
                {
                    changeTracker.EntityMemberChanged(propertyName);
                }
                else
                {
                    ReportExtendedPropertiesChanged();
                }
            }
        }

        internal override void Add(string propertyName, object propertyValue)
        {
            EnsureMaterializer();
            // Values for mapped properties go straight to the setter with no lock and no change
            // notifications.
            if (materializer.ContainsSet(propertyName))
            {
                materializer.SetValue(propertyName, this, propertyValue);
            }
            else
            {
                base.Add(propertyName, propertyValue);
            }
        }
        #endregion

        // ----------------------------------------------------------------------

        #region Extended Properties

        internal virtual void SetExtendedProperties(string value)
        {
            // Null or empty input leaves the current runtime properties untouched instead of
            // clearing them.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            var serializer = new EntityPropertiesSerializer();
            serializer.DeserializeProperties(value, this);
        }

        /// <summary>
        /// Removes all non-mapped Properties added at runtime from the internal collection
        /// </summary>
        internal void OnRefreshing()
        {
            var toRemove = new List<string>();
            // A runtime property is dropped unless a mapped property has the same name.
            foreach (string propName in base.PropertyGetters)
            {
               base.Get(propName);

               if(!this.ContainsGet(propName,true))
                   toRemove.Add(propName);
            }

           // Removal happens in a second loop because the bag cannot be modified while its
           // property names are being enumerated.
           foreach (string propName in toRemove)
           {
              this.Remove(propName);
           }
        }

        /// <summary>
        /// Gets the extended properties serialized as XML string.
        /// </summary>
        /// <returns>
        /// The XML string.
        /// </returns>
        internal virtual string GetExtendedProperties()
        {
            var serializer = new EntityPropertiesSerializer();
            // Only runtime properties from the base bag are serialized; mapped properties are
            // stored in their own columns.
            return serializer.SerializeProperties(this, base.PropertyGetters);
        }

        internal void ReportExtendedPropertiesChanging()
        {
            var name = ExtendedPropertyName;
            // Nothing is reported when the entity declares no extended-properties column.
            if (!string.IsNullOrEmpty(name))
            {
                ReportPropertyChanging(name);
            }
        }

        internal void ReportExtendedPropertiesChanged()
        {
            var name = ExtendedPropertyName;
            if (!string.IsNullOrEmpty(name))
            {
                ReportPropertyChanged(name);
            }
        }

        #endregion

        // ---------------------------------------------------------------------

        #region IEntityWithChangeTracker Members

        void IEntityWithChangeTracker.SetChangeTracker(IEntityChangeTracker changeTracker)
        {
            this.changeTracker = changeTracker;
        }

        #endregion

        /// <summary>
        /// Shared across all entity instances, one materializer per concrete type; the reflection
        /// and compilation cost is paid once per type.
        /// </summary>
        private static IDictionary<Type, EntityMaterializer>
            materializers = new Dictionary<Type, EntityMaterializer>();

        private static object
            materializersLock = new object();

        private void EnsureMaterializer()
        {
            if (materializer == null)
            {
                var type = GetType();

                // The lookup and the add both run inside the lock so only one thread adds the
                // entry for a type.
                lock (materializersLock)
                {
                    if (!materializers.TryGetValue(type, out materializer))
                    {
                        materializer = new EntityMaterializer(type);
                        materializers.Add(type, materializer);
                    }
                }
            }
        }

        private bool ContainsGet(string propertyName, bool localOnly)
        {
            EnsureMaterializer();
            if (materializer.ContainsGet(propertyName))
            {
                return true;
            }

            // With localOnly the check covers only mapped properties; otherwise runtime properties
            // in the base bag also count.
            return !localOnly && base.ContainsGet(propertyName);
        }

        private bool ContainsSet(string propertyName, bool localOnly)
        {
            EnsureMaterializer();
            if (materializer.ContainsSet(propertyName))
            {
                return true;
            }

            return !localOnly && base.ContainsSet(propertyName);
        }
    }
}

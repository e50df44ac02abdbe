using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;

using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    /// <summary>
    /// Provides a means to define a data-enabled application layer.
    /// </summary>
    public sealed class EntityContainerBuilder : IEntityModelBuilderElement
    {
        #region  Private Members

        private EntityModelBuilder model;
        private List<EntityQueryBuilder> queries;
        private List<EntityQueryReferenceBuilder> references;
        private List<EntityDataSourceBuilder> dataSources;
        private List<EntityTypeBuilder> entities;

        private object state;
        private EntityContainerAttribute containerAttr;

        #endregion

        #region  Constructors

        internal EntityContainerBuilder(
            EntityModelBuilder model,
            EntityContainerAttribute containerAttribute
            )
        {
            this.model = model;
            this.containerAttr = containerAttribute;

            this.queries = new List<EntityQueryBuilder>();
            this.references = new List<EntityQueryReferenceBuilder>();
            this.dataSources = new List<EntityDataSourceBuilder>();
            this.entities = new List<EntityTypeBuilder>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the <see cref="EntityModelBuilder"/> instance to which the data context belongs.
        /// </summary>
        [IgnoreValidation]
        public EntityModelBuilder Model
        {
            get { return model; }
        }

        /// <summary>
		/// Gets or sets the container namespace.
		/// </summary>
        public string Namespace
		{
            // Reading may still return whatever the attribute held at creation; only the setter
            // normalises null.
            get { return containerAttr.Namespace; }
            set
            {
                // Null is stored as an empty string, so a namespace assigned through this setter
                // is never null.
                if (value == null)
                    containerAttr.Namespace = string.Empty;
                else
                    containerAttr.Namespace = value;
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="EntityQueryBuilder"/> instances
        /// that belong to the data context.
        /// </summary>
        public ReadOnlyCollection<EntityQueryBuilder> Queries
        {
            // Each call returns a new read-only wrapper over the live list, so it shows later
            // additions and removals; changes go only through the Define and Remove methods.
            get { return queries.AsReadOnly(); }
        }

        /// <summary>
        /// Gets a collection of <see cref="EntityQueryReferenceBuilder"/> instances
        /// that belong to the data context.
        /// </summary>
        public ReadOnlyCollection<EntityQueryReferenceBuilder> QueryReferences
        {
            get { return references.AsReadOnly(); }
        }

        /// <summary>
        /// Gets a collection of <see cref="EntityDataSourceBuilder"/> instances
        /// that belong to the data context.
        /// </summary>
        [IgnoreValidation]
        public ReadOnlyCollection<EntityDataSourceBuilder> DataSources
        {
            get { return dataSources.AsReadOnly(); }
        }

        /// <summary>
        /// Gets a collection of <see cref="EntityTypeBuilder"/> instances
        /// that belong to the data context.
        /// </summary>
        public ReadOnlyCollection<EntityTypeBuilder> Entities
        {
            get { return entities.AsReadOnly(); }
        }

        /// <summary>
        /// Gets or sets an object that contains state information for the runtime.
        /// </summary>
        [Browsable(false)]
        public object State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// Gets the container attribute that was used to create this instance.
        /// </summary>
        internal EntityContainerAttribute Attribute
        {
            get { return containerAttr; }
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Gets the <see cref="EntityQueryBuilder" /> instance for the specified query name.
        /// </summary>
        public EntityQueryBuilder GetQuery(string queryName)
        {
            foreach (EntityQueryBuilder item in queries)
            {
                // Names match case-insensitively under the current culture, so the result can
                // depend on the thread culture; with duplicate names the first one defined wins.
                if (string.Compare(item.Name, queryName, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a query method with the specified name for the data context.
        /// </summary>
        public EntityQueryBuilder DefineQuery(string queryName)
        {
            // Public query definitions default to a Table result that cannot take parameters.
            return DefineQuery(queryName, EntityQueryResultKind.Table, false, new EntityQueryAttribute());
        }

        /// <summary>
        /// Deletes a query method with the specified name.
        /// </summary>
        public void RemoveQuery(string queryName)
        {
            // Removing an unknown name is a no-op. With duplicate names only the first match is
            // removed.
            EntityQueryBuilder builder = GetQuery(queryName);
            if (builder != null)
            {
                this.queries.Remove(builder);
            }
        }

        /// <summary>
        /// Gets the <see cref="EntityQueryReferenceBuilder" /> instance for the specified query name.
        /// </summary>
        public EntityQueryReferenceBuilder GetQueryReference(string queryReferenceName)
        {
            foreach (EntityQueryReferenceBuilder item in references)
            {
                if (string.Compare(item.Name, queryReferenceName, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a query method with the specified name for the data context.
        /// </summary>
        public EntityQueryReferenceBuilder DefineQueryReference(string queryReferenceName)
        {
            return DefineQueryReference(queryReferenceName, new EntityQueryAttribute());
        }

        /// <summary>
        /// Deletes a query method with the specified name.
        /// </summary>
        public void RemoveQueryReference(string queryReferenceName)
        {
            EntityQueryReferenceBuilder builder = GetQueryReference(queryReferenceName);
            if (builder != null)
            {
                this.references.Remove(builder);
            }
        }

        /// <summary>
        /// Gets the <see cref="EntityDataSourceBuilder" /> instance for the specified data source name.
        /// </summary>
        public EntityDataSourceBuilder GetDataSource(string dataSourceName)
        {
            foreach (EntityDataSourceBuilder item in dataSources)
            {
                if (string.Compare(item.Name, dataSourceName, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a data source with the specified name for the data context.
        /// </summary>
        public EntityDataSourceBuilder DefineDataSource(string dataSourceName)
        {
            return DefineDataSource(dataSourceName, new EntityDataSourceAttribute());
        }

        /// <summary>
        /// Deletes a data source with the specified name.
        /// </summary>
        public void RemoveDataSource(string dataSourceName)
        {
            EntityDataSourceBuilder builder = GetDataSource(dataSourceName);
            if (builder != null)
            {
                this.dataSources.Remove(builder);
            }
        }

        /// <summary>
        /// Gets the <see cref="EntityTypeBuilder" /> instance for the specified entity name.
        /// </summary>
        public EntityTypeBuilder GetEntity(string entityName)
        {
            foreach (EntityTypeBuilder item in entities)
            {
                if (string.Compare(item.Name, entityName, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates an entity with the specified name for the data context.
        /// </summary>
        public EntityTypeBuilder DefineEntity(string entityName)
        {
            return DefineEntity(entityName, new EntityTypeAttribute());
        }

        /// <summary>
        /// Deletes an entity with the specified name.
        /// </summary>
        public void RemoveEntity(string entityName)
        {
            EntityTypeBuilder builder = GetEntity(entityName);
            if (builder != null)
            {
                this.entities.Remove(builder);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// None of the Define methods check for an existing name, so duplicates can be added;
        /// lookups and removals then reach only the first one.
        /// </summary>
        internal EntityQueryBuilder DefineQuery(string queryName, bool isParameterizable, EntityQueryAttribute queryAttribute)
        {
            EntityQueryBuilder builder = new EntityQueryBuilder(this, queryName, isParameterizable, queryAttribute);
            this.queries.Add(builder);
            return builder;
        }

        internal EntityQueryBuilder DefineQuery(string queryName, EntityQueryResultKind resultKind, bool isParameterizable, EntityQueryAttribute queryAttribute)
        {
            EntityQueryBuilder builder = new EntityQueryBuilder(this, queryName, resultKind, isParameterizable, queryAttribute);
            this.queries.Add(builder);
            return builder;
        }

        internal EntityQueryReferenceBuilder DefineQueryReference(string queryReferenceName, EntityQueryAttribute queryAttribute)
        {
            EntityQueryReferenceBuilder builder = new EntityQueryReferenceBuilder(this, queryReferenceName, queryAttribute);
            this.references.Add(builder);
            return builder;
        }

        internal EntityDataSourceBuilder DefineDataSource(string dataSourceName, EntityDataSourceAttribute dataSourceAttribute)
        {
            EntityDataSourceBuilder builder = new EntityDataSourceBuilder(this, dataSourceName, dataSourceAttribute);
            this.dataSources.Add(builder);
            return builder;
        }

        internal EntityTypeBuilder DefineEntity(string entityName, EntityTypeAttribute entityAttribute)
        {
            EntityTypeBuilder builder = new EntityTypeBuilder(this, entityName, entityAttribute);
            this.entities.Add(builder);
            return builder;
        }

        #endregion

        #region IEntityModelBuilderElement Implementation

        /// <summary>
        /// The container sits at the top of the element tree and reports no parent.
        /// </summary>
        IEntityModelBuilderElement IEntityModelBuilderElement.Parent
        {
            get { return null; }
        }

        #endregion
    }
}

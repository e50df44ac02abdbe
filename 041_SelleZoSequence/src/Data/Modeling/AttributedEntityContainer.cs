/*
 * Builds a container of queries, data sources and entity types by reflecting once over a context
 * type during construction. Members carrying EntityDataSourceAttribute or EntityQueryAttribute
 * become data sources or queries. Nested types carrying EntityTypeAttribute become entity types.
 * Each is stored in a case-insensitive dictionary keyed by its local name. The lookup methods
 * return null for unknown names instead of throwing, and the collection properties copy the
 * dictionary values into a new read-only list on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Modeling
{
    internal class AttributedEntityContainer : EntityContainer
    {
        #region Private Fields
        private Dictionary<string, EntityQuery> queries;
        private Dictionary<string, EntityDataSource> dataSources;
        private Dictionary<string, EntityType> entities;

        private IReflectedType contextType;
        private AttributedEntityModel model;
        private EntityNamespace ns;
        #endregion

        internal AttributedEntityContainer(AttributedEntityModel model, IReflectedType contextType)
        {
            this.model = model;
            this.contextType = contextType;

            // The context type must carry EntityContainerAttribute, whose Namespace becomes this
            // container's namespace and is used by the members built below.
            var containerAttr = (EntityContainerAttribute)this.contextType.GetAttribute(typeof(EntityContainerAttribute));
            ns = (EntityNamespace)containerAttr.Namespace;

            // With OrdinalIgnoreCase, names that differ only in case share one key, so Add throws
            // on such duplicates during construction and lookups ignore case.
            this.dataSources = new Dictionary<string, EntityDataSource>(StringComparer.OrdinalIgnoreCase);
            this.queries = new Dictionary<string, EntityQuery>(StringComparer.OrdinalIgnoreCase);
            this.entities = new Dictionary<string, EntityType>(StringComparer.OrdinalIgnoreCase);

            foreach (var property in this.contextType.GetMembers())
            {
                // The two checks are independent, so a member carrying both attributes is
                // registered both as a data source and as a query.
                if (this.IsDataSource(property))
                {
                    var ds = new AttributedEntityDataSource(this, property);
                    this.dataSources.Add(ds.Name.LocalName, ds);
                }

                if (this.IsQuery(property))
                {
                    var query = new AttributedEntityQuery(this, property);
                    this.queries.Add(query.Name.LocalName, query);
                }
            }

            foreach (var nestedType in this.contextType.GetNestedTypes())
            {
                if (this.IsEntity(nestedType))
                {
                    var entityType = new AttributedEntityType(this, nestedType);
                    this.entities.Add(entityType.Name.LocalName, entityType);
                }
            }
        }

        public override EntityModel Model
        {
            get { return model; }
        }

        public override EntityNamespace Namespace
        {
            get { return ns; }
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<EntityQuery> Queries
        {
            // Each read builds a fresh list snapshot; its order follows the dictionary's
            // enumeration and is not guaranteed.
            get { return queries.Values.ToList().AsReadOnly(); }
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<EntityDataSource> DataSources
        {
            get { return dataSources.Values.ToList().AsReadOnly(); }
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<EntityType> Entities
        {
            get { return entities.Values.ToList().AsReadOnly(); }
        }

        public override EntityQuery GetQuery(string queryName)
        {
            EntityQuery query;

            // TryGetValue leaves query null when the name is absent, so callers get null instead
            // of an exception; a null name makes the dictionary throw ArgumentNullException.
            this.queries.TryGetValue(queryName, out query);

            return query;
        }

        public override EntityDataSource GetDataSource(string dataSourceName)
        {
            EntityDataSource dataSource;

            this.dataSources.TryGetValue(dataSourceName, out dataSource);

            return dataSource;
        }

        public override EntityType GetEntity(string entityName)
        {
            EntityType entity;

            this.entities.TryGetValue(entityName, out entity);

            return entity;
        }

        private bool IsQuery(IReflectedMember member)
        {
            return member.GetAttribute(typeof(EntityQueryAttribute)) != null;
        }

        private bool IsDataSource(IReflectedMember member)
        {
            return member.GetAttribute(typeof(EntityDataSourceAttribute)) != null;
        }

        bool IsEntity(IReflectedType type)
        {
            return type.GetAttribute(typeof(EntityTypeAttribute)) != null;
        }
    }
}

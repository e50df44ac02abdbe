using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Data.Modeling
{
	/// <summary>
	/// Abstract entity model: a default container, the containers it imports, and the annotations
	/// attached to its context type. Built by an <see cref="EntityModelFactory"/>.
	/// </summary>
	public abstract class EntityModel
	{
		public abstract Type ContextType { get; }
		public abstract EntityContainer DefaultContainer { get; }
		public abstract ReadOnlyCollection<EntityContainer> Containers { get; }

		/// <summary>
		/// The data model whose fragment this model was built from (its data sources back the
		/// model's data sources); null for a model built without one.
		/// </summary>
		public EntityDataModel DataModel { get; internal set; }

		public abstract EntityContainer GetContainer(EntityNamespace ns);

		public abstract T GetAnnotation<T>() where T : IXmlSerializable, new();

		/// <summary>
		/// Finds a query by its full name: the namespace picks the container (none means the
		/// default one), the local name the query. Null when either is missing.
		/// </summary>
		/// <summary>
		/// Finds an entity type by its full name, as <see cref="GetQuery"/> does for queries.
		/// </summary>
		public EntityType GetEntity(EntityName entityName)
		{
			var container = GetContainer(entityName.Namespace);
			return container == null ? null : container.GetEntity(entityName.LocalName);
		}

		public EntityQuery GetQuery(EntityName queryName)
		{
			var container = GetContainer(queryName.Namespace);
			return container == null ? null : container.GetQuery(queryName.LocalName);
		}
	}
}

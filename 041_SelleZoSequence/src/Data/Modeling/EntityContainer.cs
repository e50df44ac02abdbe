using System.Collections.ObjectModel;
using System.Diagnostics;

namespace SelleZo.Sequence.Data.Modeling
{
	/// <summary>
	/// Abstract set of the queries, data sources and entity types of one namespace of a model.
	/// </summary>
	[DebuggerDisplay("Namespace={Namespace}")]
	public abstract class EntityContainer
	{
		public abstract EntityModel Model { get; }
		public abstract EntityNamespace Namespace { get; }
		public abstract ReadOnlyCollection<EntityQuery> Queries { get; }
		public abstract ReadOnlyCollection<EntityDataSource> DataSources { get; }
		public abstract ReadOnlyCollection<EntityType> Entities { get; }

		public abstract EntityQuery GetQuery(string queryName);
		public abstract EntityDataSource GetDataSource(string dataSourceName);
		public abstract EntityType GetEntity(string entityName);
	}
}

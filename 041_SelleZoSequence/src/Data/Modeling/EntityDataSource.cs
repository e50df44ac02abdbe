using System.Diagnostics;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Data.Modeling
{
	/// <summary>
	/// Abstract source of data of a container. The definition that does the work (a table, a
	/// stored procedure, a service method...) is the data source of the model's data model that
	/// has the same local name.
	/// </summary>
	[DebuggerDisplay("Name={Name}")]
	public abstract class EntityDataSource
	{
		public abstract EntityContainer Container { get; }
		public abstract EntityName Name { get; }
		public abstract string Alias { get; }
		public abstract EntityDataSourceTypeKind TypeKind { get; }

		/// <summary>
		/// The data model's definition with this data source's local name, or null when the model
		/// has no data model or no such definition.
		/// </summary>
		public virtual DataSourceDefinition UnderlinedDataSource
		{
			get
			{
				var dataModel = this.Container.Model.DataModel;
				return dataModel == null ? null : dataModel.DataSources[this.Name.LocalName];
			}
		}

		/// <summary>
		/// The underlined definition when it is a LINQ table, else null.
		/// </summary>
		public LinqDataSourceDefinition TableDefinition
		{
			get { return this.UnderlinedDataSource as LinqDataSourceDefinition; }
		}

		/// <summary>
		/// The name of the LINQ table the data source reads, else null.
		/// </summary>
		public string Table
		{
			get { return TableDefinition == null ? null : TableDefinition.TableName; }
		}

		/// <summary>The connection of the data source's table when it is not on the system database; null or empty when it is.</summary>
		public string Database
		{
			get { return TableDefinition == null ? null : TableDefinition.ConnectionName; }
		}
	}
}

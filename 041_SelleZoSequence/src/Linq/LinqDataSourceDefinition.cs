using System;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// Table of a data model that LINQ queries run against. A <see cref="LinqDataSourceDefinitionType.Table"/>
	/// is created and kept by the product; an external table belongs to another database.
	/// </summary>
	[Serializable]
	public class LinqDataSourceDefinition : DbTableDataSourceDefinition
	{
		public LinqDataSourceDefinition()
		{
		}

		public LinqDataSourceDefinition(Guid id)
		{
			this.Id = id;
		}

		/// <summary>
		/// Identity of the table definition; a copy of a model gets a new one.
		/// </summary>
		public Guid Id
		{
			get { return Get<Guid>("Id"); }
			set { Set("Id", value); }
		}

		public LinqDataSourceDefinitionType TableType
		{
			get { return Get<LinqDataSourceDefinitionType>("TableType"); }
			set { Set("TableType", value); }
		}

		/// <summary>
		/// A table that the engine lists among its system tables under this definition's <see cref="Id"/> (a system data
		/// model's table) is read and written through that system table's definition; any other through its connection.
		/// </summary>
		public override IDataSourceExecutor GetExecutor()
		{
			DbPredefinedDataSourceDefinition systemTable;
			if (Id != Guid.Empty && Context != null && Context.SystemDataManager != null && Context.SystemDataManager.TryGetDataSourceDefinition(Id, out systemTable))
				return systemTable.GetExecutor();
			return base.GetExecutor();
		}
	}
}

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
		/// A table of the default database that the engine's system data manager registers under this
		/// definition's id (a system data model's table) is read and written through that registration.
		/// </summary>
		public override IDataSourceExecutor GetExecutor()
		{
			DbPredefinedDataSourceDefinition systemTable;
			var manager = Context == null ? null : Context.SystemDataManager;
			if (UseDefaultConnection && Id != Guid.Empty && manager != null && manager.TryGetDataSourceDefinition(Id, out systemTable))
				return systemTable.GetExecutor();

			return base.GetExecutor();
		}
	}
}

using System;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// A table of the default database known by a fixed id (read from a provider's table list).
	/// A schema reset is reported to the data manager that registered it, so other engines drop
	/// their cached copy too.
	/// </summary>
	[Serializable]
	public class DbPredefinedDataSourceDefinition : DbTableDataSourceDefinition
	{
		private readonly Guid id;
		private readonly bool isUpdatable;
		private readonly bool supportsCaching;

		[NonSerialized]
		private Runtime.SystemDataManager dataManager;

		internal DbPredefinedDataSourceDefinition(string[] keyFields, Guid id)
			: this(keyFields, id, true, true)
		{
		}

		public DbPredefinedDataSourceDefinition(string[] keyFields, Guid id, bool isUpdatable, bool supportsCaching)
		{
			this.id = id;
			this.isUpdatable = isUpdatable;
			this.supportsCaching = supportsCaching;
			UseDefaultConnection = true;
			KeyFields = keyFields;
		}

		public Guid Id => id;

		public bool SupportsCaching => supportsCaching;

		public override bool IsUpdatable => isUpdatable;

		internal Runtime.SystemDataManager DataManager
		{
			get { return dataManager; }
			set { dataManager = value; }
		}

		public override void ResetTableSchema()
		{
			base.ResetTableSchema();
			if (dataManager != null)
				dataManager.TableSchemaChanged(id);
		}

		/// <summary>
		/// Drops the cached schema without notifying: used when the notice comes from elsewhere.
		/// </summary>
		internal void ResetTableSchemaInternal()
		{
			base.ResetTableSchema();
		}
	}
}

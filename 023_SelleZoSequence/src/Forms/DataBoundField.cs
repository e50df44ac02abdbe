/*
 * Abstract base for input fields fed from a data source definition, which is stored under the
 * DataSource key. OnCreated fills it from the overridable CreateFieldSource.
 */
using System;
using SelleZo.Sequence;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Represents a base form input field that can be bound to various data sources.
	/// </summary>
	[Serializable]
	public abstract class DataBoundField : InputField
	{
		#region consts

		public const string TableDefaultPrefix = "UTCMB";
		public const string ExtTableDefaultPrefix = "EXT";
		public const string TableDefaultSchemaName = "dbo";

		public const string StoredProcedureDefaultPrefix = "usp";

		public const string WebServiceDefaultPrefix = "http";

		#endregion

		#region ctors

		protected DataBoundField()
		{
		}

		#endregion

		#region methods


		protected override void OnCreated()
		{
			base.OnCreated();
            // Runs after base initialisation, so every new field starts with whatever
            // CreateFieldSource returns.
            DataSource = CreateFieldSource();
		}

		#endregion

		#region children

		public virtual IDataSourceDefinition DataSource
		{
			get { return this.Get<IDataSourceDefinition>("DataSource"); }
			set { this.Set<IDataSourceDefinition>("DataSource", value); }
		}

        protected virtual IDataSourceDefinition CreateFieldSource()
        {
            // The default reads a table through the default connection, with an empty table name
            // and the dbo schema.
            return new DbTableDataSourceDefinition { UseDefaultConnection = true, TableName = String.Empty, SchemaName = DataBoundField.TableDefaultSchemaName };
        }



		#endregion
	}
}

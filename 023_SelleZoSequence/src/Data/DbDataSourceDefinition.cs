using System;
using System.Data;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// A data source that runs a command (stored procedure, SQL text or table) on a database
	/// connection: the default database, or the named connection of the system connection table.
	/// </summary>
	[Serializable]
	public class DbDataSourceDefinition : DataSourceDefinition, IDbDataSourceDefinition
	{
		public virtual string CommandText
		{
			get { return Get<string>("CommandText"); }
			set { Set("CommandText", value); }
		}

		public SqExpression CommandTextExpression
		{
			get { return Get<SqExpression>("CommandTextExpression"); }
			set { Set("CommandTextExpression", value); }
		}

		public virtual CommandType CommandType
		{
			get { return Get("CommandType", CommandType.Text); }
			set { Set("CommandType", value); }
		}

		public virtual DbDataSourceParameterCollection Parameters => GetOrCreate<DbDataSourceParameterCollection>("Parameters");

		public int CommandTimeout
		{
			get { return Get("CommandTimeout", 30); }
			set { Set("CommandTimeout", value); }
		}

		public bool UseDefaultConnection
		{
			get { return Get("UseDefaultConnection", false); }
			set { Set("UseDefaultConnection", value); }
		}

		public virtual DbReturnType ReturnType
		{
			get { return Get("ReturnType", DbReturnType.DataSet); }
			set { Set("ReturnType", value); }
		}

		public string ConnectionName
		{
			get { return Get<string>("ConnectionName"); }
			set { Set("ConnectionName", value); }
		}

		/// <summary>
		/// The default database when UseDefaultConnection is set; otherwise the connection of that
		/// name in the system connection table of the element's context.
		/// </summary>
		public IDbConnectionDefinition ConnectionDefinition
		{
			get
			{
				if (UseDefaultConnection)
					return DbConnectionDefinition.GetDefaultConnection();
				return DbConnectionDefinition.GetConnection(Context.SystemDataManager, ConnectionName);
			}
		}

		/// <summary>
		/// A new executor of the connection's provider each call.
		/// </summary>
		public override IDataSourceExecutor GetExecutor()
		{
			return DbDataSourceExecutorFactory.CreateDataSourceExecutor(this);
		}
	}
}

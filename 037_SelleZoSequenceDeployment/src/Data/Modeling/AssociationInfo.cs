using System.Linq;

namespace SelleZo.Sequence.Deployment.Data.Modeling
{
	/// <summary>
	/// Specifies the foreign key relationship with other tables.
	/// </summary>
	public class AssociationInfo
	{
		string table;
		string ns;
		string query;
		string primaryKey;

		/// <summary>
		/// Initializes a new instance of the <see cref="AssociationInfo"/> class.
		/// </summary>
		/// <param name="table">The name of the table.</param>
		/// <param name="primaryKey">The name of primary key column.</param>
		/// <param name="ns">The namespace.</param>
		/// <param name="query">The SQL query text which should be used to get all rows from table.</param>
		public AssociationInfo(string table, string primaryKey, string ns, string query)
		{
			this.table = table;
			this.primaryKey = primaryKey;
			this.ns = ns;
			this.query = query;
		}

		/// <summary>
		/// Gets the name of the table.
		/// </summary>
		public string Table
		{
			get
			{
				return table;
			}
		}

		/// <summary>
		/// Gets the name of primary key column.
		/// </summary>
		public string PrimaryKey
		{
			get
			{
				return primaryKey;
			}
		}

		/// <summary>
		/// Gets the namespace.
		/// </summary>
		public string Namespace
		{
			get 
			{
				return ns;
			}
		}

		/// <summary>
		/// Gets the SQL query text which should be used to get all rows from table.
		/// </summary>
		public string Query
		{
			get 
			{ 
				return query; 
			}
		}
	}
}

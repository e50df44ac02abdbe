namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Represents the database object, that has it's scheme info
	/// </summary>
	public interface IDbDataTable : IDbObject
	{
		/// <summary>
		/// Determines whether the database table is updatable (i.e. Yes in 'is updatable' column)
		/// </summary>
		bool IsUpdatable { get; }

		/// <summary>
		/// Determines whether the database table is a database view
		/// </summary>
		bool IsView { get; }

		/// <summary>
		/// Gets or sets the name of the database table
		/// </summary>
		string TableName { get; set; }

		/// <summary>
		/// Gets the full name of the database table (i.e. schema_name.table_name format)
		/// </summary>
		string TableFullName { get; }

		/// <summary>
		/// Gets the table schema info
		/// </summary>
		DbTableSchema TableSchema { get; }

		/// <summary>
		/// Cleans the internal cache of data field collection.
		/// The data field collection will be resolved (from database) next time it is accessed.
		/// </summary>
		void ResetTableSchema();
	}
}

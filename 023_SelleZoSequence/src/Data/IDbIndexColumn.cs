namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Represents a database index column abstraction.
	/// </summary>
	public interface IDbIndexColumn
	{
		/// <summary>
		/// Gets or sets the native database table column name.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Indicates the index ordering.
		/// </summary>
		eColumnOrderType ColumnOrdering { get; set; }
	}
}

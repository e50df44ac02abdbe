namespace SelleZo.Sequence.Data.Modeling;

/// <summary>
/// Serves as a typical categorization of an <see cref="EntityQuery"/> results.
/// </summary>
public enum EntityQueryResultKind
{
	/// <summary>
	/// Indicates that the entity query produces results in form of rows containing columns.
	/// </summary>
	Table,
	/// <summary>
	/// Kinds of result beyond a plain table of rows and columns.
	/// </summary>
	LookupTable,
	List
}

namespace SelleZo.Sequence.Data.Modeling;

/// <summary>
/// Parallels EntityDataSourceTypeKind with LookupTable added, so the numeric values of the two
/// enums differ after Table.
/// </summary>
public enum EntityQueryTypeKind
{
	Table,
	LookupTable,
	StoredProcedure,
	SqlQuery,
	Service,
	File,
	// The designer's form data source: a query reference to another entity.
	Entity
}

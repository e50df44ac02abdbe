namespace SelleZo.Sequence.Data.Modeling;

/// <summary>
/// Kinds of source an entity's data can come from.
/// </summary>
public enum EntityDataSourceTypeKind
{
	Table,
	StoredProcedure,
	SqlQuery,
	Service,
	File,
	// The designer's form data source: a table of the database.
	Database,
	// The data model designer's (042): a form's list, a data source reached through a connection string.
	List,
	ConnectionString
}

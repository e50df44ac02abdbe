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
	Entity,
	// The data model designer's (042) kinds: a view, a table-valued function, a column's values, a
	// collection returned by a stored procedure, a list, an insert-or-update command, the source table
	// of the model, an application task.
	View,
	TableFunction,
	Column,
	Collection,
	List,
	Upsert,
	Source,
	AppTask,
	// The form UI generation's (048) kinds: the query a form shows by default, a data query, a
	// query whose rows a grid edits.
	Default,
	Data,
	Normal
}

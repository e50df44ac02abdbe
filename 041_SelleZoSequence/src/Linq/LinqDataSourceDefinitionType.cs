using System;

namespace SelleZo.Sequence.Linq;

/// <summary>
/// Serializable and numbered, because values are stored.
/// </summary>
[Serializable]
public enum LinqDataSourceDefinitionType
{
	Table = 0,
	ExternalTable = 1,
	// A view on the database; the data stream deployment scripts the views on the default connection.
	View = 2,
	// The data model designer's (042) names: a table of the database (Database, UserTable), an external table.
	Database = Table,
	UserTable = Table,
	External = ExternalTable
}

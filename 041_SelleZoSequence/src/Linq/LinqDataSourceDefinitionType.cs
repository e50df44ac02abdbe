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
	View = 2
}

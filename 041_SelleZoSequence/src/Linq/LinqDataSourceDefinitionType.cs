using System;

namespace SelleZo.Sequence.Linq;

/// <summary>
/// Serializable and numbered, because values are stored.
/// </summary>
[Serializable]
public enum LinqDataSourceDefinitionType
{
	Table = 0,
	ExternalTable = 1
}

/*
 * Creates an ODBC table manager that passes only the table definition to DbTableManager.
 */
using System.Data.Common;

namespace SelleZo.Sequence.Data.Odbc
{
	internal sealed class OdbcDbTableManager : DbTableManager
	{
		internal OdbcDbTableManager(IDbDataTable definition, DbConnection connection)
			: base(definition)
		{
		}
	}
}

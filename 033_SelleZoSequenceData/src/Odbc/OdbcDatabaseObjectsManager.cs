/*
 * Gives the ODBC provider a DatabaseObjectsManager that adds nothing of its own and hands the
 * definition and connection straight to the base class.
 */
namespace SelleZo.Sequence.Data.Odbc
{
    using System.Data.Common;

    using SelleZo.Sequence.Utility;

    internal sealed class OdbcDatabaseObjectsManager : DatabaseObjectsManager
    {
        internal OdbcDatabaseObjectsManager(IDbConnectionDefinition definition, DbConnection connection)
            : base(definition, connection)
        { }
    }
}

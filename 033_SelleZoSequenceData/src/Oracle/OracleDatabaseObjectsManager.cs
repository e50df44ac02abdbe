/*
 * Oracle database objects manager that forwards the connection definition and connection to the
 * base manager and adds no behaviour.
 */
using System.Data.Common;

namespace SelleZo.Sequence.Data.Oracle
{
    internal sealed class OracleDatabaseObjectsManager : DatabaseObjectsManager
    {
        #region Constructors

        internal OracleDatabaseObjectsManager(IDbConnectionDefinition definition, DbConnection connection)
            : base(definition, connection) { }

        #endregion
    }
}

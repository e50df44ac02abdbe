/*
 * Passes the connection definition and connection straight to the base objects manager for OLE DB
 * and adds no behaviour.
 */
using System.Data.Common;

namespace SelleZo.Sequence.Data.OleDb
{
    internal sealed class OleDbDatabaseObjectsManager : DatabaseObjectsManager
    {
        #region Constructors

        internal OleDbDatabaseObjectsManager(IDbConnectionDefinition definition, DbConnection connection)
            : base(definition, connection) { }

        #endregion
    }
}

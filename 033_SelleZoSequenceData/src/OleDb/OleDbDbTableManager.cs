/*
 * Table manager for OLE DB that hands its table definition to the base manager and adds nothing
 * else.
 */
using System.Data.Common;

namespace SelleZo.Sequence.Data.OleDb
{
    internal sealed class OleDbDbTableManager : DbTableManager
    {
        #region Constructors

        internal OleDbDbTableManager(IDbDataTable definition, DbConnection connection)
            : base(definition) { }

        #endregion
    }
}

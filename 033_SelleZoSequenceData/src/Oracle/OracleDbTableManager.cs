/*
 * Oracle table manager that hands its table definition to the base manager and adds nothing else.
 */
using System.Data.Common;

namespace SelleZo.Sequence.Data.Oracle
{
    internal sealed class OracleDbTableManager : DbTableManager
    {
        #region Constructors

        internal OracleDbTableManager(IDbDataTable definition, DbConnection connection)
            : base(definition) { }

        #endregion
    }
}

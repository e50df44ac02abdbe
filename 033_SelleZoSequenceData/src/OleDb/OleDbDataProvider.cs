/*
 * Binds the base data provider to the System.Data.OleDb provider name, with or without a
 * connection string, and changes no behaviour.
 */
using System.Data.OleDb;
using System.Data.Common;

namespace SelleZo.Sequence.Data.OleDb
{
    internal sealed class OleDbDataProvider : DataProvider
    {
        #region Constructors

            internal OleDbDataProvider()
                : base("System.Data.OleDb") { }

            internal OleDbDataProvider(System.String connectionString)
                : base("System.Data.OleDb", connectionString) { }

        #endregion
    }
}

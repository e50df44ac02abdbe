/*
 * Binds the shared DataProvider base to the System.Data.Odbc provider, with or without a
 * connection string.
 */
namespace SelleZo.Sequence.Data.Odbc
{
    internal sealed class OdbcDataProvider : DataProvider
    {
        internal OdbcDataProvider()
            : base("System.Data.Odbc")
        {}

        internal OdbcDataProvider(string connectionString)
            : base("System.Data.Odbc", connectionString)
        { }
    }
}

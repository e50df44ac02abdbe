/*
 * Creates Oracle table managers from table definitions through one shared static instance, passing
 * null as the connection to each manager it builds.
 */
namespace SelleZo.Sequence.Data.Oracle
{
    internal sealed class OracleDbTableManagerFactory : DbTableManagerFactory
    {
        internal static DbTableManagerFactory Instance { get { return instance; } }
        private static readonly DbTableManagerFactory instance = new OracleDbTableManagerFactory();

        #region Methods

        public override DbTableManager Create(IDbDataTable definition)
        {
            return new OracleDbTableManager(definition, null);
        }

        #endregion
    }
}

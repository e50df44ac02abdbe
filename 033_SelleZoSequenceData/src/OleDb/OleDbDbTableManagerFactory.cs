/*
 * Creates OLE DB table managers from table definitions through one shared static instance, passing
 * null as the connection to each manager it builds.
 */
namespace SelleZo.Sequence.Data.OleDb
{
    internal sealed class OleDbDbTableManagerFactory : DbTableManagerFactory
    {
        internal static DbTableManagerFactory Instance { get { return instance; } }
        private static readonly DbTableManagerFactory instance = new OleDbDbTableManagerFactory();
        #region Methods

        public override DbTableManager Create(IDbDataTable definition)
        {
            return new OleDbDbTableManager(definition, null);
        }

        #endregion
    }
}

/*
 * Creates OLE DB database objects managers through one shared static instance. Each manager is
 * built from the given connection definition, with null passed as its connection.
 */
namespace SelleZo.Sequence.Data.OleDb
{
    internal sealed class OleDbDatabaseObjectsManagerFactory : DatabaseObjectsManagerFactory
    {
        internal static DatabaseObjectsManagerFactory Instance { get { return instance; } }
        private static readonly DatabaseObjectsManagerFactory instance = new OleDbDatabaseObjectsManagerFactory();

        #region Methods

        protected override DatabaseObjectsManager Create(IDbConnectionDefinition definition)
        {
            return new OleDbDatabaseObjectsManager(definition, null);
        }

        #endregion
    }
}

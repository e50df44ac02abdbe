/*
 * Creates Oracle database objects managers through one shared static instance. Each one is built
 * from the connection definition, with null passed as its connection.
 */
namespace SelleZo.Sequence.Data.Oracle
{
    internal sealed class OracleDatabaseObjectsManagerFactory : DatabaseObjectsManagerFactory
    {
        internal static DatabaseObjectsManagerFactory Instance { get { return instance; } }
        private static readonly DatabaseObjectsManagerFactory instance = new OracleDatabaseObjectsManagerFactory();

        #region Methods

        protected override DatabaseObjectsManager Create(IDbConnectionDefinition definition)
        {
            return new OracleDatabaseObjectsManager(definition, null);
        }

        #endregion
    }
}

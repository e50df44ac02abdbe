/*
 * Supplies one shared factory, built by the static initializer and exposed through Instance, whose
 * Create makes ODBC objects managers from a connection definition and always passes them a null
 * connection.
 */
namespace SelleZo.Sequence.Data.Odbc
{
    internal sealed class OdbcDatabaseObjectsManagerFactory : DatabaseObjectsManagerFactory
    {
        private static readonly DatabaseObjectsManagerFactory instance = new OdbcDatabaseObjectsManagerFactory();

        internal static DatabaseObjectsManagerFactory Instance
        {
            get
            {
                return instance;
            }
        }

        protected override DatabaseObjectsManager Create(IDbConnectionDefinition definition)
        {
            return new OdbcDatabaseObjectsManager(definition, null);
        }
    }
}

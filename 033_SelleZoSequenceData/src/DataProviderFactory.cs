using System.Collections.Specialized;
using SelleZo.Sequence.Data.Odbc;
using SelleZo.Sequence.Data.OleDb;
using SelleZo.Sequence.Data.Oracle;
using SelleZo.Sequence.Data.Sql;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Creates <see cref="DataProvider"/> instances by provider name.
    /// </summary>
    public sealed class DataProviderFactory
    {
        /// <summary>
        /// Creates the specified provider name.
        /// </summary>
        /// <param name="providerName">Name of the provider.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <returns></returns>
        public static DataProvider Create(string providerName, string connectionString)
        {
            // Both arguments are checked before the switch, so a missing key in configuration
            // fails as a null-or-empty argument error rather than as an unknown provider.
            Guard.ArgumentNotNullOrEmpty("providerName", providerName);
            Guard.ArgumentNotNullOrEmpty("connectionString", connectionString);

            // The match is exact and case-sensitive; any other spelling, including a different
            // casing of a known name, falls through to the default branch.
            switch (providerName)
            {
                case "System.Data.Odbc":
                    return new OdbcDataProvider(connectionString);
                case "System.Data.OleDb":
                    return new OleDbDataProvider(connectionString);
                case "System.Data.OracleClient":
                    return new OracleDataProvider(connectionString);
                case "System.Data.SqlClient":
                    return new SqlDataProvider(connectionString);
                default:
                    // ThrowUtil only builds the exception; the throw keyword here is what ends the
                    // method and satisfies the compiler that every path returns or throws.
                    throw ThrowUtil.ArgumentOutOfRangeException("providerName");
            }
        }

        /// <summary>
        /// Creates the specified config.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <returns></returns>
        public static DataProvider Create(NameValueCollection config)
        {
            // A NameValueCollection indexer yields null for an absent key, which the guard in the
            // other overload then rejects.
            var providerName = config["providerName"];
            var connectionString = config["connectionString"];
            return Create(providerName, connectionString);
        }
    }
}

/*
 * Stores and reads secrets through stored procedures on a SQL Server connection with Always
 * Encrypted column encryption turned on. Initialize must run first, because it builds the shared
 * SqlDataProvider that GetSecret and AddSecret both use. Secrets are held as strings in the
 * database and passed to callers as ASCII bytes.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Data.Sql;
using System.Text;

namespace SelleZo.Sequence.Security.Data.Sql
{
    internal sealed class SqlSecretsProviderDataProvider : ISecretsDataProvider
    {
        private SqlDataProvider provider;

        public void Initialize(NameValueCollection config)
        {
            // The caller's collection is copied so that rewriting the connection string leaves the
            // original unchanged.
            var configuration = new NameValueCollection(config);
            var sqlConnectionStringBuilder = new SqlConnectionStringBuilder(config["connectionString"]);
            // Column encryption works only with SqlClient connections, so the type check below
            // rejects other provider types.
            sqlConnectionStringBuilder.ColumnEncryptionSetting = SqlConnectionColumnEncryptionSetting.Enabled;
            configuration["connectionString"] = sqlConnectionStringBuilder.ToString();
            var sqlDataProvider = DataProviderFactory.Create(configuration);
            if (!(sqlDataProvider is SqlDataProvider))
            {
                throw new Exception("DataProvider type does not support column encryption feature: " + sqlDataProvider.GetType().Name);
            }
            provider = (SqlDataProvider)DataProviderFactory.Create(configuration);
        }

        public byte[] GetSecret(string key)
        {
            var secCmd = provider.CreateCommandByCommandType(CommandType.StoredProcedure, "sec.spSec_GetSecrets");
            secCmd.AddInParameter("@fldKey", DbType.String, key);
            var dt = provider.ExecuteDataSet(secCmd).Tables[0];
            // A missing key throws instead of returning null, and a null fldValue would fail the
            // string cast.
            if (dt.Rows.Count == 0)
            {
                throw new Exception("Unable to retrieve secret from database (key = " + key + ")");
            }
            var fldValue = (string)dt.Rows[0]["fldValue"];
            return Encoding.ASCII.GetBytes(fldValue);
        }

        public void AddSecret(string key, byte[] data)
        {
            var value = Encoding.ASCII.GetString(data);
            var secCmd = provider.CreateCommandByCommandType(CommandType.StoredProcedure, "sec.spSec_AddUpdateSecrets");
            secCmd.AddInParameter("@fldKey", DbType.String, key);
            secCmd.AddInParameter("@fldValue", DbType.String, value);
            // The add/update procedure runs through ExecuteDataSet, and its result is discarded.
            provider.ExecuteDataSet(secCmd);
        }
    }
}

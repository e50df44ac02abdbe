// Stands in for Microsoft.SqlServer.Management.Common.ServerConnection of SQL Server Management
// Objects (SMO), which no package serves with the System.Data.SqlClient API part 033 calls: runs
// statements and script batches on the SqlConnection it is given.
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace Microsoft.SqlServer.Management.Common
{
    public enum AutoDisconnectMode
    {
        DisconnectIfPooled,
        NoAutoDisconnect
    }

    public enum DatabaseEngineType
    {
        Unknown,
        Standalone,
        SqlAzureDatabase
    }

    [Flags]
    public enum ExecutionTypes
    {
        Default = 0,
        NoCommands = 1,
        ContinueOnError = 2
    }

    public class ServerConnection
    {
        private readonly SqlConnection connection;
        private DatabaseEngineType databaseEngineType;

        public ServerConnection(SqlConnection sqlConnection)
        {
            if (sqlConnection == null)
                throw new ArgumentNullException("sqlConnection");
            connection = sqlConnection;
            StatementTimeout = 600;
        }

        public SqlConnection SqlConnectionObject { get { return connection; } }

        /// <summary>
        /// This value is only stored: the connection stays open after each command whatever it
        /// holds, whereas SMO closes a pooled connection after each command under
        /// DisconnectIfPooled, which is its default.
        /// </summary>
        public AutoDisconnectMode AutoDisconnectMode { get; set; }

        /// <summary>
        /// Seconds a statement may run.
        /// </summary>
        public int StatementTimeout { get; set; }

        public string DatabaseName { get { return connection.Database; } }

        public bool IsOpen { get { return connection.State == ConnectionState.Open; } }

        /// <summary>
        /// SERVERPROPERTY('EngineEdition') 5 is an Azure SQL database.
        /// </summary>
        public DatabaseEngineType DatabaseEngineType
        {
            get
            {
                if (databaseEngineType == DatabaseEngineType.Unknown)
                {
                    object edition = ExecuteScalar("SELECT CAST(SERVERPROPERTY('EngineEdition') AS int)");
                    databaseEngineType = Convert.ToInt32(edition) == 5 ? DatabaseEngineType.SqlAzureDatabase : DatabaseEngineType.Standalone;
                }
                return databaseEngineType;
            }
        }

        public void Connect()
        {
            if (!IsOpen)
                connection.Open();
        }

        public void Disconnect()
        {
            if (IsOpen)
                connection.Close();
        }

        public SqlDataReader ExecuteReader(string sqlCommand)
        {
            return CreateCommand(sqlCommand).ExecuteReader();
        }

        public object ExecuteScalar(string sqlCommand)
        {
            using (SqlCommand command = CreateCommand(sqlCommand))
                return command.ExecuteScalar();
        }

        public int ExecuteNonQuery(string sqlCommand)
        {
            int affected = 0;
            foreach (string batch in SplitBatches(sqlCommand))
            {
                using (SqlCommand command = CreateCommand(batch))
                    affected += command.ExecuteNonQuery();
            }
            return affected;
        }

        /// <summary>
        /// Runs each script, batch by batch (batches are separated by GO lines); with
        /// ContinueOnError a failing batch does not stop the ones after it.
        /// </summary>
        public int[] ExecuteNonQuery(StringCollection sqlCommands, ExecutionTypes executionType)
        {
            var results = new int[sqlCommands.Count];
            for (int i = 0; i < sqlCommands.Count; i++)
            {
                foreach (string batch in SplitBatches(sqlCommands[i]))
                {
                    try
                    {
                        using (SqlCommand command = CreateCommand(batch))
                            results[i] += command.ExecuteNonQuery();
                    }
                    catch (SqlException)
                    {
                        if ((executionType & ExecutionTypes.ContinueOnError) == 0)
                            throw;
                    }
                }
            }
            return results;
        }

        private SqlCommand CreateCommand(string text)
        {
            Connect();
            return new SqlCommand(text, connection) { CommandTimeout = StatementTimeout };
        }

        private static string[] SplitBatches(string script)
        {
            return Array.FindAll(Regex.Split(script ?? string.Empty, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase),
                batch => batch.Trim().Length > 0);
        }
    }
}

/*
 * Extension methods that build ADO.NET parameters and commands for a DataProvider and run them
 * through the provider. Each parameter family (generic DbType, SqlDbType, OracleType) funnels into
 * one full-argument CreateParameter and ConfigureParameter pair, so the shorter overloads only
 * pick defaults for direction, size, nullability, source column and value. Command helpers create
 * a command from the provider's factory with CreateCommandByCommandType, attach any parameters,
 * and pass it to the provider's own ExecuteScalar, ExecuteReader, ExecuteNonQuery, ExecuteDataSet
 * or LoadDataSet. Synchronous wrappers dispose the command they built when the call returns. Begin
 * wrappers first check the provider for null and for async support, then pass the command on
 * without disposing it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using System.Data.SqlClient;

using SelleZo.Sequence.Data.Oracle;
using SelleZo.Sequence.Data.Sql;
using SelleZo.Sequence.Data.Utility;

using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Static holder for the extension methods; it keeps no fields, so every call works only on the
    /// command, parameter or provider passed to it.
    /// </summary>
    public static class DataProviderExtensions
    {
        #region AddInParameter

        /// <summary>
        /// Adds an input parameter with no value: the null passed on becomes DBNull.Value in
        /// ConfigureParameter, size is 0, and the eight-argument AddParameter marks it not
        /// nullable.
        /// </summary>
        public static void AddInParameter(this DbCommand command, string name, DbType dbType)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, String.Empty, DataRowVersion.Default, null);
        }

        /// <summary>
        /// Adds an input parameter carrying value, with size 0; a null value is sent as
        /// DBNull.Value, so C# null means database NULL.
        /// </summary>
        public static void AddInParameter(this DbCommand command, string name, DbType dbType, object value)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, String.Empty, DataRowVersion.Default, value);
        }

        /// <summary>
        /// Same as the value overload but with an explicit size, for example 50 for a string,
        /// written straight to DbParameter.Size.
        /// </summary>
        public static void AddInParameter(this DbCommand command, string name, DbType dbType, int size, object value)
        {
            AddParameter(command, name, dbType, size, ParameterDirection.Input, String.Empty, DataRowVersion.Default, value);
        }

        /// <summary>
        /// Input parameter bound to a DataRow column for data adapter updates: its value comes from
        /// sourceColumn in the given row version, so the value argument is null and, unlike the
        /// other input overloads, the parameter is marked nullable.
        /// </summary>
        public static void AddInParameter(this DbCommand command, string name, DbType dbType, string sourceColumn, DataRowVersion sourceVersion)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, true, 0, 0, sourceColumn, sourceVersion, null);
        }

        #endregion

        #region AddOutParameter

        /// <summary>
        /// Output parameter with size 0, direction Output, nullable, starting as DBNull.Value; its
        /// result is read from the parameter's Value after the command has run.
        /// </summary>
        public static void AddOutParameter(this DbCommand command, string name, DbType dbType)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Output, true, 0, 0, String.Empty, DataRowVersion.Default, DBNull.Value);
        }

        /// <summary>
        /// Output parameter with a size; use it for string or binary outputs, whose length is taken
        /// from Size.
        /// </summary>
        public static void AddOutParameter(this DbCommand command, string name, DbType dbType, int size)
        {
            AddParameter(command, name, dbType, size, ParameterDirection.Output, true, 0, 0, String.Empty, DataRowVersion.Default, DBNull.Value);
        }

        #endregion

        #region AddParameter

        /// <summary>
        /// Short form of the full AddParameter: nullable is fixed to false and precision and scale
        /// to 0, which is why the input overloads without sourceColumn end up not nullable.
        /// </summary>
        public static void AddParameter(this DbCommand command, string name, DbType dbType, int size, ParameterDirection direction, 
                                        string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            AddParameter(command, name, dbType, size, direction, false, 0, 0, sourceColumn, sourceVersion, value);
        }


        /// <summary>
        /// Builds the parameter through CreateParameter and only then adds it to
        /// command.Parameters, so if configuration throws, nothing is added to the collection.
        /// </summary>
        public static void AddParameter(this DbCommand command, string name, DbType dbType, int size, ParameterDirection direction,
                                        bool nullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            var param = CreateParameter(command, name, dbType, size, direction, nullable, precision, scale, sourceColumn, sourceVersion, value);

            command.Parameters.Add(param);
        }


        /// <summary>
        /// Creates the parameter from the command itself, so its concrete type matches the
        /// command's provider, then applies every setting through ConfigureParameter. The result is
        /// returned without being added to the command; AddParameter does that step.
        /// </summary>
        public static DbParameter CreateParameter(this DbCommand command, string name, DbType dbType, int size, ParameterDirection direction,
                                                  bool nullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            // Binds to the DbCommand, string overload below, which already sets ParameterName;
            // ConfigureParameter then sets the same name again.
            var param = command.CreateParameter(name);

            param.ConfigureParameter(name, dbType, size, direction, nullable, precision, scale, sourceColumn, sourceVersion, value);

            return param;
        }

        /// <summary>
        /// Wraps DbCommand.CreateParameter and names the result. The parameter is made by this
        /// command but is not placed in its Parameters collection.
        /// </summary>
        public static DbParameter CreateParameter(this DbCommand command, string name)
        {
            var parameter = command.CreateParameter();

            parameter.ParameterName = name;

            return parameter;
        }

        /// <summary>
        /// Copies all settings onto an existing parameter. Both the command-based and the
        /// factory-based creators call it, so parameters from either path are set up the same way.
        /// </summary>
        public static void ConfigureParameter(this DbParameter param, string name, DbType dbType, int size, ParameterDirection direction,
                                               bool nullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            param.ParameterName = name;
            param.DbType = dbType;
            param.Size = size;

            // Null is turned into DBNull.Value, so callers can pass null to mean database NULL;
            // for example AddInParameter(cmd, "@id", DbType.Int32, null) sends NULL rather than
            // leaving Value unset.
            param.Value = value ?? DBNull.Value;

            param.Direction = direction;
            param.IsNullable = nullable;
            // sourceColumn and sourceVersion only matter when a data adapter fills parameters from
            // DataRow values; the non-adapter overloads pass String.Empty and
            // DataRowVersion.Default.
            param.SourceColumn = sourceColumn;
            param.SourceVersion = sourceVersion;
        }

        /// <summary>
        /// Factory-based counterpart of CreateParameter(DbCommand, string): no command is needed,
        /// so parameters can be built first and then passed in a DbParameter array to the command
        /// and Execute helpers below.
        /// </summary>
        public static DbParameter CreateParameter(this DataProvider provider, string name)
        {
            var parameter = provider.Factory.CreateParameter();

            parameter.ParameterName = name;

            return parameter;
        }

        #endregion

        #region Create parameter wrappers

        /// <summary>
        /// Factory-built input parameter with no value (sent as DBNull.Value), size 0 and not
        /// nullable, meant for the params arrays of the helpers below.
        /// </summary>
        public static DbParameter CreateInParameter(this DataProvider provider, string name, DbType dbType)
        {
            return CreateParameter(provider, name, dbType, 0, ParameterDirection.Input, String.Empty, DataRowVersion.Default, null);
        }

        /// <summary>
        /// Factory-built input parameter with a value and size 0; null is stored as DBNull.Value by
        /// ConfigureParameter.
        /// </summary>
        public static DbParameter CreateInParameter(this DataProvider provider, string name, DbType dbType, object value)
        {
            return CreateParameter(provider, name, dbType, 0, ParameterDirection.Input, String.Empty, DataRowVersion.Default, value);
        }

        /// <summary>
        /// As above, with an explicit Size for variable-length values.
        /// </summary>
        public static DbParameter CreateInParameter(this DataProvider provider, string name, DbType dbType, int size, object value)
        {
            return CreateParameter(provider, name, dbType, size, ParameterDirection.Input, String.Empty, DataRowVersion.Default, value);
        }

        /// <summary>
        /// Factory-built input parameter mapped to a DataRow column and version, marked nullable,
        /// with no value of its own.
        /// </summary>
        public static DbParameter CreateInParameter(this DataProvider provider, string name, DbType dbType, string sourceColumn, DataRowVersion sourceVersion)
        {
            return CreateParameter(provider, name, dbType, 0, ParameterDirection.Input, true, 0, 0, sourceColumn, sourceVersion, null);
        }

        /// <summary>
        /// Factory-built output parameter, nullable, starting as DBNull.Value; keep a reference to
        /// it so its Value can be read after execution.
        /// </summary>
        public static DbParameter CreateOutParameter(this DataProvider provider, string name, DbType dbType)
        {
            return CreateParameter(provider, name, dbType, 0, ParameterDirection.Output, true, 0, 0, String.Empty, DataRowVersion.Default, DBNull.Value);
        }

        /// <summary>
        /// Output parameter with a size, for string or binary results whose length comes from Size.
        /// </summary>
        public static DbParameter CreateOutParameter(this DataProvider provider, string name, DbType dbType, int size)
        {
            return CreateParameter(provider, name, dbType, size, ParameterDirection.Output, true, 0, 0, String.Empty, DataRowVersion.Default, DBNull.Value);
        }

        /// <summary>
        /// Short form of the full factory overload with nullable false and precision and scale 0.
        /// </summary>
        public static DbParameter CreateParameter(this DataProvider provider, string name, DbType dbType, int size,
                                                  ParameterDirection direction, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            return CreateParameter(provider, name, dbType, size, direction, false, 0, 0, sourceColumn, sourceVersion, value);
        }

        /// <summary>
        /// Full factory overload that every CreateInParameter and CreateOutParameter above reaches.
        /// Unlike the command-based path it relies on ConfigureParameter alone to set the name.
        /// </summary>
        public static DbParameter CreateParameter(this DataProvider provider, string name, DbType dbType, int size,
                                                  ParameterDirection direction, bool nullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            var parameter = provider.Factory.CreateParameter();

            parameter.ConfigureParameter(name, dbType, size, direction, nullable, precision, scale, sourceColumn, sourceVersion, value);

            return parameter;
        }

        #endregion

        #region SqlDbType Wrappers

        /// <summary>
        /// SqlClient-typed input parameter with no value and size 0. These overloads take SqlDbType
        /// instead of DbType and, because command is a SqlCommand, bind to the SqlCommand
        /// AddParameter overloads further down.
        /// </summary>
        public static void AddInParameter(this SqlCommand command, string name, SqlDbType dbType)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, String.Empty, DataRowVersion.Default, null);
        }

        /// <summary>
        /// Input parameter with a size but no value, so it starts as DBNull.Value; its Value can be
        /// set through command.Parameters before execution.
        /// </summary>
        public static void AddInParameter(this SqlCommand command, string name, SqlDbType dbType, int size)
        {
            AddParameter(command, name, dbType, size, ParameterDirection.Input, String.Empty, DataRowVersion.Default, null);
        }

        /// <summary>
        /// Input parameter with a value and size 0; null becomes DBNull.Value.
        /// </summary>
        public static void AddInParameter(this SqlCommand command, string name, SqlDbType dbType, object value)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, String.Empty, DataRowVersion.Default, value);
        }

        /// <summary>
        /// Input parameter with both an explicit size and a value.
        /// </summary>
        public static void AddInParameter(this SqlCommand command, string name, SqlDbType dbType, int size, object value)
        {
            AddParameter(command, name, dbType, size, ParameterDirection.Input, String.Empty, DataRowVersion.Default, value);
        }
        
        /// <summary>
        /// Input parameter bound to a DataRow column and version, marked nullable, with no value.
        /// </summary>
        public static void AddInParameter(this SqlCommand command, string name, SqlDbType dbType, string sourceColumn, DataRowVersion sourceVersion)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, true, 0, 0, sourceColumn, sourceVersion, null);
        }

        /// <summary>
        /// SqlClient output parameter, size 0, nullable, starting as DBNull.Value.
        /// </summary>
        public static void AddOutParameter(this SqlCommand command, string name, SqlDbType dbType)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Output, true, 0, 0, String.Empty, DataRowVersion.Default, DBNull.Value);
        }

        /// <summary>
        /// Output parameter with a size, for nvarchar or varbinary outputs whose length is taken
        /// from Size.
        /// </summary>
        public static void AddOutParameter(this SqlCommand command, string name, SqlDbType dbType, int size)
        {
            AddParameter(command, name, dbType, size, ParameterDirection.Output, true, 0, 0, String.Empty, DataRowVersion.Default, DBNull.Value);
        }

        #endregion

        #region AddParameter

        /// <summary>
        /// Short form: nullable false, precision and scale 0.
        /// </summary>
        public static void AddParameter(this SqlCommand command, string name, SqlDbType dbType, int size, ParameterDirection direction,
                                string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            AddParameter(command, name, dbType, size, direction, false, 0, 0, sourceColumn, sourceVersion, value);
        }


        /// <summary>
        /// Builds the SqlParameter first, then adds it to command.Parameters; as with the DbCommand
        /// version, nothing is added if configuration throws.
        /// </summary>
        public static void AddParameter(this SqlCommand command, string name, SqlDbType dbType, int size, ParameterDirection direction,
                                        bool nullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            var param = CreateParameter(command, name, dbType, size, direction, nullable, precision, scale, sourceColumn, sourceVersion, value);

            command.Parameters.Add(param);
        }


        /// <summary>
        /// Command-based SqlParameter creator. The name comes from CreateParameter(SqlCommand,
        /// string), because the SqlParameter ConfigureParameter overload does not set
        /// ParameterName. The object is a SqlParameter even though the return type is DbParameter.
        /// </summary>
        public static DbParameter CreateParameter(this SqlCommand command, string name, SqlDbType dbType, int size, ParameterDirection direction,
                                                  bool nullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            // Binds to the SqlCommand overload below, which is more specific than the DbCommand
            // one, so param is a SqlParameter and the next call picks the SqlDbType
            // ConfigureParameter.
            var param = command.CreateParameter(name);

            param.ConfigureParameter(name, dbType, size, direction, nullable, precision, scale, sourceColumn, sourceVersion, value);

            return param;
        }

        /// <summary>
        /// Sets SqlDbType instead of DbType. The name argument is not applied here, so callers must
        /// set ParameterName themselves, as both creators in this region do.
        /// </summary>
        public static void ConfigureParameter(this SqlParameter param, string name, SqlDbType dbType, int size, ParameterDirection direction,
                                        bool nullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            // In SqlClient, setting SqlDbType also updates the parameter's DbType, so only one of
            // the two is set.
            param.SqlDbType = dbType;
            param.Size = size;

            // Same null-to-DBNull.Value rule as the DbType overload.
            param.Value = value ?? DBNull.Value;

            param.Direction = direction;
            param.IsNullable = nullable;
            param.SourceColumn = sourceColumn;
            param.SourceVersion = sourceVersion;
        }

        /// <summary>
        /// SqlCommand.CreateParameter already returns a SqlParameter, so no cast is needed; the
        /// parameter is named but not added to the command.
        /// </summary>
        public static SqlParameter CreateParameter(this SqlCommand command, string name)
        {
            var parameter = command.CreateParameter();

            parameter.ParameterName = name;

            return parameter;
        }


        /// <summary>
        /// Internal factory-based SqlParameter helpers start here. Input parameter with no value,
        /// size 0, not nullable; resolves to the eight-argument SqlDataProvider CreateParameter
        /// below.
        /// </summary>
        internal static SqlParameter CreateInParameter(this SqlDataProvider provider, string name, SqlDbType dbType)
        {
            return CreateParameter(provider, name, dbType, 0, ParameterDirection.Input, String.Empty, DataRowVersion.Default, null);
        }

        /// <summary>
        /// Input parameter with a size and no value, starting as DBNull.Value.
        /// </summary>
        internal static SqlParameter CreateInParameter(this SqlDataProvider provider, string name, SqlDbType dbType, int size)
        {
            return CreateParameter(provider, name, dbType, size, ParameterDirection.Input, String.Empty, DataRowVersion.Default, null);
        }

        /// <summary>
        /// Input parameter with a value and size 0; returned as DbParameter even though the object
        /// built is a SqlParameter.
        /// </summary>
        internal static DbParameter CreateInParameter(this SqlDataProvider provider, string name, SqlDbType dbType, object value)
        {
            return CreateParameter(provider, name, dbType, 0, ParameterDirection.Input, String.Empty, DataRowVersion.Default, value);
        }

        /// <summary>
        /// Input parameter with both size and value, also returned as DbParameter.
        /// </summary>
        internal static DbParameter CreateInParameter(this SqlDataProvider provider, string name, SqlDbType dbType, int size, object value)
        {
            return CreateParameter(provider, name, dbType, size, ParameterDirection.Input, String.Empty, DataRowVersion.Default, value);
        }

        /// <summary>
        /// Input parameter mapped to a DataRow column and version, nullable, with no value.
        /// </summary>
        internal static SqlParameter CreateInParameter(this SqlDataProvider provider, string name, SqlDbType dbType, string sourceColumn, DataRowVersion sourceVersion)
        {
            return CreateParameter(provider, name, dbType, 0, ParameterDirection.Input, true, 0, 0, sourceColumn, sourceVersion, null);
        }
        
        /// <summary>
        /// Output parameter, size 0, nullable, initial value DBNull.Value.
        /// </summary>
        internal static SqlParameter CreateOutParameter(this SqlDataProvider provider, string name, SqlDbType dbType)
        {
            return CreateParameter(provider, name, dbType, 0, ParameterDirection.Output, true, 0, 0, String.Empty, DataRowVersion.Default, DBNull.Value);
        }
        /// <summary>
        /// Output parameter with a size, for variable-length outputs.
        /// </summary>
        internal static SqlParameter CreateOutParameter(this SqlDataProvider provider, string name, SqlDbType dbType, int size)
        {
            return CreateParameter(provider, name, dbType, size, ParameterDirection.Output, true, 0, 0, String.Empty, DataRowVersion.Default, DBNull.Value);
        }

        /// <summary>
        /// Short form with nullable false and precision and scale 0.
        /// </summary>
        internal static SqlParameter CreateParameter(this SqlDataProvider provider, string name, SqlDbType dbType, int size,
                                        ParameterDirection direction, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            return CreateParameter(provider, name, dbType, size, direction, false, 0, 0, sourceColumn, sourceVersion, value);
        }

        /// <summary>
        /// Full SqlDataProvider overload. Precondition: provider.Factory must create SqlParameter
        /// instances, otherwise the cast throws InvalidCastException.
        /// </summary>
        internal static SqlParameter CreateParameter(this SqlDataProvider provider, string name, SqlDbType dbType, int size,
                                        ParameterDirection direction, bool nullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            var parameter = (SqlParameter)provider.Factory.CreateParameter();

            // Named here because the SqlParameter ConfigureParameter overload does not set
            // ParameterName.
            parameter.ParameterName = name;

            parameter.ConfigureParameter(name, dbType, size, direction, nullable, precision, scale, sourceColumn, sourceVersion, value);

            return parameter;
        }

        #endregion

        #region OracleType Wrappers

        /// <summary>
        /// Oracle counterpart. The provider's factory must produce OracleParameter instances for
        /// the cast to succeed; the name and shared settings go through the DbType
        /// ConfigureParameter.
        /// </summary>
        internal static OracleParameter CreateParameter(this OracleDataProvider provider, string name, OracleType oracleType, int size,
                                  ParameterDirection direction, bool nullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            var parameter = (OracleParameter)provider.Factory.CreateParameter();

            // ConfigureParameter needs a DbType, so AnsiString is passed; the OracleType
            // assignment that follows takes over the type.
            parameter.ConfigureParameter(name, DbType.AnsiString, size, direction, nullable, precision, scale, sourceColumn, sourceVersion, value);

            // Set after ConfigureParameter so the provider-specific type is the one left in
            // effect; in OracleClient the DbType and OracleType setters update each other, so the
            // last one assigned wins.
            parameter.OracleType = oracleType;

            return parameter;
        }

        #endregion

        #region CreateCommandByCommandType

        /// <summary>
        /// Builds a command with no parameters by delegating to the params overload with a null
        /// array, which skips AddRange.
        /// </summary>
        public static DbCommand CreateCommandByCommandType(this DataProvider provider, CommandType commandType, string commandText)
        {
            // Create the DbCommand
            var command = provider.Factory.CreateCommand();

            command.CommandType = commandType;
            command.CommandText = commandText;

            return CreateCommandByCommandType(provider, commandType, commandText, null);
        }
        
        /// <summary>
        /// Creates the command from the provider's factory, so its type matches the provider, and
        /// sets its type and text. No Connection is set here. parameters may be null, in which case
        /// nothing is added, or empty: a params call with no extra arguments yields a zero-length
        /// array, and AddRange then adds nothing.
        /// </summary>
        public static DbCommand CreateCommandByCommandType(this DataProvider provider, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            // Create the DbCommand
            var command = provider.Factory.CreateCommand();

            command.CommandType = commandType;
            command.CommandText = commandText;

            // The null check is needed by the parameterless overload above, which passes null
            // explicitly.
            if (parameters != null)
            {
                command.Parameters.AddRange(parameters);
            }

            return command;
        }

        #endregion

        #region CreateSqlStringCommand

        /// <summary>
        /// Text command for a SQL string; query is checked by Guard.ArgumentNotNullOrEmpty before
        /// any command is built.
        /// </summary>
        public static DbCommand CreateSqlStringCommand(this DataProvider provider, string query)
        {
            Guard.ArgumentNotNullOrEmpty("query", query);

            return CreateCommandByCommandType(provider, CommandType.Text, query);
        }

        /// <summary>
        /// Text command with parameters. This array is not params, so callers pass an array, or
        /// null, explicitly.
        /// </summary>
        public static DbCommand CreateSqlStringCommand(this DataProvider provider, string query, DbParameter[] parameters)
        {
            Guard.ArgumentNotNullOrEmpty("query", query);

            return CreateCommandByCommandType(provider, CommandType.Text, query, parameters);
        }

        #endregion

        #region CreateStoredProcCommand

        /// <summary>
        /// Stored procedure command with no parameters: the procedure name becomes CommandText and
        /// CommandType is StoredProcedure.
        /// </summary>
        public static DbCommand CreateStoredProcCommand(this DataProvider provider, string storedProcedureName)
        {
            Guard.ArgumentNotNullOrEmpty("storedProcedureName", storedProcedureName);

            return CreateCommandByCommandType(provider, CommandType.StoredProcedure, storedProcedureName);
        }

        /// <summary>
        /// Stored procedure command with parameters; every storedProcedureName-based Execute and
        /// Begin wrapper in this file builds its command through this overload.
        /// </summary>
        public static DbCommand CreateStoredProcCommand(this DataProvider provider, string storedProcedureName, params DbParameter[] parameters)
        {
            Guard.ArgumentNotNullOrEmpty("storedProcedureName", storedProcedureName);

            return CreateCommandByCommandType(provider, CommandType.StoredProcedure, storedProcedureName, parameters);
        }

        #endregion

        #region ExecuteScalar methods

        /// <summary>
        /// Runs a stored procedure and returns the provider's scalar result. The command is built
        /// here and disposed when the using block ends, after the provider has returned the value.
        /// </summary>
        public static object ExecuteScalar(this DataProvider provider, string storedProcedureName, params DbParameter[] parameters)
        {
            using (var command = provider.CreateStoredProcCommand(storedProcedureName, parameters))
            {
                return provider.ExecuteScalar(command);
            }
        }

        /// <summary>
        /// Same as above inside transaction; the transaction goes to the provider's ExecuteScalar
        /// and is not set on the command here.
        /// </summary>
        public static object ExecuteScalar(this DataProvider provider, DbTransaction transaction, string storedProcedureName, params DbParameter[] parameters)
        {
            using (var command = provider.CreateStoredProcCommand(storedProcedureName, parameters))
            {
                return provider.ExecuteScalar(command, transaction);
            }
        }

        /// <summary>
        /// Scalar result for a parameterless command whose kind, Text or StoredProcedure, comes
        /// from commandType.
        /// </summary>
        public static object ExecuteScalar(this DataProvider provider, CommandType commandType, string commandText)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText))
            {
                return provider.ExecuteScalar(command);
            }
        }

        /// <summary>
        /// Scalar with parameters; for example a Text query with one parameter p builds one command
        /// holding p, runs it and disposes it.
        /// </summary>
        public static object ExecuteScalar(this DataProvider provider, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText, parameters))
            {
                return provider.ExecuteScalar(command);
            }
        }

        /// <summary>
        /// Parameterless scalar call run inside the given transaction by the provider.
        /// </summary>
        public static object ExecuteScalar(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText))
            {
                return provider.ExecuteScalar(command, transaction);
            }
        }

        /// <summary>
        /// Scalar with both a transaction and parameters; the command is disposed after the value
        /// is returned.
        /// </summary>
        public static object ExecuteScalar(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText, parameters))
            {
                return provider.ExecuteScalar(command, transaction);
            }
        }

        #endregion

        #region BeginExecuteScalar methods

        /// <summary>
        /// Starts an asynchronous scalar call on a stored procedure. The order matters: the
        /// provider is checked for null, then for SupportsAsync, and only then is a command built,
        /// so a provider without async support throws before any command exists.
        /// </summary>
        public static IAsyncResult BeginExecuteScalar(this DataProvider provider, string storedProcedureName, AsyncCallback callback, object state, params DbParameter[] parameters)
        {
            Guard.ArgumentNotNull("provider", provider);

            // When the provider reports no async support, the exception from
            // DbThrowUtil.AsyncOperationsNotSupported is thrown; there is no synchronous fallback.
            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            // Not in a using block, unlike the synchronous wrappers: the command has to stay
            // usable after this method returns while the operation is pending.
            var command = provider.CreateStoredProcCommand(storedProcedureName, parameters);

            // The final true marks a command built by this method; the overloads that take a
            // caller's command pass false instead.
            return provider.BeginExecuteScalarInternal(command, callback, state, true);
        }

        /// <summary>
        /// Asynchronous scalar stored procedure call inside a transaction, with the same null and
        /// SupportsAsync checks first.
        /// </summary>
        public static IAsyncResult BeginExecuteScalar(this DataProvider provider, DbTransaction transaction, string storedProcedureName, AsyncCallback callback, object state, params DbParameter[] parameters)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateStoredProcCommand(storedProcedureName, parameters);

            return provider.BeginExecuteScalarInternal(command, transaction, callback, state, true);
        }

        /// <summary>
        /// Asynchronous scalar call on a parameterless command of the given type.
        /// </summary>
        public static IAsyncResult BeginExecuteScalar(this DataProvider provider, CommandType commandType, string commandText, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateCommandByCommandType(commandType, commandText);

            return provider.BeginExecuteScalarInternal(command, callback, state, true);
        }

        /// <summary>
        /// Asynchronous scalar call on a command of the given type with parameters.
        /// </summary>
        public static IAsyncResult BeginExecuteScalar(this DataProvider provider, CommandType commandType, string commandText, AsyncCallback callback, object state, params DbParameter[] parameters)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateCommandByCommandType(commandType, commandText, parameters);

            return provider.BeginExecuteScalarInternal(command, callback, state, true);
        }

        /// <summary>
        /// Asynchronous parameterless scalar call inside a transaction.
        /// </summary>
        public static IAsyncResult BeginExecuteScalar(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateCommandByCommandType(commandType, commandText);

            return provider.BeginExecuteScalarInternal(command, transaction, callback, state, true);
        }

        /// <summary>
        /// Asynchronous scalar call with a transaction and parameters.
        /// </summary>
        public static IAsyncResult BeginExecuteScalar(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText, AsyncCallback callback, object state, params DbParameter[] parameters)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateCommandByCommandType(commandType, commandText, parameters);

            return provider.BeginExecuteScalarInternal(command, transaction, callback, state, true);
        }

        #endregion

        #region ExecuteReader methods

        /// <summary>
        /// Runs a stored procedure and returns the reader produced by the provider's ExecuteReader;
        /// the command built here is disposed when the method returns.
        /// </summary>
        public static IDataReader ExecuteReader(this DataProvider provider, string storedProcedureName, params DbParameter[] parameters)
        {
            using (var command = provider.CreateStoredProcCommand(storedProcedureName, parameters))
            {
                return provider.ExecuteReader(command);
            }
        }

        /// <summary>
        /// Reader for a stored procedure run inside transaction.
        /// </summary>
        public static IDataReader ExecuteReader(this DataProvider provider, DbTransaction transaction, string storedProcedureName, params DbParameter[] parameters)
        {
            using (var command = provider.CreateStoredProcCommand(storedProcedureName, parameters))
            {
                return provider.ExecuteReader(command, transaction);
            }
        }
        
        /// <summary>
        /// Reader for a parameterless command of the given type.
        /// </summary>
        public static IDataReader ExecuteReader(this DataProvider provider, CommandType commandType, string commandText)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText))
            {
                return provider.ExecuteReader(command);
            }
        }

        /// <summary>
        /// Reader for a command of the given type with parameters.
        /// </summary>
        public static IDataReader ExecuteReader(this DataProvider provider, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText, parameters))
            {
                return provider.ExecuteReader(command);
            }
        }

        /// <summary>
        /// Reader for a parameterless command inside a transaction.
        /// </summary>
        public static IDataReader ExecuteReader(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText))
            {
                return provider.ExecuteReader(command, transaction);
            }
        }

        /// <summary>
        /// Reader for a command with a transaction and parameters.
        /// </summary>
        public static IDataReader ExecuteReader(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText, parameters))
            {
                return provider.ExecuteReader(command, transaction);
            }
        }

        #endregion

        #region BeginExecuteReader methods

        /// <summary>
        /// Starts an asynchronous reader on a stored procedure; null and SupportsAsync are checked
        /// before the command is built, and the command is not disposed here.
        /// </summary>
        public static IAsyncResult BeginExecuteReader(this DataProvider provider, string storedProcedureName, AsyncCallback callback, object state, params DbParameter[] parameters)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateStoredProcCommand(storedProcedureName, parameters);

            return provider.BeginExecuteReaderInternal(command, callback, state, true);
        }
        
        /// <summary>
        /// Asynchronous reader on a stored procedure inside a transaction.
        /// </summary>
        public static IAsyncResult BeginExecuteReader(this DataProvider provider, DbTransaction transaction, string storedProcedureName, AsyncCallback callback, object state, params DbParameter[] parameters)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateStoredProcCommand(storedProcedureName, parameters);

            return provider.BeginExecuteReaderInternal(command, transaction, callback, state, true);
        }

        /// <summary>
        /// Asynchronous reader on a parameterless command of the given type.
        /// </summary>
        public static IAsyncResult BeginExecuteReader(this DataProvider provider, CommandType commandType, string commandText, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateCommandByCommandType(commandType, commandText);

            return provider.BeginExecuteReaderInternal(command, callback, state, true);
        }

        /// <summary>
        /// Asynchronous reader with parameters; the last argument is true because the command was
        /// built here.
        /// </summary>
        public static IAsyncResult BeginExecuteReader(this DataProvider provider, CommandType commandType, string commandText, AsyncCallback callback, object state, params DbParameter[] parameters)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateCommandByCommandType(commandType, commandText, parameters);

            return provider.BeginExecuteReaderInternal(command, callback, state, true);
        }

        /// <summary>
        /// Asynchronous reader on a parameterless command inside a transaction.
        /// </summary>
        public static IAsyncResult BeginExecuteReader(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateCommandByCommandType(commandType, commandText);

            return provider.BeginExecuteReaderInternal(command, transaction, callback, state, true);
        }

        /// <summary>
        /// Asynchronous reader with a transaction and parameters.
        /// </summary>
        public static IAsyncResult BeginExecuteReader(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText, AsyncCallback callback, object state, params DbParameter[] parameters)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateCommandByCommandType(commandType, commandText, parameters);

            return provider.BeginExecuteReaderInternal(command, transaction, callback, state, true);
        }

        #endregion

        #region ExecuteNonQuery methods

        /// <summary>
        /// Runs a stored procedure and returns the int from the provider's ExecuteNonQuery; the
        /// command is disposed afterwards.
        /// </summary>
        public static int ExecuteNonQuery(this DataProvider provider, string storedProcedureName, params DbParameter[] parameters)
        {
            using (var command = provider.CreateStoredProcCommand(storedProcedureName, parameters))
            {
                return provider.ExecuteNonQuery(command);
            }
        }
        

        /// <summary>
        /// Non-query stored procedure inside transaction.
        /// </summary>
        public static int ExecuteNonQuery(this DataProvider provider, DbTransaction transaction, string storedProcedureName, params DbParameter[] parameters)
        {
            using (var command = provider.CreateStoredProcCommand(storedProcedureName, parameters))
            {
                return provider.ExecuteNonQuery(command, transaction);
            }
        }

        /// <summary>
        /// Non-query for a parameterless command of the given type.
        /// </summary>
        public static int ExecuteNonQuery(this DataProvider provider, CommandType commandType, string commandText)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText))
            {
                return provider.ExecuteNonQuery(command);
            }
        }

        /// <summary>
        /// Non-query for a command of the given type with parameters.
        /// </summary>
        public static int ExecuteNonQuery(this DataProvider provider, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText, parameters))
            {
                return provider.ExecuteNonQuery(command);
            }
        }

        /// <summary>
        /// Parameterless non-query inside a transaction.
        /// </summary>
        public static int ExecuteNonQuery(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText))
            {
                return provider.ExecuteNonQuery(command, transaction);
            }
        }

        /// <summary>
        /// Non-query with a transaction and parameters.
        /// </summary>
        public static int ExecuteNonQuery(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText, parameters))
            {
                return provider.ExecuteNonQuery(command, transaction);
            }
        }

        #endregion

        #region BeginExecuteNonQuery methods

        /// <summary>
        /// Starts an asynchronous non-query on a stored procedure; same null and SupportsAsync
        /// checks, command built here and left undisposed.
        /// </summary>
        public static IAsyncResult BeginExecuteNonQuery(this DataProvider provider, string storedProcedureName, AsyncCallback callback, object state, params DbParameter[] parameters)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateStoredProcCommand(storedProcedureName, parameters);

            return provider.BeginExecuteNonQueryInternal(command, callback, state, true);
        }
        
        /// <summary>
        /// Asynchronous non-query stored procedure inside a transaction.
        /// </summary>
        public static IAsyncResult BeginExecuteNonQuery(this DataProvider provider, DbTransaction transaction, string storedProcedureName, AsyncCallback callback, object state, params DbParameter[] parameters)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateStoredProcCommand(storedProcedureName, parameters);

            return provider.BeginExecuteNonQueryInternal(command, transaction, callback, state, true);
        }

        /// <summary>
        /// Asynchronous non-query on a parameterless command of the given type.
        /// </summary>
        public static IAsyncResult BeginExecuteNonQuery(this DataProvider provider, CommandType commandType, string commandText, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateCommandByCommandType(commandType, commandText);

            return provider.BeginExecuteNonQueryInternal(command, callback, state, true);
        }

        /// <summary>
        /// Asynchronous non-query with parameters.
        /// </summary>
        public static IAsyncResult BeginExecuteNonQuery(this DataProvider provider, CommandType commandType, string commandText, AsyncCallback callback, object state, params DbParameter[] parameters)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateCommandByCommandType(commandType, commandText, parameters);

            return provider.BeginExecuteNonQueryInternal(command, callback, state, true);
        }

        /// <summary>
        /// Asynchronous parameterless non-query inside a transaction.
        /// </summary>
        public static IAsyncResult BeginExecuteNonQuery(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateCommandByCommandType(commandType, commandText);

            return provider.BeginExecuteNonQueryInternal(command, transaction, callback, state, true);
        }

        /// <summary>
        /// Asynchronous non-query with a transaction and parameters.
        /// </summary>
        public static IAsyncResult BeginExecuteNonQuery(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText, AsyncCallback callback, object state, params DbParameter[] parameters)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            var command = provider.CreateCommandByCommandType(commandType, commandText, parameters);

            return provider.BeginExecuteNonQueryInternal(command, transaction, callback, state, true);
        }

        /// <summary>
        /// Begins a non-query on a command the caller built, so no command is created here and the
        /// last argument is false, matching that the command came from outside.
        /// </summary>
        public static IAsyncResult BeginExecuteNonQuery(this DataProvider provider, DbCommand command, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            return provider.BeginExecuteNonQueryInternal(command, callback, state, false);
        }

        /// <summary>
        /// Same as above inside transaction; the command passed in is not checked here beyond what
        /// BeginExecuteNonQueryInternal does.
        /// </summary>
        public static IAsyncResult BeginExecuteNonQuery(this DataProvider provider, DbCommand command, DbTransaction transaction, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull("provider", provider);

            if (!provider.SupportsAsync)
            {
                throw DbThrowUtil.AsyncOperationsNotSupported();
            }

            return provider.BeginExecuteNonQueryInternal(command, transaction, callback, state, false);
        }

        #endregion
        
        #region ExecuteDataSet methods

        /// <summary>
        /// Returns a new data adapter from the provider's factory, with none of its select, insert,
        /// update or delete commands set.
        /// </summary>
        public static DbDataAdapter GetDataAdapter(this DataProvider provider)
        {
            return provider.Factory.CreateDataAdapter();
        }

        /// <summary>
        /// Returns the DataSet filled by the provider's ExecuteDataSet for a parameterless command;
        /// the command is disposed after the provider returns.
        /// </summary>
        public static DataSet ExecuteDataSet(this DataProvider provider, CommandType commandType, string commandText)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText))
            {
                return provider.ExecuteDataSet(command);
            }
        }

        /// <summary>
        /// DataSet for a command of the given type with parameters.
        /// </summary>
        public static DataSet ExecuteDataSet(this DataProvider provider, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText, parameters))
            {
                return provider.ExecuteDataSet(command);
            }
        }

        /// <summary>
        /// DataSet for a parameterless command inside a transaction.
        /// </summary>
        public static DataSet ExecuteDataSet(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText))
            {
                return provider.ExecuteDataSet(command, transaction);
            }
        }

        /// <summary>
        /// DataSet with a transaction and parameters.
        /// </summary>
        public static DataSet ExecuteDataSet(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText, parameters))
            {
                return provider.ExecuteDataSet(command, transaction);
            }
        }

        /// <summary>
        /// DataSet for a stored procedure with optional parameters; an empty params array adds
        /// none.
        /// </summary>
        public static DataSet ExecuteDataSet(this DataProvider provider, string storedProcedureName, params DbParameter[] parameters)
        {
            using (var command = provider.CreateStoredProcCommand(storedProcedureName, parameters))
            {
                return provider.ExecuteDataSet(command);
            }
        }

        /// <summary>
        /// DataSet for a stored procedure run inside transaction.
        /// </summary>
        public static DataSet ExecuteDataSet(this DataProvider provider, DbTransaction transaction, string storedProcedureName, params DbParameter[] parameters)
        {
            using (var command = provider.CreateStoredProcCommand(storedProcedureName, parameters))
            {
                return provider.ExecuteDataSet(command, transaction);
            }
        }

        #endregion

        #region LoadDataSet methods

        /// <summary>
        /// Fills the caller's dataSet instead of returning a new one; tableNames says which tables
        /// receive the results and is passed, with transaction last, to the provider's LoadDataSet.
        /// </summary>
        public static void LoadDataSet(this DataProvider provider, DbTransaction transaction, DataSet dataSet, string[] tableNames, CommandType commandType, string commandText)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText))
            {
                provider.LoadDataSet(command, dataSet, tableNames, transaction);
            }
        }

        /// <summary>
        /// Same as above with parameters attached to the command before loading; the command is
        /// disposed once loading returns.
        /// </summary>
        public static void LoadDataSet(this DataProvider provider, DbTransaction transaction, DataSet dataSet, string[] tableNames, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            using (var command = provider.CreateCommandByCommandType(commandType, commandText, parameters))
            {
                provider.LoadDataSet(command, dataSet, tableNames, transaction);
            }
        }

        #endregion
    }
}

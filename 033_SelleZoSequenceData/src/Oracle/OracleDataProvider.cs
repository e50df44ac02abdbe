/*
 * Binds the base data provider to System.Data.OracleClient and makes sure stored procedure
 * commands carry an output ref cursor parameter, so their rows can be read. Each of the six
 * reader, data set and load overrides first runs PrepareCWRefCursor on the command and then
 * delegates to the base. Readers are also wrapped in OracleDataReaderWrapper. The cursor is added
 * only when no parameter of the command is already of cursor type, so preparing the same command
 * twice adds at most one. ExecuteNonQuery and ExecuteScalar are not overridden, so they get no
 * cursor.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;

namespace SelleZo.Sequence.Data.Oracle
{
    internal sealed class OracleDataProvider : DataProvider
    {
        #region Fields

        /// <summary>
        /// Name of the output cursor parameter appended to stored procedure commands that declare
        /// no cursor of their own.
        /// </summary>
        private const string RefCursorName = "cur_OUT";

        #endregion

        #region Constructors

        internal OracleDataProvider()
            : base("System.Data.OracleClient") { }

        internal OracleDataProvider(System.String connectionString)
            : base("System.Data.OracleClient", connectionString) { }

        #endregion

        #region Methods

        public override IDataReader ExecuteReader(DbCommand command)
        {
            PrepareCWRefCursor(command);

            // The cast throws InvalidCastException if the base returns anything other than an
            // OracleDataReader.
            return new OracleDataReaderWrapper((OracleDataReader) base.ExecuteReader(command));
        }

        public override IDataReader ExecuteReader(DbCommand command, DbTransaction transaction)
        {
            PrepareCWRefCursor(command);

            return new OracleDataReaderWrapper((OracleDataReader) base.ExecuteReader(command, transaction));
        }

        public override DataSet ExecuteDataSet(DbCommand command)
        {
            PrepareCWRefCursor(command);

            return base.ExecuteDataSet(command);
        }

        public override DataSet ExecuteDataSet(DbCommand command, DbTransaction transaction)
        {
            PrepareCWRefCursor(command);

            return base.ExecuteDataSet(command, transaction);
        }

        public override void LoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames)
        {
            PrepareCWRefCursor(command);

            base.LoadDataSet(command, dataSet, tableNames);
        }

        public override void LoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames, DbTransaction transaction)
        {
            PrepareCWRefCursor(command);

            base.LoadDataSet(command, dataSet, tableNames, transaction);
        }

        /// <summary>
        /// A null command throws ArgumentNullException. Commands of any type other than
        /// StoredProcedure are left unchanged.
        /// </summary>
        private void PrepareCWRefCursor(DbCommand command)
        {
            #region Validations

            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            #endregion

            if (CommandType.StoredProcedure == command.CommandType)
            {
                // On stored procedure always need to ask if need to add the cursor parameter.
                if (QueryProcedureNeedsCursorParameter(command))
                {
                    // Appended after any parameters the caller already added.
                    command.Parameters.Add(
                        this.CreateParameter(
                        RefCursorName,
                        OracleType.Cursor,
                        0,
                        ParameterDirection.Output,
                        true,
                        0,
                        0,
                        String.Empty,
                        DataRowVersion.Default,
                        Convert.DBNull));
                }
            }
        }

        private static object ConvertGuidToByteArray(object value)
        {
            return !(value is DBNull) && value != null
                ? ((Guid)value).ToByteArray()
                : Convert.DBNull;
        }

        private static object ConvertByteArrayToGuid(object value)
        {
            byte[] parsedValue = (byte[])value;

            return parsedValue.Length == 0
                ? DBNull.Value
                : new Guid(parsedValue);
        }


        /// <summary>
        /// Stops at the first parameter of OracleType.Cursor and returns true only when none was
        /// found, so an empty parameter list also gets the cursor. The foreach casts each parameter
        /// to OracleParameter, so a parameter of another type throws.
        /// </summary>
        private static bool QueryProcedureNeedsCursorParameter(System.Data.Common.DbCommand command)
        {
            bool refCursorFound = false;

            foreach (OracleParameter parameter in command.Parameters)
            {
                if (OracleType.Cursor == parameter.OracleType)
                {
                    refCursorFound = true;

                    break;
                }
            }

            return !refCursorFound;
        }

        #endregion
    }
}

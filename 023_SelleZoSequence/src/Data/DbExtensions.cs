using System;
using System.Collections.Generic;
using System.Data;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Extension methods to <see cref="IDataReader"/> and <see cref="IDbDefinition"/> objects.
    /// </summary>
    public static class DbExtensions
    {
        /// <summary>
        /// Creates the table manager for the specified definition.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <returns>A <see cref="DbTableManager"/> object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="definition"/> is null.</exception>
        public static DbTableManager CreateTableManager(this DbTableDataSourceDefinition definition)
        {
            return DbTableManagerFactory.CreateDataTableManager(definition);
        }

        internal static DatabaseObjectsManager CreateDataObjectManager(this IDbConnectionDefinition definition)
        {
            return DatabaseObjectsManagerFactory.CreateDataObjectManager(definition);
        }

        /// <summary>
        /// Gets a value indicates whether the value of the specified column is null.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>
        /// 	<c>true</c> if the value of the specified column is null; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="columnName"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="columnName"/> is <see cref="String.Empty"/>.</exception>
        public static bool IsDbNull(this IDataReader reader, string columnName)
        {
            Utility.Guard.ArgumentNotNullOrEmpty("columnName", columnName);
            // Indexing by name throws if the column does not exist; a missing column is not
            // reported as null.
            return reader[columnName] == DBNull.Value;
        }

        /// <summary>
        /// Gets the Guid value of the specified column
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="columnName">Name of the column.</param>
        public static Guid GetGuid(this IDataReader reader, string columnName)
        {
            Utility.Guard.ArgumentNotNullOrEmpty("columnName", columnName);
            // Goes through ToString, so a DBNull column gives an empty string and the Guid
            // constructor throws.
            return new Guid(reader[columnName].ToString());
        }

        /// <summary>
        /// Gets the value of the specified column in native format.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="reader">The reader.</param>
        /// <param name="i">The column index.</param>
        /// <returns>The value of the column.</returns>
        public static T Get<T>(this IDataReader reader, int i)
        {
            return Convert<T>(reader[i]);
        }

        /// <summary>
        /// Gets the nullable value of the specified column in native format.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="reader">The reader.</param>
        /// <param name="i">The column index.</param>
        /// <returns>The value of the column.</returns>
        public static T? GetNullable<T>(this IDataReader reader, int i) where T : struct
        {
            return ConvertNullable<T>(reader[i]);
        }

        /// <summary>
        /// Gets the value of the specified column in native format.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="reader">The reader.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>The value of the column.</returns>
        public static T Get<T>(this IDataReader reader, string columnName)
        {
            return Convert<T>(reader[columnName]);
        }

        /// <summary>
        /// Gets the nullable value of the specified column in native format.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="reader">The reader.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>The value of the column.</returns>
        public static T? GetNullable<T>(this IDataReader reader, string columnName) where T : struct
        {
            return ConvertNullable<T>(reader[columnName]);
        }

        /// <summary>
        /// Get the output value of the specified parameter.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="parameter">The parameter.</param>
        /// <returns>The output value of the specified parameter.</returns>        
        public static T GetValue<T>(this IDataParameter parameter)
        {
            return Convert<T>(parameter.Value);
        }

        /// <summary>
        /// Get the output value of the specified parameter.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="parameter">The parameter.</param>
        /// <returns>The output value of the specified parameter.</returns>        
        public static T? GetNullableValue<T>(this IDataParameter parameter) where T : struct
        {
            return ConvertNullable<T>(parameter.Value);
        }

        /// <summary>
        /// Shared by every Get and GetValue overload; DBNull and null both become default(T), so a
        /// NULL int column reads as 0.
        /// </summary>
        private static T Convert<T>(object data)
        {
            if (data != DBNull.Value && data != null)
                return (T)data;

            return default(T);
        }

        private static T? ConvertNullable<T>(object data) where T : struct
        {
            // Unlike Convert, this keeps NULL separate from a real zero by returning null.
            if (data != DBNull.Value && data != null)
                return (T?)data;
            return null;
        }

        /// <summary>
        /// Gets the parameters dictionary.
        /// </summary>
        /// <param name="definition">The definition.</param>
        public static IDictionary<string, object> CreateParametersDictionary(this DbTableDataSourceDefinition definition)
        {   
            return CreateParametersDictionary(definition, false);
        }

        /// <summary>
        /// Gets the parameters dictionary.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <param name="includeAutoIncrement">if set to <c>true</c> [include identity columns].</param>
        public static IDictionary<string, object> CreateParametersDictionary(this DbTableDataSourceDefinition definition, bool includeAutoIncrement)
        {
            // Keys are case-insensitive; two columns whose names differ only by case make Add
            // throw.
            Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

            foreach (DbTableColumn col in definition.TableSchema.Columns)
            {
                // Identity columns are left out by default because the database assigns their
                // values.
                if (!col.IsAutoIncrement || includeAutoIncrement)
                {
                    // Every entry starts as DBNull until the caller sets a value.
                    parameters.Add(col.ColumnName, DBNull.Value);
                }
            }

            return parameters;
        }

        /// <summary>
        /// Tries to get the specified column.
        /// </summary>
        /// <param name="schema">The schema.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="column">The column.</param>
        public static bool TryGetColumn(this DbTableSchema schema, string columnName, out DbTableColumn column)
        {
            // Contains followed by the indexer makes two lookups; column is null whenever the
            // method returns false.
            if (schema.Columns.Contains(columnName))
            {
                column = schema.Columns[columnName];
                return true;
            }

            column = null;
            return false;
        }
    }
}

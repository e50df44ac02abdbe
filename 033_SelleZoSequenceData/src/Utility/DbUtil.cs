/*
 * Converts between database values, where both null and DBNull.Value mean a missing value, and CLR
 * values. It also escapes text for embedding in SQL string literals and LIKE patterns.
 */
namespace SelleZo.Sequence.Data.Utility
{
    static class DbUtil
    {
        /// <summary>
        /// Null and DBNull both give an empty nullable. Otherwise the object is unboxed, so a boxed
        /// long requested as int throws InvalidCastException.
        /// </summary>
        internal static U? Convert<U>(object data) where U : struct
        {
            if (data != null && data != System.DBNull.Value)
            {
                return (U?)data;
            }

            return null;
        }

        /// <summary>
        /// Missing values give default(U), for example 0 for int, instead of null.
        /// </summary>
        internal static U ConvertDefault<U>(object data) where U : struct
        {
            if (data != null && data != System.DBNull.Value)
            {
                return (U)data;
            }

            return default(U);
        }

        /// <summary>
        /// The as operator yields null for DBNull and for any object of another type, rather than
        /// throwing.
        /// </summary>
        internal static U ConvertRef<U>(object data) where U : class
        {
            return data as U;
        }

        internal static object ConvertToDb<U>(U? data) where U : struct
        {
            if (data.HasValue)
            {
                return data.Value;
            }

            // A missing value becomes DBNull.Value so it is sent as SQL NULL.
            return System.DBNull.Value;
        }

        internal static object ConvertToDb(object data)
        {
            if (data != null)
            {
                return data;
            }

            return System.DBNull.Value;
        }

        internal static string SafeSqlLikeClauseLiteral(string inputSQL)
        {
            string outputSQL = inputSQL.Replace("'", "''");
            // SQL Server wildcards
            outputSQL = outputSQL.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
            return outputSQL;
        }

        internal static string SafeSqlLiteral(string inputSQL)
        {
            // Only doubles single quotes. LIKE wildcards are left untouched.
            return inputSQL.Replace("'", "''");
        }
    }
}

/*
 * Exposes one shared static policy that hands transient-error checks to the SQL policy in
 * SelleZo.Sequence.Data.Sql.
 */
using System;
using SelleZo.Sequence.Data.Sql;

namespace SelleZo.Sequence.Jobs.Data.Sql
{
	internal sealed class SqlDbRetryErrorPolicy : IRetryErrorDetectionPolicy
	{
        internal static IRetryErrorDetectionPolicy Instance
        {
            get
            {
                return instance;
            }
        }

        public bool IsTransient(Exception error)
        {
            // The fully qualified name is required here: unqualified, SqlDbRetryErrorPolicy would
            // resolve to this class, and the call would recurse into itself.
            return SelleZo.Sequence.Data.Sql.SqlDbRetryErrorPolicy.Instance.IsTransient(error);
        }

        private static IRetryErrorDetectionPolicy instance = new SqlDbRetryErrorPolicy();
    }
}

/*
 * Extension methods on SqlDataRecord that write a nullable int, DateTime or string into a column,
 * and write DBNull when the value is absent.
 */
using Microsoft.SqlServer.Server;

namespace SelleZo.Sequence.Data.Utility
{
    static class SqlDataRecordExtensions
    {
        internal static void SetInt32OrNull(this SqlDataRecord record, int ordinal, int? value)
        {
            if (value.HasValue)
            {
                record.SetInt32(ordinal, value.Value);
            }
            else
            {
                record.SetDBNull(ordinal);
            }
        }

        internal static void SetDateTimeOrNull(this SqlDataRecord record, int ordinal, System.DateTime? value)
        {
            if (value.HasValue)
            {
                record.SetDateTime(ordinal, value.Value);
            }
            else
            {
                record.SetDBNull(ordinal);
            }
        }

        internal static void SetStringOrNull(this SqlDataRecord record, int ordinal, string value)
        {
            // Only a null reference becomes DBNull. An empty string is written as an empty string.
            if (value == null)
            {
                record.SetDBNull(ordinal);
            }
            else
            {
                record.SetString(ordinal, value);
            }
        }
    }
}

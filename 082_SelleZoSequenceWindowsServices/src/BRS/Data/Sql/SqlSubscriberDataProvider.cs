/*
 * Registers and removes a service instance, by Guid, through stored procedures and hands the
 * values they report back in an object array.
 */
using System;
using System.Data;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.WindowsServices.BRS;
using SelleZo.Sequence.WindowsServices.Subscription.Data;

namespace SelleZo.Sequence.WindowsServices.BRS.Data.Sql
{
    public class SqlSubscriberDataProvider : SubscriberDataProvider
    {
        public override void Subscribe(Guid instanceId, int timeout, out object[] output)
        {
            // Slots start as null, so a result set missing from the procedure's output leaves its
            // slots null for the caller to check.
            output = new object[3];
            const string commandText = "spBRS_SubscribeBRSInstance";
            using (var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, commandText))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
                cmd.AddInParameter("@instanceId", DbType.Guid, instanceId);
                // timeout goes to the procedure as data; the command's own timeout comes from
                // configuration.
                cmd.AddInParameter("@timeout", DbType.Int32, timeout);
                using (var dr = Provider.ExecuteReader(cmd))
                {
                    // : 0 : numberOfServices
                    if (dr.Read())
                        output[0] = dr.Get<int>("fldNumberOfServices");

                    // : 1 : modValue
                    // : 2 : minLastRedirectAt
                    if (dr.NextResult() && dr.Read())
                    {
                        // The row number is 1-based and turned into a zero-based mod value: row 3
                        // gives 2. The same row supplies the earliest last-redirect time.
                        output[1] = dr.Get<int>("fldRowNumber") - 1;
                        output[2] = dr.Get<DateTime>("fldMinLastRedirectAt");
                    }
                }
            }
        }

        public override void Unsubscribe(Guid instanceId, out object[] output)
        {
            // Holds only the earliest last-redirect time, or null when the procedure returns no
            // row.
            output = new object[1];

            const string commandText = "spBRS_UnsubscribeBRSInstance";
            using (var cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, commandText))
            {
                cmd.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
                cmd.AddInParameter("@instanceId", DbType.Guid, instanceId);
                using (var dr = Provider.ExecuteReader(cmd))
                {
                    if (dr.Read())
                        output[0] = dr.Get<DateTime>("fldMinLastRedirectAt");
                }
            }
        }
    }
}

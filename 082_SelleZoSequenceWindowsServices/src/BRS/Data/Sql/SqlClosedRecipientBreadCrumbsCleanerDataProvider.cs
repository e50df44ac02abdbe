/*
 * Deletes closed recipient breadcrumbs through one stored procedure. The service count, the mod
 * value and the date range pass straight through as parameters. No command timeout is set here, so
 * the provider's default applies, and nothing is returned.
 */
using SelleZo.Sequence.Data;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace SelleZo.Sequence.WindowsServices.BRS.Data.Sql
{
    public sealed class SqlClosedRecipientBreadCrumbsCleanerDataProvider : ClosedRecipientBreadCrumbsCleanerDataProvider
    {
        public override void DeleteClosedRecipientBreadCrumbs(Int32 numOfServices, Int32 modValue, DateTime fromDate, DateTime toDate)
        {
            DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure, "spBRS_DeleteClosedRecipientBreadCrumbs");

            cmd.AddInParameter("@numOfServices", DbType.Int32, numOfServices);
            cmd.AddInParameter("@modValue", DbType.Int32, modValue);
            cmd.AddInParameter("@fromDate", DbType.DateTime, fromDate);
            cmd.AddInParameter("@toDate", DbType.DateTime, toDate);

            Provider.ExecuteNonQuery(cmd);
        }
    }
}

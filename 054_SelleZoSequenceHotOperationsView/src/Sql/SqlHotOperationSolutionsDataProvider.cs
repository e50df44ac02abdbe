/*
 * Runs two stored procedures for a hot-operations user: one returns the user's solutions with
 * roles, and the other returns the sub-groups within a group that go with a given role name. Each
 * method returns null when the settings are not of its expected subtype. Otherwise it returns the
 * open reader, and the caller must close it.
 */
using System;
using System.Data;
using System.Data.Common;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.HotOperations.Views.Data.Sql
{
    internal sealed class SqlHotOperationSolutionsDataProvider : HotOperationSolutionsDataProvider
    {
        /// <summary>
        /// Sends the user id, group id and role name, all taken from
        /// HotOperationSolutionGroupsViewSettings; settings of any other type yield null without a
        /// database call.
        /// </summary>
        internal override IDataReader GetUserSolutionGroupsWithRole(ViewSettings settings)
        {
            IDataReader reader = null;

            HotOperationSolutionGroupsViewSettings hotOperationSolutionGroupsViewSettings =
                settings as HotOperationSolutionGroupsViewSettings;

            if (hotOperationSolutionGroupsViewSettings != null)
            {
                DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spHotOpsViews_GetUserSubGroupsWithRole");

                cmd.AddInParameter("userId", DbType.Int32, 4, hotOperationSolutionGroupsViewSettings.HotOperationUserId);

                cmd.AddInParameter("groupId", DbType.Int32, hotOperationSolutionGroupsViewSettings.GroupId);

                cmd.AddInParameter("roleName", DbType.String, hotOperationSolutionGroupsViewSettings.RoleName);

                reader = Provider.ExecuteReader(cmd);
            }

            return reader;
        }

        /// <summary>
        /// Only HotOperationUserId is taken from the settings; any other value they carry is not
        /// passed to the procedure.
        /// </summary>
        internal override IDataReader GetUserSolutions(ViewSettings settings)
        {
            IDataReader reader = null;
            HotOperationSolutionsViewSettings hotOperationSolutionsViewSettings = settings as HotOperationSolutionsViewSettings;
            if (hotOperationSolutionsViewSettings != null)
            {
                DbCommand cmd = Provider.CreateCommandByCommandType(CommandType.StoredProcedure,
                                                                    "spHotOpsViews_HotOperationSolutionsWithRoles");

                cmd.AddInParameter("userId", DbType.Int32, 4, hotOperationSolutionsViewSettings.HotOperationUserId);

                reader = Provider.ExecuteReader(cmd);
            }
            return reader;
        }
    }
}

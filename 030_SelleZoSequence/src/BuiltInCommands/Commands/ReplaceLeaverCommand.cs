/*
 * Runs the stored procedure spRT_ReplaceLeaver against the configured database for the current
 * activity's workflow instance, then returns that instance's id. It works only inside an activity
 * execution, because the id comes from the current context. The provider factory is chosen from
 * the configured provider name. The same code therefore builds the connection, command and
 * parameter for whichever ADO.NET provider the configuration names.
 */
using System.Data;
using System.Data.SqlClient;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.BuiltInCommands.Utility;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Extensions;

namespace SelleZo.Sequence.BuiltInCommands.Commands
{
    #region class ReplaceLeaverCommand

    /// <summary>
    /// Class for replace user command
    /// </summary>
    [BuiltInCommandServiceAttribute]
    public sealed class ReplaceLeaverCommand
    {
        #region class ReplaceLeaverCommandResult

        /// <summary>
        /// Result of <see cref="ReplaceLeaverCommand.ReplaceLeaver"/> method.
        /// </summary>
        [RsDescription("CmReplaceLeaverCommandResultDescription")]
        public sealed class ReplaceLeaverCommandResult
        {
            /// <summary>
            /// Gets or sets the workflow instance id.
            /// </summary>
            /// <value>The workflow instance id.</value>
            public long WorkflowInstanceId { get; set; }
        }

        #endregion //class ReplaceLeaverCommandResult

        /// <summary>
        /// Replaces the user.
        /// </summary>
        /// <returns></returns>
        [RsCategory("CmCommandCategoryCategoryProcessOperations"), RsDisplayName("CmReplaceLeaverCommandDisplayName"), RsDescription("CmReplaceLeaverCommandDescription"), BuiltInCommandOperation()]
        public ReplaceLeaverCommandResult ReplaceLeaver()
        {
            var ctx = ActivityExecutionContext.Current;

            // No context means no instance id to pass, so the command fails instead of running the
            // procedure.
            if (ctx == null)
            {
                throw ThrowUtil.ReplaceLeaverCommandNotInActivityScope();
            }

            var eng = ctx.WorkflowInstance.Engine;

            var configDb = ConfigUtil.GetDatabase();
            // DbProviderFactories resolves the configured provider invariant name; a name that is
            // not registered makes GetFactory throw.
            var factory = System.Data.Common.DbProviderFactories.GetFactory(configDb.Provider);

            var paramWorkflowInstanceId = factory.CreateParameter();
            paramWorkflowInstanceId.ParameterName = "workflowInstanceId";
            paramWorkflowInstanceId.Direction = ParameterDirection.Input;
            // Passed as a 64-bit input so the full long instance id reaches the procedure.
            paramWorkflowInstanceId.DbType = DbType.Int64;
            paramWorkflowInstanceId.Value = ctx.WorkflowInstance.Id;
            // Both the connection and the command are disposed when their blocks end, including
            // when ExecuteNonQuery throws.
            using (System.Data.Common.DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = configDb.ConnectionString;
                connection.Open();
                using (System.Data.Common.DbCommand command = connection.CreateCommand())
                {
                    command.Connection = connection;
                    // With StoredProcedure, CommandText is read as the procedure name; the row
                    // count from ExecuteNonQuery is ignored.
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "spRT_ReplaceLeaver";
                    command.Parameters.Add(paramWorkflowInstanceId);
                    command.ExecuteNonQuery();
                }
            }

            return new ReplaceLeaverCommandResult { WorkflowInstanceId = ctx.WorkflowInstance.Id };
        }
    }
    #endregion //class ReplaceLeaverCommand
}

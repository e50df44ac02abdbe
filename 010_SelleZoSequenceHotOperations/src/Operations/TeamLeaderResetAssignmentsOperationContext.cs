/*
 * Holds the group and case tasks for a team leader's assignment reset, bound to
 * TeamLeaderResetAssignmentsOperationHandler.Instance through the base constructor. Both values
 * are fixed at construction and exposed read-only. The same group id serves the internal GroupId
 * and the explicit IGroupOperation.GroupId that group-based policies read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using SelleZo.Sequence.HotOperations.Security;
using SelleZo.Sequence.HotOperations.Security.DataSource;
using SelleZo.Sequence.HotOperations.Utility;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.HotOperations.Operations;
using SelleZo.Sequence.HotOperations.Properties;
using SelleZo.Sequence.HotOperations.Runtime;
using SelleZo.Sequence.Rules;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.HotOperations.Operations
{
    internal sealed class TeamLeaderResetAssignmentsOperationContext : HotOperationSolutionOperationContext, IGroupOperation
    {
        int groupId;
        IEnumerable<CaseTask> caseTasks;

        internal TeamLeaderResetAssignmentsOperationContext(HotOperationSolution solution, int groupId, IEnumerable<CaseTask> caseTasks)
            : base(TeamLeaderResetAssignmentsOperationHandler.Instance, solution)
        {
            this.groupId = groupId;
            // The task sequence is kept by reference, so the handler sees it as the caller built
            // it.
            this.caseTasks = caseTasks;
        }

        internal int GroupId
        {
            get { return this.groupId; }
        }

        internal IEnumerable<CaseTask> CaseTasks
        {
            get { return this.caseTasks; }
        }

        /// <summary>
        /// Delegates to the internal property so the policy and the handler always see the same
        /// group.
        /// </summary>
        int IGroupOperation.GroupId
        {
            get { return this.GroupId; }
        }
    }
}

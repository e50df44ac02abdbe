/*
 * Holds which cases to update and the variable values to apply, for
 * UpdateCasesOperationHandler.Instance, plus the group the caller acts in. The group is exposed
 * only through IGroupOperation.GroupId, which UpdateCasesPolicy reads together with CaseIds and
 * Properties when deciding access.
 */
using System.Collections.Generic;
using SelleZo.Sequence.HotOperations.Utility;

namespace SelleZo.Sequence.HotOperations.Operations
{
    internal sealed class UpdateCasesOperationContext : HotOperationSolutionOperationContext, IGroupOperation
    {
        private IEnumerable<long> caseIds;
        /// <summary>
        /// Keys are variable names. UpdateCasesPolicy treats a dictionary whose only key is
        /// "scmCaseImportance" specially.
        /// </summary>
        private Dictionary<string, object> properties;
        private readonly int opsManagerGroupId;

        internal UpdateCasesOperationContext(HotOperationSolution solution, int opsManagerGroupId, IEnumerable<long> caseIds ,Dictionary<string, object> properties)
            : base(UpdateCasesOperationHandler.Instance, solution)
        {
            this.caseIds = caseIds;
            this.properties = properties;
            this.opsManagerGroupId = opsManagerGroupId;
        }

        internal IEnumerable<long> CaseIds
        {
            get { return caseIds; }
        }

        internal Dictionary<string, object> Properties
        {
            get { return properties; }
        }

        int IGroupOperation.GroupId
        {
            get { return opsManagerGroupId; }
        }
    }
}

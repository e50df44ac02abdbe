/*
 * Abstract base for hot-operations list views. It copies solution, group, sort, filter and
 * propagation options from the request into the view settings. When the solution is known, it also
 * sets the root resource group and the fields offered for propagation.
 */
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Flowtime.Services.Security;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Views;
using System.Linq;

namespace SelleZo.Sequence.HotOperations.Services
{
    /// <summary>
    /// Represents a service that returns a data set of a list view of a hot operations solution.
    /// </summary>
    /// <typeparam name="T">The type of the data request.</typeparam>
    /// <typeparam name="U">The type of the response.</typeparam>
    public abstract class HotOperationsListViewService<T, U> : ListViewService<T, U>
        where T : HotOperationsViewRequest
        where U : ViewResponse
    {
        public HotOperationsListViewService(ConfigurableService owner, T request) : base(owner, request) { }

        protected override void PrepareSettings()
        {
            base.PrepareSettings();
            // Settings produced by CreateSettings must be a HotOperationViewSettings, or this cast
            // throws.
            HotOperationViewSettings settings = (HotOperationViewSettings)Settings;
            settings.SolutionId = DataRequest.SolutionId;
            settings.groupId = DataRequest.GroupId;
            settings.SortExpression = DataRequest.SortExpression;
            settings.IncludePropagation = DataRequest.IncludePropagation;
            settings.FilterExpression = DataRequest.FilterExpression;

            var definitions = Engine.GetService<IWorkflowDefinitionService>();
            Solution solution;
            // For an unknown solution id the request fields are still copied, but RootGroupId and
            // PropagationFields are left unset.
            if (definitions.TryGetSolution(DataRequest.SolutionId, out solution))
            {
                // The solution is cast directly to HotOperationSolution, so a solution of another
                // type throws here.
                settings.RootGroupId = ((HotOperationSolution)solution).RootResourceGroup.Id;
                var globalVariables = definitions.GlobalVariables as GlobalWorkflowVariableDefinition;
                if (solution.MasterWorkflow != null && solution.MasterWorkflow.Workflow != null)
                {
                    // Each master workflow variable keeps its position. A variable that is both
                    // global and visible is replaced by the global definition of the same name
                    // when one exists; otherwise the workflow's own variable is kept.
                    settings.PropagationFields = solution.MasterWorkflow.Workflow.Variables.Select(v =>
                    {
                        if (v.IsGlobal && v.IsVisible)
                        {
                            var gv = globalVariables.Items[v.Name];
                            if (gv != null) return gv;
                        }
                        return v;
                    }).ToArray();
                }
            }
        }
    }
}

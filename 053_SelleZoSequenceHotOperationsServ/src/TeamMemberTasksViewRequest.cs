/*
 * Describes a request for the assigned dynamic tasks view and turns it into view settings. The
 * view framework calls PrepareViewSettings through IPrepareViewSettings. This copies the solution,
 * view type, propagation flag, filter and sort into AssignedDynamicTasksViewSettings. When the
 * solution and its master workflow resolve, it also fills PropagationFields from the workflow's
 * variables.
 */
using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence;
using System.Linq;
using System.Web;

namespace SelleZo.Sequence.HotOperations.Services
{
    [DataContract]
    public class TeamMemberTasksViewRequest : HotOperationsViewRequest, IPrepareViewSettings
    {
        /// <summary>
        /// The data contract serializers do not run constructors, so this default applies only to
        /// requests built in code, not to deserialized ones.
        /// </summary>
        public TeamMemberTasksViewRequest() : base()
        {
            AssignedDynamicTasksViewType = AssignedDynamicTasksViewType.TeamMemberTasks;
        }

        [DataMember]
        public AssignedDynamicTasksViewType AssignedDynamicTasksViewType
        {
            get;
            set;
        }

        [DataMember]
        public string SearchString {
            get;
            set;
        }

        protected virtual void CopyToViewSettings(AssignedDynamicTasksViewSettings settings, IServiceProvider provider)
        {
            settings.SolutionId = this.SolutionId;
            settings.AssignedDynamicTasksViewType = this.AssignedDynamicTasksViewType;
            settings.IncludePropagation = this.IncludePropagation;
            settings.FilterExpression = this.FilterExpression;
            settings.SortExpression = this.SortExpression;

            Solution solution;
            IWorkflowDefinitionService workflowDefinitionService = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
            // If the solution or its master workflow does not resolve, PropagationFields is left
            // as it was.
            if (workflowDefinitionService.TryGetSolution(this.SolutionId, out solution)
                && solution.MasterWorkflow != null && solution.MasterWorkflow.Workflow != null) {

                GlobalWorkflowVariableDefinition globalVars = workflowDefinitionService.GlobalVariables as GlobalWorkflowVariableDefinition;
                // Each visible global variable is replaced by the global definition of the same
                // name when one exists; all other variables pass through unchanged and keep their
                // order.
                settings.PropagationFields = solution.MasterWorkflow.Workflow.Variables
                    .Select(v => {
                        if (v.IsGlobal && v.IsVisible) {
                            WorkflowVariable global = globalVars.Items[v.Name];
                            if (global != null) {
                                return global;
                            }
                        }
                        return v;
                    }).ToArray();
            }
        }

        /// <summary>
        /// The cast throws if the framework supplies any other settings type.
        /// </summary>
        void IPrepareViewSettings.PrepareViewSettings(ViewSettings settings, IServiceProvider provider)
        {
            this.CopyToViewSettings((AssignedDynamicTasksViewSettings)settings, provider);
        }
    }
}

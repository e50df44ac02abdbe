/*
 * Instance list for the current user across workflow spaces, driven by an InstancesViewRequest.
 * One engine service builds the settings and reads the rows. A second answers per-column value
 * lists using the same Settings. PrepareSettings runs the base step, then copies state, search
 * text, filters and view type from the request and uses global variables as propagation fields. No
 * workflow space is set, unlike ProcessInstancesViewService.
 */
using System.Linq;
using System.ServiceModel.Activation;
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.Views;
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Flowtime.Services.Views.Instances
{
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    class UserInstancesViewService : ListViewService<InstancesViewRequest, ViewResponse>
    {
        internal UserInstancesViewService(ConfigurableService owner, InstancesViewRequest request)
            : base(owner, request)
        {
        }

        IWorkflowInstancesViewService WorkflowInstancesViewService
        {
            get { return Engine.GetService<IWorkflowInstancesViewService>(); }
        }

        IWorkflowInstancesColumnValuesViewService WorkflowInstancesColumnValuesService
        {
            get { return Engine.GetService<IWorkflowInstancesColumnValuesViewService>(); }
        }

        protected override ViewSettings CreateSettings()
        {
            return WorkflowInstancesViewService.CreateViewSettings() as ViewSettings;
        }

        /// <summary>
        /// Uses the same Settings object as the row query, so value lists see the state
        /// PrepareSettings wrote into it.
        /// </summary>
        protected override List<object> GetColumnValuesData(string columnName)
        {
            return WorkflowInstancesColumnValuesService.GetColumnValues(columnName, Settings);
        }

        protected override ObjectDataReader GetView()
        {
            return WorkflowInstancesViewService.GetView(Settings) as ObjectDataReader;
        }

        protected override void PrepareSettings()
        {
            base.PrepareSettings();

            // Requires the created settings to be WorkflowInstancesViewSettings; otherwise the
            // as-cast is null and the next line throws.
            var viewSettings = Settings as WorkflowInstancesViewSettings;
            viewSettings.WorkflowInstanceState = DataRequest.WorkflowInstanceState;
            // Global variables apply here because the view isn't tied to one space's variables.
            viewSettings.PropagationFields = VariablesUtil.GetGlobalVariables().ToArray();
            viewSettings.SearchString = DataRequest.SearchString;
            viewSettings.FilterFields = DataRequest.FilterFields;
            viewSettings.FilterExpression = DataRequest.FilterExpression;
            viewSettings.ViewType = DataRequest.ViewType;
        }
    }
}

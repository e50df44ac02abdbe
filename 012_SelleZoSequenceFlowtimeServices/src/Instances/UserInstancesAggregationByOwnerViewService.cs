/*
 * Exposes the workflow engine's instances-aggregation-by-owner view through the ViewService base
 * class. Both the creation of view settings and the reading of rows go to the engine's own view
 * service, which is looked up again on each access.
 */
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;
using Views = SelleZo.Sequence.Flowtime.Services.Views;
using WorkflowViews = SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Flowtime.Services.Instances
{
    public class UserInstancesAggregationByOwnerViewService : ViewService<ViewRequest, ViewResponse>
    {
        public UserInstancesAggregationByOwnerViewService(ConfigurableService owner, ViewRequest request)
            : base(owner, request) { }

        /// <summary>
        /// Resolved from Engine on every get rather than stored, so both overrides use whatever
        /// implementation the engine registers at the time of the call.
        /// </summary>
        private WorkflowViews.IWorkflowInstancesAggregationByOwnerViewService WorkflowInstancesViewService
        {
            get { return Engine.GetService<WorkflowViews.IWorkflowInstancesAggregationByOwnerViewService>(); }
        }

        protected override WorkflowViews.ViewSettings CreateSettings()
        {
            return WorkflowInstancesViewService.CreateViewSettings();
        }

        protected override ObjectDataReader GetView()
        {
            // Passes the base class's Settings to the engine service, which returns the view rows
            // as an ObjectDataReader.
            return WorkflowInstancesViewService.GetView(Settings);
        }
    }
}

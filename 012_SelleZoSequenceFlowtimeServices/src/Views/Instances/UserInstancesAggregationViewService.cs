/*
 * Aggregation view over a plain ViewRequest. IWorkflowInstancesAggregationViewService, looked up
 * on the engine on each read, both builds the settings and reads the rows, with no
 * request-specific preparation.
 */
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Flowtime.Services.Views.Instances
{
    class UserInstancesAggregationViewService: ViewService<ViewRequest, ViewResponse>
    {
        public UserInstancesAggregationViewService(ConfigurableService owner, ViewRequest request)
            : base(owner, request)
        { }

        IWorkflowInstancesAggregationViewService WorkflowInstancesViewService
        {
            get { return Engine.GetService<IWorkflowInstancesAggregationViewService>(); }
        }

        protected override ViewSettings CreateSettings()
        {
            // Returns null when the created settings are not ViewSettings.
            var service = WorkflowInstancesViewService.CreateViewSettings();

            return service as ViewSettings;
        }

        protected override ObjectDataReader GetView()
        {
            return WorkflowInstancesViewService.GetView(Settings) as ObjectDataReader;
        }
    }
}

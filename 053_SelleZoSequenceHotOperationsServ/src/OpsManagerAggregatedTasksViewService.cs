/*
 * Plugs the dynamic-tasks view services into the generic HotOperationsListViewService pipeline for
 * the operations-manager grid. Settings come from IDynamicTasksViewService and are used both to
 * read rows and to get distinct column values. PrepareSettings switches the settings to aggregated
 * mode and copies the request's DynamicTasksViewType, so both queries run on the same aggregated
 * settings.
 */
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;
using System.Collections.Generic;

namespace SelleZo.Sequence.HotOperations.Services
{
    internal class OpsManagerAggregatedTasksViewService : HotOperationsListViewService<OpsManagerTasksViewRequest, ViewResponse>
    {
        #region internals
        internal OpsManagerAggregatedTasksViewService(ConfigurableService owner, OpsManagerTasksViewRequest request)
            : base(owner, request)
        {
        }
        #endregion

        #region private
        private IDynamicTasksViewService DynamicTasksViewService
        {
            get { return Engine.GetService<IDynamicTasksViewService>(); }
        }

        private IDynamicTasksColumnValuesViewService DynamicTasksColumnValuesViewService
        {
            get { return Engine.GetService<IDynamicTasksColumnValuesViewService>(); }
        }
        #endregion

        #region overrides
        protected override ViewSettings CreateSettings()
        {
            // The cast requires the service to return DynamicTasksViewSettings, which
            // PrepareSettings depends on.
            return (DynamicTasksViewSettings)DynamicTasksViewService.CreateViewSettings();
        }

        protected override ObjectDataReader GetView()
        {
            return DynamicTasksViewService.GetView(this.Settings);
        }

        protected override List<object> GetColumnValuesData(string columnName)
        {
            return DynamicTasksColumnValuesViewService.GetColumnValues(columnName, this.Settings);
        }

        protected override void PrepareSettings()
        {
            base.PrepareSettings();
            var settings = (DynamicTasksViewSettings)this.Settings;
            // Aggregation is always on in this service, whatever the request says.
            settings.Aggregated = true;
            settings.DynamicTasksViewType = this.DataRequest.DynamicTasksViewType;
        }
        #endregion
    }
}

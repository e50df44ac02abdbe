/*
 * Supplies the hot-cases specifics to the generic HotOperationsListViewService pipeline: the
 * response object, the HotCasesViewSettings, the data reader and the distinct column values. The
 * view services that provide them are resolved from the engine on every access. PrepareSettings
 * copies the request's HotCasesViewType into the settings, so the view service sees which case
 * view was requested.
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
    internal class HotCasesViewService : HotOperationsListViewService<HotCasesViewRequest, HotCasesViewResponse>
    {
        #region internals
        internal HotCasesViewService(ConfigurableService owner, HotCasesViewRequest request)
            : base(owner, request)
        {
        }
        #endregion

        #region private
        private IHotCasesViewService HotCasesView
        {
            get { return Engine.GetService<IHotCasesViewService>(); }
        }

        private IHotCasesColumnValuesViewService HotCasesColumnValuesViewService
        {
            get { return Engine.GetService<IHotCasesColumnValuesViewService>(); }
        }
        #endregion

        #region overrides
        protected override HotCasesViewResponse CreateDataResponse()
        {
            // The response receives the owner service and the request's context menu id.
            return new HotCasesViewResponse(this.Owner, this.DataRequest.ContextMenuId);
        }

        protected override ViewSettings CreateSettings()
        {
            // The cast fails if the engine's service returns a different settings type;
            // PrepareSettings depends on this type.
            return (HotCasesViewSettings)HotCasesView.CreateViewSettings();
        }

        protected override SelleZo.Sequence.Views.ObjectDataReader GetView()
        {
            return HotCasesView.GetView(this.Settings);
        }

        protected override List<object> GetColumnValuesData(string columnName)
        {
            return HotCasesColumnValuesViewService.GetColumnValues(columnName, this.Settings);
        }

        protected override void PrepareSettings()
        {
            // Base preparation runs first, and then the case view type is copied onto the
            // settings. The cast relies on Settings being the HotCasesViewSettings that
            // CreateSettings returns.
            base.PrepareSettings();
            ((HotCasesViewSettings)this.Settings).HotCasesViewType = this.DataRequest.HotCasesViewType;
        }
        #endregion
    }
}

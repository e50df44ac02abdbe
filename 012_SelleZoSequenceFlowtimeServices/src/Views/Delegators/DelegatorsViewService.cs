/*
 * Delegators list view for a plain ListViewRequest, so it has no PrepareSettings override.
 * Settings and rows come from IDelegatorsViewService, fetched from the engine inside each method.
 * The response is a BasedColumnsViewResponse bound to the request's context menu id.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Flowtime.Services.Views.Delegators
{
    class DelegatorsViewService : ListViewService<ListViewRequest, ViewResponse>
    {
        internal DelegatorsViewService(ConfigurableService owner, ListViewRequest request)
            : base(owner, request)
        { }

        protected override ViewSettings CreateSettings()
        {
            var service = this.Engine.GetService<IDelegatorsViewService>(); 
            // The as-cast returns null when the created settings are not ViewSettings.
            return service.CreateViewSettings() as ViewSettings;
        }

        protected override ObjectDataReader GetView()
        {
            var service = this.Engine.GetService<IDelegatorsViewService>();
            return service.GetView(Settings) as ObjectDataReader;
        }

        protected override ViewResponse CreateDataResponse()
        {
            return new BasedColumnsViewResponse(Owner, DataRequest.ContextMenuId);
        }
    }
}

/*
 * Delegation list view built on ListViewService. The settings object and the row reader both come
 * from IDelegationsViewService, which is looked up on the engine again on every property read.
 * PrepareSettings runs the base step first and then copies the request's history flag and user id
 * into the settings. Rows are answered through a BasedColumnsViewResponse bound to the request's
 * context menu id.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Flowtime.Services.Views.Delegation
{
    class DelegationViewService : ListViewService<DelegationViewRequest, ViewResponse>
    {
        internal DelegationViewService(ConfigurableService owner, DelegationViewRequest request)
            : base(owner, request)
        { }

        IDelegationsViewService DelegationsViewService
        {
            get { return Engine.GetService<IDelegationsViewService>(); }
        }

        protected override ViewSettings CreateSettings()
        {
            return DelegationsViewService.CreateViewSettings() as ViewSettings;
        }

        protected override ObjectDataReader GetView()
        {
            return DelegationsViewService.GetView(Settings) as ObjectDataReader;
        }

        protected override void PrepareSettings()
        {
            base.PrepareSettings();
            // If CreateSettings produced anything other than DelegationsViewSettings, the as-cast
            // yields null and the next line throws NullReferenceException.
            var viewSettings = Settings as DelegationsViewSettings;
            viewSettings.ShowHistory = DataRequest.ShowHistory;
            viewSettings.ViewUserIdDelegations = DataRequest.UserId;
        }

        protected override ViewResponse CreateDataResponse()
        {
            return new BasedColumnsViewResponse(Owner, DataRequest.ContextMenuId);
        }
    }
}

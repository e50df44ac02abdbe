/*
 * Base for services that answer list requests. The response is a column-based view response bound
 * to the request's context menu id, and the request's paging, sorting and user-time fields are
 * copied into the service settings. The rest of the view handling comes from ViewService.
 */
using System.Web;
using System.Xml.XPath;

using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Flowtime.Services.Common;
using SelleZo.Sequence.Flowtime.Services.Factories;
using SelleZo.Sequence.Flowtime.Services.Provider;
using SelleZo.Sequence.Flowtime.Services.Template;
using SelleZo.Sequence.Query;
using SelleZo.Sequence.Rule;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Views.Query;
using SelleZo.Sequence.Exceptions;
using SelleZo.Sequence.Flowtime.Services.Query;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Flowtime.Services.UI;
using SelleZo.Sequence.Flowtime.Services.Commands;
using SelleZo.Sequence.UI.Commands;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Common;
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.Analytics.Data;
using SelleZo.Sequence.Analytics.Data.Providers;
using SelleZo.Sequence.Analytics.Extensions;
using ViewColumn = SelleZo.Sequence.Flowtime.Services.Views.ViewColumn;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    public abstract class ListViewService<T, U> : ViewService<T, U> where T : ListViewRequest where U : ViewResponse
    {
        #region .Ctor

        public ListViewService(ConfigurableService owner, T request)
            : base(owner, request)
        {
        }
        #endregion

        protected override U CreateDataResponse()
        {
            // The as cast yields null when U is neither BasedColumnsViewResponse nor one of its
            // base types.
            return new BasedColumnsViewResponse(Owner, DataRequest.ContextMenuId) as U;
        }

        protected override void PrepareSettings()
        {
            // The base preparation runs first, and the list fields below are set afterwards, so
            // they replace any values the base assigned to the same settings.
            base.PrepareSettings();

            Settings.PageNum = DataRequest.PageNum;
            Settings.PageSize = DataRequest.PageSize;
            Settings.SortDirection = DataRequest.SortDirection;
            Settings.SortField = DataRequest.SortField;
            Settings.IgnoreUserTime = DataRequest.IgnoreUserTime;
        }
    }
}

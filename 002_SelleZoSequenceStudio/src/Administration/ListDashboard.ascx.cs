/*
 * Hosts a client-bound list of dashboard items and passes its settings to browser script. Paging
 * values and the names of client callbacks live in view state, with PageSize defaulting to 20 and
 * StartIndex to 0. On every load it adds the context menus built from the workflow engine, and on
 * the first render it sets the list's empty-data and layout templates. On every render it writes a
 * script block that declares global variables for the client script. These come from the settings
 * plus the culture, a tooltip and the application root.
 */
using System;
using System.Text;
using System.Web.Services;
using System.Web.UI;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Studio.Administration;

public class ListDashboard : System.Web.UI.UserControl
{
    protected RadListView itemsListView;
    protected System.Web.UI.HtmlControls.HtmlInputButton loadMoreItemsBtn;

    public int PageSize
    {
        // The default of 20 applies until a value is set on this control.
        get { return ViewState.Get("PageSize", 20); }
        set { ViewState.Set<int>("PageSize", value); }
    }

    public int StartIndex
    {
        get { return ViewState.Get("StartIndex", 0); }
        set { ViewState.Set<int>("StartIndex", value); }
    }

    public string FilterControlClientId
    {
        // Client id of a filter control, handed to the script as filterControlId.
        get{ return ViewState.Get("FilterControl", string.Empty); }
        set{ ViewState.Set<string>("FilterControl",value); }
    }

    public string OnLoadList
    {
        get { return ViewState.Get("OnLoadList", string.Empty); }
        set { ViewState.Set<string>("OnLoadList", value); }
    }

    public string OnDeletedSelectedItem
    {
        // Stored under the key OnSelectedItemDeleted, not under the property's own name.
        get { return ViewState.Get("OnSelectedItemDeleted", string.Empty); }
        set { ViewState.Set<string>("OnSelectedItemDeleted", value); }
    }

    public string OnItemDblClick
    {
        get { return ViewState.Get("OnItemDblClick", string.Empty); }
        set { ViewState.Set<string>("OnItemDblClick", value); }
    }

    public string OnSelectedItemChanged
    {
        get { return ViewState.Get("OnSelectedItemChanged", string.Empty); }
        set { ViewState.Set<string>("OnSelectedItemChanged", value); }
    }

    protected IWorkflowEngine Engine
    {
        get { return WorkflowEngineHttpModule.Engine; }
    }
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        var dashboardContextMenuBuilder = new ListDashboardContextMenuBuilder(Engine);
        // Menus are built before GetContextMenus returns them. They are added to Controls on each
        // request, because dynamically added controls are not kept across postbacks.
        dashboardContextMenuBuilder.BuildContextMenus();
        var contextMenus = dashboardContextMenuBuilder.GetContextMenus();

        if (contextMenus != null)
        {
            foreach (var menu in contextMenus)
            {
                this.Controls.Add(menu);
            }
        }
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        // Templates are set only on the first request, and their header texts are localized at
        // that time.
        if (!IsPostBack)
        {
            // Init the list explorer
            itemsListView.ClientSettings.DataBinding.EmptyDataTemplate =
            @"
            <tr>
                <td colspan=""5"">
                    <span class=""dashboard-no-item"">" + RsText.NoDetailRecordsText + @"</span>
                </td>
            </tr>";

            // The empty template's colspan of 5 matches the five header cells here.
            itemsListView.ClientSettings.DataBinding.LayoutTemplate = @"
<div>
     <table class=""categoryExplorer fixedTableHeader""></table>
     <table class=""categoryExplorer dynamicTableHeader"">
        <thead>
            <tr>
                <th>&nbsp;</th>  
                <th>" + RsText.Name + @"</th> 
                <th>" + RsText.UpdatedAt + @"</th>   
                <th>" + RsText.CreatedAt + @"</th>   
                <th>" + RsText.Creator + @"</th>
            </tr>   
        </thead>   
        <tbody id=""itemsListViewItemPlaceHolder"">
    
        </tbody>    
    </table>    
</div>";
        }

        // Rebuilt on every render so the script sees the current view state values. With the
        // defaults it starts "var startIndex = 0; var pageSize = 20; ".
        var sb = new StringBuilder();

        sb.AppendFormat("var startIndex = {0}; ", StartIndex);
        sb.AppendFormat("var pageSize = {0}; ", PageSize);
        sb.AppendFormat("var culture = '{0}'; ", GlobalizationInfo.Current.Culture.ToString());
        // String settings are inserted verbatim between single quotes.
        sb.AppendFormat("var onLoadList = '{0}';  ", OnLoadList);
        sb.AppendFormat("var onDeletedSelectedItem = '{0}';  ", OnDeletedSelectedItem);
        sb.AppendFormat("var onItemDblClick = '{0}';  ", OnItemDblClick);
        sb.AppendFormat("var onSelectedItemChanged = '{0}';  ", OnSelectedItemChanged);
        sb.AppendFormat("var deleteItemToolTip = '{0}';  ", RsText.DeleteItemTooltip);
        sb.AppendFormat("var filterControlId = '{0}'; ", FilterControlClientId);
        // ResolveUrl("~") yields the application's root path, for example "/" when the application
        // runs at the site root.
        sb.AppendFormat("var applicationPath = '{0}'; ", ResolveUrl("~"));

        // The true argument makes ASP.NET wrap the text in script tags.
        Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "variables", sb.ToString(), true);
        loadMoreItemsBtn.Value = RsButtons.LoadMore;
    }
}

/*
 * Lets the user pick a dashboard item type and choose which items of that type to export.
 * FillDashboardDeploymentItemTypes loads the types and the first type's items. Each type change
 * rebuilds DataSource in ViewState, sorts it and rebinds the paged grid. UpdateSelection copies
 * the check boxes back into DataSource before a page change, and select-all sets every item's
 * flag. For "Stored Procedure" the grid is hidden, and a custom validator replaces DataSource with
 * the one item it finds for the typed name. PreRender passes the selected count to client script.
 */
using System;
using System.Linq;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities.SharePoint;
using SelleZo.Sequence.Application.ServiceModel;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Deployment.DataStreams;
using SelleZo.Sequence.Deployment.Dashboard;
using SelleZo.Sequence.Deployment.ProcessGroups;
using SelleZo.Sequence.Design.Web.UI.Deployment.DataStreams;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.InProcessServiceConsumers;
using SelleZo.Sequence.Monitoring;
using DashboardFilter = SelleZo.Sequence.Monitoring.DashboardFilter;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Tasks;

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Web.Security;


namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public partial class AddDashboardDeploymentItem : SequenceUserControl
    {
        /// <summary>
        /// Kept in ViewState so it survives postbacks. On the first read it is stored as false. The
        /// header check box is rebuilt from it on every bind.
        /// </summary>
        internal bool SelectAllForExport
        {
            get
            {
                if (this.ViewState["selectAllForExport"] == null)
                {
                    this.ViewState["selectAllForExport"] = false;
                }

                return (bool)this.ViewState["selectAllForExport"];
            }
            set
            {
                this.ViewState["selectAllForExport"] = value;
            }
        }

        /// <summary>
        /// Stored in ViewState, so the collection travels with the page between postbacks. It stays
        /// null until a type has been loaded.
        /// </summary>
        public DashboardDeploymentItemCollection DataSource
        {
            get { return (DashboardDeploymentItemCollection)this.ViewState["dataSource"]; }
            protected set { this.ViewState["dataSource"] = value; }
        }

        public bool IncludeDependencies
        {
            get { return chkIncludeDependencies.Checked; }
            set { chkIncludeDependencies.Checked = value; }
        }

        #region Load

        protected void Page_Load(object sender, EventArgs e)
        {
        }
        #endregion

        protected void gvItems_RowDatabound(object sender, GridViewRowEventArgs e)
        {
            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    // Restoring the header box from the stored flag keeps it checked after paging
                    // or rebinding.
                    CheckBox chkSelectAll = e.Row.FindControl<CheckBox>("chkSelectAll");
                    chkSelectAll.Checked = SelectAllForExport;
                    chkSelectAll.ToolTip = "Select/Unselect all items.";
                    break;
                case DataControlRowType.DataRow:
                    DashboardDeploymentItem dashboardItem = (DashboardDeploymentItem) e.Row.DataItem;
                    CheckBox chkExport = e.Row.FindControl<CheckBox>("chkExport");
                    Label lblName = e.Row.FindControl<Label>("lblName");
                    Label lblDescription = e.Row.FindControl<Label>("lblDescription");
                    // Labels get HTML-encoded text while tooltips get the raw name and
                    // description.
                    lblName.Text = AntiXss.HtmlEncode(dashboardItem.Name);
                    lblDescription.Text = AntiXss.HtmlEncode(dashboardItem.Description);
                    // The check box state comes from the item, so selections made on other pages
                    // reappear when the user pages back.
                    chkExport.Checked = dashboardItem.Selected;
                    lblName.ToolTip = dashboardItem.Name;
                    lblDescription.ToolTip = dashboardItem.Description;
                    break;
            }
        }

        protected void gvItems_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Must run before PageIndex changes, because UpdateSelection maps rows using the
            // current page. With PageSize 10 on page 2, row 3 is written to item 23. After the
            // change it would land on the new page's items.
            UpdateSelection();
            gvItems.PageIndex = e.NewPageIndex;
            BindGridView();
        }

        #region Events
        #region Protected Methods

        /// <summary>
        /// Loading a new type rebuilds DataSource, which discards the selections made for the
        /// previous type.
        /// </summary>
        protected void cmbItemTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadPageDashboardDeploymentItemType(cmbItemTypes.SelectedValue);
        }

        
        protected void chkSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox chkSelectAll = (CheckBox)sender;
            SelectAllForExport = chkSelectAll.Checked;
            // The flag is applied to every item in DataSource, including items on pages not
            // currently shown.
            foreach (DashboardDeploymentItem item in DataSource)
            {
                item.Selected = SelectAllForExport;
            }

            BindGridView();
        }

        #endregion
        #endregion

        #region Control Methods

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);


            
            // A stylesheet link is added to the page header on each PreRender. This needs a
            // server-side head element.
            HtmlLink gvStyle = new HtmlLink();
            gvStyle.Href = "../Resources/Styles/GridView/GridView.css";
            gvStyle.Attributes["rel"] = "stylesheet";
            gvStyle.Attributes["type"] = "text/css";
            Page.Header.Controls.Add(gvStyle);

            ScriptManager.RegisterClientScriptInclude(Page, typeof(Page), "jQuery", 
                "../../../Shared Resources/js/jQuery/jquery.min.js");

            ScriptManager.RegisterClientScriptInclude(Page, typeof(Page), "jQuery1", 
                "../../../Shared Resources/js/jQuery/jquery-ui.min.js");

            // Counts Selected flags as they stand in DataSource. Boxes ticked on the current page
            // count only once UpdateSelection has copied them. A null DataSource gives 0. The
            // number is written into a client variable selectedItemsCount.
            int selectedItemCount = DataSource == null ? 0 : DataSource.Count(item => item.Selected);

            ScriptManager.RegisterStartupScript(Page, typeof(Page), "selectedItemExists", 
                string.Format("selectedItemsCount = {0};\n", selectedItemCount), true);       
        }

        #endregion

        #region Public Methods

        public void FillDashboardDeploymentItemTypes()
        {
            IDashboardDeploymentService service = WorkflowRuntime.Engine.GetService<IDashboardDeploymentService>();
            var datasource = service.GetDashboardDeploymentItemTypes();

            cmbItemTypes.DataSource = datasource;
            cmbItemTypes.DataBind();
            // Setting SelectedIndex does not raise SelectedIndexChanged, so the first type's items
            // are loaded explicitly.
            cmbItemTypes.SelectedIndex = 0;
            LoadPageDashboardDeploymentItemType(cmbItemTypes.SelectedValue);
        }

        #endregion

        #region Private Methods

        private void LoadPageDashboardDeploymentItemType(string type)
        {
            IMonitoringService monitoring = WorkflowRuntime.Engine.GetService<IMonitoringService>();
            DashboardDeploymentItemCollection items = new DashboardDeploymentItemCollection();
            // Resets the view to the grid layout with select-all cleared and dependencies hidden
            // and unchecked. Only the "Chart" case shows the dependencies box, and it turns it on.
            panelGrid.Visible = true;
            panelStoredProcedure.Visible = false;
            txtStoredProcedure.Text = "";
            SelectAllForExport = false;
            chkIncludeDependencies.Visible = false;
            chkIncludeDependencies.Checked = false;
            // A type matching no case leaves the collection empty, so the grid binds with no rows.
            switch (type)
            {
                case "Chart":
                    chkIncludeDependencies.Visible = true;
                    chkIncludeDependencies.Checked = true;
                    ChartList charts = new ChartList(WorkflowRuntime.Engine);
                    foreach (Chart chart in charts)
                    {
                        // Each chart's title and description come from its text entry keyed by the
                        // current UI culture name, such as "en-US".
                        Text text = chart.TextList[GlobalizationInfo.Current.UICulture.Name];
                        DashboardDeploymentItem item = new DashboardDeploymentItem(chart.Id, text.Title, type, text.Description);
                        items.Add(item);
                    }
                    break;
                case "Indicator":
                    foreach (Indicator indicator in monitoring.GetIndicators())
                    {
                        DashboardDeploymentItem item = new DashboardDeploymentItem(indicator.Id, indicator.Name, type, indicator.Description);
                        items.Add(item);
                    }

                    break;
                case "Palette":
                    foreach (Palette palette in monitoring.GetPalettes())
                    {
                        DashboardDeploymentItem item = new DashboardDeploymentItem(palette.Id, palette.Name, type, palette.Description);
                        items.Add(item);
                    }
                    break;
                // No items are listed here. The grid is hidden, and the item comes later from
                // cvalStoredProcedure_ServerValidate.
                case "Stored Procedure":
                    items = new DashboardDeploymentItemCollection();
                    panelGrid.Visible = false;
                    panelStoredProcedure.Visible = true;
                    break;
                case "Dashboard Filter":
                    foreach (DashboardFilter filter in monitoring.GetDashboardFilters())
                    {
                        DashboardDeploymentItem item = new DashboardDeploymentItem(filter.Id, filter.Name, type, filter.Description);
                        items.Add(item);
                    }
                    break;
            }

            DataSource = items;
            // The list is sorted before binding, so the grid order matches the index arithmetic in
            // UpdateSelection.
            DataSource.Sort();
            BindGridView();
        }

        public void UpdateSelection()
        {
            // When the stored procedure panel is showing there are no grid rows to read, so
            // selections are left as they are.
            if (panelGrid.Visible)
            {
                foreach (GridViewRow row in gvItems.Rows)
                {
                    CheckBox chkExport = row.FindControl<CheckBox>("chkExport");
                    // A row's position in DataSource is page size times page index plus the row
                    // index: page 1 of size 10, row 4, gives item 14.
                    DataSource[(gvItems.PageSize * gvItems.PageIndex) + row.RowIndex].Selected = chkExport.Checked;
                }
            }
        }
        
        private void BindGridView()
        {

            gvItems.DataSource = DataSource;
            gvItems.DataBind();
        }
        #endregion

        /// <summary>
        /// Looks up the typed name through the deployment service. If found, the item is marked
        /// selected and becomes the only entry in DataSource. Otherwise validation fails.
        /// </summary>
        protected void cvalStoredProcedure_ServerValidate(object source, ServerValidateEventArgs args)
        {
            IDashboardDeploymentService service = WorkflowRuntime.Engine.GetService<IDashboardDeploymentService>();
            DashboardDeploymentItem item = service.GetStoredProcedure(args.Value);

            if (item != null)
            {
                item.Selected = true;
                DataSource = new DashboardDeploymentItemCollection();
                DataSource.Add(item);
            }
            else
            {
                args.IsValid = false;
            }
        }

        /// <summary>
        /// Resets the flags and the text box and empties DataSource in place. DataSource must
        /// already exist, and the grid is not rebound here.
        /// </summary>
        public void Clear()
        {
            IncludeDependencies = false;
            SelectAllForExport = false;
            DataSource.Clear();
            txtStoredProcedure.Text = string.Empty;
        }
  }
}

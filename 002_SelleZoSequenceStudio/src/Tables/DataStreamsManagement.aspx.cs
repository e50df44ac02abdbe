/*
 * Lists the data streams in the "Default" container, sorted by name, in a RadGrid with per-row
 * edit, version management and delete actions, and exports that list to CSV. Opening the page
 * needs Read permission unless the user is an administrator or developer. The edit, delete,
 * version, add and import actions are hidden from such users when they lack Write permission on a
 * fixed table id. On the first request OnPreRender localizes the page and binds the grid; on
 * postbacks the grid asks for data through its NeedDataSource event. Client script receives the
 * export and cancel texts and an XSRF token on each request.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebControls = System.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Studio.Tables
{
	using EntityQueryPage = SelleZo.Sequence.Studio.BasePages.EntityQueryPage; // the Studio's own base page, not 039's
    public class DataStreamsManagement : EntityQueryPage
    {
        #region Web Controls declarations

        // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
        protected HtmlControl HtmlTag;
        protected HtmlForm form;
        protected RadScriptManager RadScriptManager;
        protected Button ExportButton;
        protected UpdatePanel DataStreamDefinitionUpdatePanel;
        protected HtmlGenericControl gridTitle;
        protected Label DataStreamsTitleLabel;
        protected Image ExportImage;
        protected RadGrid DataStreamsDefinitionRadGrid;
        protected Forms.Web.UI.Controls.Button AddButton;
        protected Forms.Web.UI.Controls.Button ImportButton;
        protected WebControls.HiddenField ExportSetting;
        protected Panel ExportSettingsDialog;
        protected RadioButtonList ExportOptions;

        #endregion Web Controls declarations

        /// <summary>
        /// Fixed query path for the data streams table, replacing the base page's value.
        /// </summary>
        public override string QueryPath
        {
            get { return "sys:DataStreams/DataStreams"; }
        }

        /// <summary>
        /// Read is the lowest level OnPreInit accepts for users who are neither administrators nor
        /// developers.
        /// </summary>
        protected override TablePermissionAccess MinimumPermissionsRequired
        {
            get { return TablePermissionAccess.Read; }
        }

        protected void OnDataStreamsDefinitionRadGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // Only supplies data on postbacks; the first request binds the grid in OnPreRender
            // instead, and both apply the same "Default" filter and name order.
            if (IsPostBack)
            {
                var dataStreamDefinitionService = WorkflowRuntime.Engine.GetService<IDataStreamDefinitionService>();
                DataStreamsDefinitionRadGrid.DataSource = from d in dataStreamDefinitionService.DataStreams
                                                          where d.Container == "Default"
                                                          orderby d.Name
                                                          select d;
            }
        }

        /// <summary>
        /// Handles the ItemDataBound event of the data streams grid.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GridItemEventArgs"/> instance containing the event data.</param>
        protected void OnDataStreamsDefinitionRadGridItemDataBound(object sender, GridItemEventArgs e)
        {
            // Header, footer and other non-data items are skipped, as are rows whose data item is
            // not a DataStream.
            if (e.Item is GridDataItem dataItem)
            {
                var dataStreamDefinition = dataItem.DataItem as SelleZo.Sequence.DataStreams.DataStream;
                if (dataStreamDefinition != null)
                {
                    // Each action cell is expected to hold an ImageButton as its first control.
                    var deleteButton = dataItem["Delete"].Controls[0] as WebControls.ImageButton;
                    var manageVersionButton = dataItem["ManageVersions"].Controls[0] as WebControls.ImageButton;

                    dataItem["Edit"].ToolTip = RsButtons.Edit;
                    // Falls back to the English literal when the resource manager has no
                    // ManageVersions entry; the same pattern recurs for the headers and texts
                    // below.
                    manageVersionButton.ToolTip = RsText.ResourceManager.GetString("ManageVersions") != null ? RsText.ResourceManager.GetString("ManageVersions") : "Manage Versions";
                    deleteButton.ToolTip = RsButtons.Delete;

                    // The row's Id data key is URL-encoded before it goes into the query string of
                    // both the deployment page and the delete service address.
                    string pageUrl = string.Format("../Web/UI/Deployment/DataStreamDeploymentManagement.aspx?dataStreamId={0}", Sequence.Web.Security.AntiXss.UrlEncode(dataItem.GetDataKeyValue("Id").ToString()));

                    string deleteServiceUrl = string.Format("../Web/UI/Analytics/DataStreamDesignService.svc/designer/removedashboardsuite?dataStreamId={0}", Sequence.Web.Security.AntiXss.UrlEncode(dataItem.GetDataKeyValue("Id").ToString()));

                    // The stream name is put into the resource format and then
                    // JavaScript-string-encoded, so quotes in it cannot end the confirm literal.
                    // The handler always returns false, so the button never posts back; deletion
                    // happens only through the client deleteEntity call after the user confirms.
                    deleteButton.OnClientClick = "if (confirm(\"" + HttpUtility.JavaScriptStringEncode(string.Format(RsAlerts.ApproveDeleteDashboardSuiteQuestion, dataStreamDefinition.Name)) + "\")) deleteEntity(\"" + deleteServiceUrl + "\"); return false;";

                    // Opens the deployment page in a named 810 by 650 window and likewise cancels
                    // the postback.
                    manageVersionButton.OnClientClick = "openNewWindow(\"" + pageUrl + "\", \"ManageVersionsWindow\", 810, 650); return false;";
                }
            }
        }


        protected override void OnPreInit(System.EventArgs e)
        {
            base.OnPreInit(e);
            // Administrators and developers pass regardless of table permission; anyone else below
            // Read is sent to the error page before the page is built.
            if (!CurrentUser.IsAdministrator && !CurrentUser.IsDeveloper && this.Permission < MinimumPermissionsRequired)
            {
                this.RedirectToErrorPageWhenNoSufficientPermissions();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Registration, localization and the first binding happen only on the initial request;
            // permissions and script variables below are applied again every time.
            if (!IsPostBack)
            {
                this.RegisterControlOnClient(ExportSetting);
                this.RegisterControlOnClient(ExportOptions);
                this.RegisterControlOnClient(ExportButton);
                SetHtmlDirection();
                SetRadGridColumnsHeaderText();
                SetControlsText();
                SetButtonsText();
                SetExport();

                var dataStreamDefinitionService = WorkflowRuntime.Engine.GetService<IDataStreamDefinitionService>();
                DataStreamsDefinitionRadGrid.DataSource = from d in dataStreamDefinitionService.DataStreams
                                                          where d.Container == "Default"
                                                          orderby d.Name
                                                          select d;
                // Rebind makes the grid bind to the source just assigned, which is set late here
                // in PreRender.
                DataStreamsDefinitionRadGrid.Rebind();
            }
            SetPermissions();
            SetVariables();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Value "1" stands for all rows and "0" for the current page; "All" starts selected.
            ExportOptions.Items.Add(new ListItem(RsText.All, "1"));
            ExportOptions.Items.Add(new ListItem(RsText.CurrentPage, "0"));
            ExportOptions.Items[0].Selected = true;
        }

        protected void OnExportButtonClick(object sender, System.EventArgs e)
        {
            // Only "0" keeps paging and exports the current page; "1", an empty value or anything
            // else sets IgnorePaging and exports all rows.
            DataStreamsDefinitionRadGrid.ExportSettings.IgnorePaging = ExportSetting.Value == "0" ? false : true;
            DataStreamsDefinitionRadGrid.ExportSettings.FileName = "DashboardSuites";
            DataStreamsDefinitionRadGrid.ExportSettings.ExportOnlyData = true;
            // Action columns are hidden so the CSV holds only the data columns.
            DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Edit").Visible = false;
            DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Delete").Visible = false;
            DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("ManageVersions").Visible = false;
            DataStreamsDefinitionRadGrid.MasterTableView.ExportToCSV();
        }

        private void SetPermissions()
        {
            var autorizationService = Engine.GetService<IAuthorizationService>();
            // Asks the authorization service for the user's permission on the table with this
            // fixed Guid, which is not the Permission value checked in OnPreInit.
            var tablePermission = autorizationService.GetTablePermission(CurrentUser.UserId, new Guid("86093b5e-e112-481e-966a-49d536f9197e"));
            // Users without Write, unless administrators or developers, get a read-only view: the
            // row actions and the add and import buttons are hidden.
            if (!CurrentUser.IsAdministrator && !CurrentUser.IsDeveloper && tablePermission != TablePermissionAccess.Write)
            {
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Edit").Visible = false;
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Delete").Visible = false;
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("ManageVersions").Visible = false;
                AddButton.Visible = false;
                ImportButton.Visible = false;
            }
        }

        private void SetVariables()
        {
            var tokenGenerator = new Sequence.Web.Security.XsrfProtectionTokenGenerator();
            var scriptBuilder = new StringBuilder();
            scriptBuilder.AppendFormat("var exportText=\"{0}\";\n", RsButtons.Export);
            scriptBuilder.AppendFormat("var cancelText=\"{0}\";\n", RsButtons.Cancel);
            // The token is written into client script as xsrfToken, next to exportText and
            // cancelText, which carry the localized button captions.
            scriptBuilder.AppendFormat("var xsrfToken=\"{0}\";\n", tokenGenerator.GetXsrfToken(true, HttpContext.Current, null));
            // Registered on every request, partial postbacks included, under the key registerJS.
            ScriptManager.RegisterStartupScript(this, typeof(Page), "registerJS", scriptBuilder.ToString(), true);
        }

        #region UI Methods

        private void SetHtmlDirection()
        {
            // The user's Ltr flag picks "ltr" or "rtl", which is applied to the grid table, its
            // filter menu and the html element.
            string htmlDirection = CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
            DataStreamsDefinitionRadGrid.MasterTableView.Attributes.Add("dir", htmlDirection);
            DataStreamsDefinitionRadGrid.FilterMenu.Attributes.Add("dir", htmlDirection);
            HtmlTag.Attributes.Add("dir", htmlDirection);
        }
        private void SetExport()
        {
            ExportImage.ToolTip = RsButtons.Export;
            // Clicking the image calls the client function onExportClicking; the settings dialog
            // gets its caption from the title attribute.
            ExportImage.Attributes["onclick"] = "onExportClicking();";
            ExportSettingsDialog.Attributes.Add("title", RsText.ExportSettings);
        }

        private void SetRadGridColumnsHeaderText()
        {
            var table = DataStreamsDefinitionRadGrid.MasterTableView;
            if (table != null)
            {
                // Each header uses its resource text, or the English column name when the resource
                // is missing.
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Edit").HeaderText = RsButtons.ResourceManager.GetString("Edit") != null ? RsButtons.ResourceManager.GetString("Edit") : "Edit"; ;
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Name").HeaderText = RsText.ResourceManager.GetString("Name") != null ? RsText.ResourceManager.GetString("Name") : "Name";
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Description").HeaderText = RsText.ResourceManager.GetString("Description") != null ? RsText.ResourceManager.GetString("Description") : "Description";
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("ManageVersions").HeaderText = RsText.ResourceManager.GetString("ManageVersions") != null ? RsText.ResourceManager.GetString("ManageVersions") : "Manage Versions";
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Delete").HeaderText = RsButtons.ResourceManager.GetString("Delete") != null ? RsButtons.ResourceManager.GetString("Delete") : "Delete";
            }
        }

        private void SetControlsText()
        {
            DataStreamsTitleLabel.Text = RsTableNames.ResourceManager.GetString("DashboardSuites") != null ? RsTableNames.ResourceManager.GetString("DashboardSuites") : "Dashboard Suites";
            // Shown by the grid when no data streams match.
            DataStreamsDefinitionRadGrid.MasterTableView.NoMasterRecordsText = RsTableNames.ResourceManager.GetString("DashboardSuitesNoMasterRecordsText") != null ? RsTableNames.ResourceManager.GetString("DashboardSuitesNoMasterRecordsText") : "There are no Dashboard Suites.";
        }

        private void SetButtonsText()
        {
            // The labels sit inside the custom buttons and are found there by ID.
            AddButton.FindControl<Label>("AddNewRecordLabel").Text = RsButtons.ResourceManager.GetString("AddDashboardSuite") != null ? RsButtons.ResourceManager.GetString("AddDashboardSuite") : "Add Dashboard Suite";
            ImportButton.FindControl<Label>("ImportLabel").Text = RsButtons.ResourceManager.GetString("ImportDashboardSuite") != null ? RsButtons.ResourceManager.GetString("ImportDashboardSuite") : "Import Dashboard Suite";
        }
        #endregion UI Methods
    }
}

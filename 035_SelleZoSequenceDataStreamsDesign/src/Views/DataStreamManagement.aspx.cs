/*
 * Management page that lists every data stream in a RadGrid titled as dashboard suites. The grid
 * is filled from the runtime definition service and sorted in memory by its first sort expression.
 * Each row gets edit, delete, duplicate and manage-versions actions wired to client-side script.
 * Actions are hidden for the built-in HotOperations suites, and the write-level columns and
 * buttons are hidden for users who lack design rights. CSV export and the grid's own export
 * commands depend on the AllowExport application setting. Localized texts come from DesignRs with
 * English fallbacks. Most of the setup runs only on the first request, while permissions and
 * client variables are applied on every request.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SelleZo.Rad.Web.UI;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Design.Web.UI.Tables;
using EntityQueryPage = SelleZo.Sequence.Design.Web.UI.Tables.EntityQueryPage; // the one page base of the Tables namespace, the only name this file takes from it
using SelleZo.Sequence.Repository.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Security.Web.UI;
using SelleZo.Sequence.Web.Security;

// No part declares SelleZo.Sequence.Design.Web.UI.Shell.IServiceProvider and this file names no IServiceProvider: the alias is left as a comment.
// using IServiceProvider = SelleZo.Sequence.Design.Web.UI.Shell.IServiceProvider;

namespace SelleZo.Sequence.DataStreams.Design.Views
{
    public class DataStreamsManagement : EntityQueryPage
    {
        /// <summary>
        /// The two default suite names and the container name are compared without regard to case
        /// by IsSystemDashboardSuite. The container name also drives the Container sort order.
        /// </summary>
        private readonly string HotOpsManagerDefaultSuite = "OpsManagerCasesDashboard";
        private readonly string HotOpsTeamLeaderDefaultSuite = "TeamLeaderDashboard";
        private readonly string hotOperationsContainer = "HotOperations";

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
        protected RadButton AddButton;
        protected RadButton ImportButton;
        /// <summary>
        /// Holds the chosen export option on the client; OnExportButtonClick reads "0" as current
        /// page only and any other value as all pages.
        /// </summary>
        protected HiddenField ExportSetting;
        protected Panel ExportSettingsDialog;
        protected RadioButtonList ExportOptions;


        /// <summary>
        /// Query path reported to the EntityQueryPage base.
        /// </summary>
        public override string QueryPath
        {
            get { return "sys:DataStreams/DataStreams"; }
        }

        /// <summary>
        /// Read access is asked of the page as a whole; the write-level actions are hidden
        /// separately in SetPermissions.
        /// </summary>
        protected override TablePermissionAccess MinimumPermissionsRequired
        {
            get { return TablePermissionAccess.Read; }
        }

        /// <summary>
        /// Orders strings so that the given default value always comes first, matched without
        /// regard to case, and orders the rest with culture-sensitive string.Compare. With default
        /// "HotOperations", the list "default", "hotoperations", "Alpha" sorts to "hotoperations",
        /// "Alpha", "default".
        /// </summary>
        private class DefaultOrderComparer : IComparer<string>
        {
            private string defaultOrder;

            public DefaultOrderComparer(string defaultOrder)
            {
                this.defaultOrder = defaultOrder;
            }

            int IComparer<string>.Compare(string a, string b)
            {
                bool aMatchesDefault = string.Equals(a, defaultOrder, StringComparison.OrdinalIgnoreCase);
                bool bMatchesDefault = string.Equals(b, defaultOrder, StringComparison.OrdinalIgnoreCase);
                // at least one element is default and another isn't
                if (aMatchesDefault ^ bMatchesDefault)
                    return aMatchesDefault ? -1 : 1;
                
                // both or neither are default -> use string comparison
                return string.Compare(a, b);
            }
        }
        
        /// <summary>
        /// Rebuilds the whole list on each data request: all streams are loaded into an array and
        /// sorted by field, and RadGrid then pages and displays the result.
        /// </summary>
        protected void OnDataStreamsDefinitionRadGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            IDataStreamDefinitionService dataStreamDefinitionService = WorkflowRuntime.Engine.GetService<IDataStreamDefinitionService>();

            DataStream[] dataStreams = dataStreamDefinitionService.DataStreams.ToArray();

            // determine sorting expression
            string fieldName = "Name";
            GridSortOrder sortOrder = GridSortOrder.Ascending;
            // Only the first sort expression is used, so multi-column sorting is reduced to its
            // first column.
            if (DataStreamsDefinitionRadGrid.MasterTableView.SortExpressions.Count > 0)
            {
                fieldName = DataStreamsDefinitionRadGrid.MasterTableView.SortExpressions[0].FieldName;
                sortOrder = DataStreamsDefinitionRadGrid.MasterTableView.SortExpressions[0].SortOrder;
            }


            IEnumerable<DataStream> sortedDataStreams;
            // Unknown field names fall back to sorting by Name, the same as when no sort
            // expression is set.
            switch (fieldName)
            {
                case "Name": sortedDataStreams = dataStreams.OrderBy(ds => ds.Name); break;
                case "Description": sortedDataStreams = dataStreams.OrderBy(ds => ds.Description); break;
                // Sorts HotOperations first, the other containers alphabetically, and by Name
                // within a container.
                case "Container": sortedDataStreams = dataStreams.OrderBy(ds => ds.Container, new DefaultOrderComparer(hotOperationsContainer)).ThenBy(ds => ds.Name); break;
                case "CreatedAt": sortedDataStreams = dataStreams.OrderBy(ds => ds.CreatedAt); break;
                default: sortedDataStreams = dataStreams.OrderBy(ds => ds.Name); break;
            }
            // Descending reverses the whole sorted sequence. For Container, HotOperations then
            // moves to the end and the names within each container run Z to A.
            if (sortOrder == GridSortOrder.Descending)
            {
                sortedDataStreams = sortedDataStreams.Reverse();
            }
            
            DataStreamsDefinitionRadGrid.MasterTableView.DataSource = sortedDataStreams;
        }

        /// <summary>
        /// Runs for every bound item; only data rows carrying a DataStream are handled, and header,
        /// footer and pager items pass through.
        /// </summary>
        protected void OnDataStreamsDefinitionRadGridItemDataBound(object sender, GridItemEventArgs e)
        {
            RadGrid grid = sender as RadGrid;
            GridDataItem dataItem = e.Item as GridDataItem;
            if (dataItem != null)
            {
                DataStream dataStream = dataItem.DataItem as DataStream;
                if (dataStream != null)
                {
                    HyperLink linkEdit = dataItem["Edit"].Controls[0] as HyperLink;
                    ImageButton removeButton = dataItem["Delete"].Controls[0] as ImageButton;
                    ImageButton manageVersionsButton = dataItem["ManageVersions"].Controls[0] as ImageButton;
                    ImageButton duplicateButton = dataItem["Duplicate"].Controls[0] as ImageButton;

                    // Each text is looked up twice and falls back to an English literal when the
                    // resource is missing; the same pattern is used across the page.
                    duplicateButton.ToolTip = DesignRs.ResourceManager.GetString("Duplicate") != null ? DesignRs.ResourceManager.GetString("Duplicate") : "Duplicate";


                    // The id comes from the row's data key and is URL-encoded. The client function
                    // performActionEntity gets the service path and the confirmation question.
                    string duplicatePath = ResolveUrl(string.Format("~/Web/UI/Analytics/DataStreamDesignService.svc/designer/duplicatedashboardsuite?dataStreamId={0}", AntiXss.UrlEncode(dataItem.GetDataKeyValue("Id").ToString())));
                    string question = DesignRs.DashboardSuiteDuplicationConfirmation;

                    duplicateButton.OnClientClick = "performActionEntity(\"" + duplicatePath + "\", \"" + question + "\"); return false;";

                    // The built-in HotOperations suites keep only the duplicate action; their
                    // edit, delete and versions controls are hidden.
                    if (IsSystemDashboardSuite(dataItem["Name"].Text, dataItem["Container"].Text))
                    {
                        linkEdit.Visible = false;
                        removeButton.Visible = false;
                        manageVersionsButton.Visible = false;
                    }
                    else
                    {
                        linkEdit.ToolTip = DesignRs.Edit;
                        removeButton.ToolTip = DesignRs.Delete;
                        manageVersionsButton.ToolTip = DesignRs.ResourceManager.GetString("ManageVersions") != null ? DesignRs.ResourceManager.GetString("ManageVersions") : "Manage Versions";


                        string manageVersionsPath = ResolveUrl(string.Format("~/Web/UI/Deployment/DataStreamDeploymentManagement.aspx?dataStreamId={0}", AntiXss.UrlEncode(dataItem.GetDataKeyValue("Id").ToString())));

                        string deletePath = ResolveUrl(string.Format("~/Web/UI/Analytics/DataStreamDesignService.svc/designer/removedashboardsuite?dataStreamId={0}", AntiXss.UrlEncode(dataItem.GetDataKeyValue("Id").ToString())));

                        // The stream name is formatted into the localized question, and the
                        // question is JS-quoted before it is embedded in the confirm call.
                        removeButton.OnClientClick = "if (confirm(" + JsUtil.EncloseJsValueString(string.Format(DesignRs.ApproveDeleteDashboardSuiteQuestion, dataStream.Name)) + ")) performActionEntity(\"" + deletePath + "\"); return false;";

                        // Opens the deployment management page in a named 810 by 650 window, so
                        // repeated clicks reuse the same window.
                        manageVersionsButton.OnClientClick = "openNewWindow(\"" + manageVersionsPath + "\", \"ManageVersionsWindow\", 810, 650); return false;";
                    }

                    // Non-default containers are shown as a styled span. The wrap is skipped
                    // during data-only export, which OnExportButtonClick turns on, so the CSV
                    // keeps plain container text.
                    if (!(string.Equals(dataItem["Container"].Text, "default", StringComparison.OrdinalIgnoreCase)) && !(grid.ExportSettings.ExportOnlyData))
                    {
                        dataItem["Container"].Text = "<span>" + dataItem["Container"].Text + "</span>";
                        dataItem["Container"].CssClass = "container";
                    }

                }
            }
        }

        /// <summary>
        /// The ItemCommand handler is attached on every load, because handlers added in code are
        /// not kept across postbacks.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // add event handler
            DataStreamsDefinitionRadGrid.ItemCommand += OnDataStreamsDefinitionRadGridItemCommand;
        }

        /// <summary>
        /// Directions, texts, export setup and the Rebind that raises NeedDataSource run only on
        /// the first request. Permissions and client variables are applied on postbacks too.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!IsPostBack)
            {
                SetHtmlDirection();
                SetRadGridColumnsHeaderText();
                SetControlsText();
                SetButtonsText();

                SetExport();

                DataStreamsDefinitionRadGrid.Rebind();
            }
            SetPermissions();
            SetVariables();
            
        }

        /// <summary>
        /// The values "1" for all pages and "0" for the current page are the ones
        /// OnExportButtonClick later reads from ExportSetting.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            if (IsTableExportAllowed) //Export is enabled only if table export is allowed
            {
                ExportOptions.Items.Add(new ListItem(DesignRs.All, "1"));
                ExportOptions.Items.Add(new ListItem(DesignRs.CurrentPage, "0"));
                ExportOptions.Items[0].Selected = true; // Always exports all pages
            }

        }

        /// <summary>
        /// Event handler that performs export of table to csv format file.
        /// </summary>
        protected void OnExportButtonClick(object sender, EventArgs e)
        {
            // Export is refused when the setting forbids it. Otherwise "0" limits the export to
            // the current page, and any other value, including an empty one, exports all pages.
            // The action columns are hidden and data-only mode is set before ExportToCSV.
            if (IsTableExportAllowed)
            {
            // show only data-related columns for export
            DataStreamsDefinitionRadGrid.ExportSettings.IgnorePaging = ExportSetting.Value != "0" ? true : false;
            DataStreamsDefinitionRadGrid.ExportSettings.FileName = "DashboardSuites";
            DataStreamsDefinitionRadGrid.ExportSettings.ExportOnlyData = true;
            DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Edit").Visible = false;
            DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Delete").Visible = false;
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Duplicate").Visible = false;
            DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("ManageVersions").Visible = false;

                DataStreamsDefinitionRadGrid.MasterTableView.ExportToCSV();
        }
        }
        /// <summary>
        /// Both conditions must hold. For example "teamleaderdashboard" in container
        /// "hotoperations" is a system suite, while the same name in "default" is not.
        /// </summary>
        private bool IsSystemDashboardSuite(string suiteName, string containerName)
        {
            return (string.Equals(suiteName, HotOpsManagerDefaultSuite, StringComparison.OrdinalIgnoreCase)
                 || string.Equals(suiteName, HotOpsTeamLeaderDefaultSuite, StringComparison.OrdinalIgnoreCase))
                   && string.Equals(containerName, hotOperationsContainer, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Checks whether exports of the table is allowed or not.
        /// </summary>
        private bool IsTableExportAllowed
        {
            // Read from configuration on each use. A missing setting allows export, and a value
            // bool.TryParse rejects, such as "yes", sets isAllowed to false and blocks it.
            get
            {
                bool isAllowed = true;
                string appSetting = ConfigurationManager.AppSettings["SelleZo.Sequence.Administration.Tables.AllowExport"];
                if (appSetting != null)
                {
                    bool.TryParse(appSetting, out isAllowed);
                }
                return isAllowed;
            }
        }

        /// <summary>
        /// Event handler for Export and Print buttons from the Grid footer when it's disabled.
        /// </summary>
        private void OnDataStreamsDefinitionRadGridItemCommand(object sender, GridCommandEventArgs e)
        {
            // Cancels only the four export commands, and only when export is not allowed; paging,
            // sorting and other commands continue.
            if (!IsTableExportAllowed)
            {
                if (e.CommandName == "ExportToWord" || e.CommandName == "ExportToPdf" || e.CommandName == "ExportToCsv"
                || e.CommandName == "ExportToExcel")
                {
                    e.Canceled = true;
                }
            }
        }
        private void SetPermissions()
        {
            // The table permission is read for the current user against a fixed table id.
            IAuthorizationService authorizationService = Engine.GetService<IAuthorizationService>();

            TablePermissionAccess accessDesigner = authorizationService.GetTablePermission(
                CurrentUser.UserId,
                new Guid("86093b5e-e112-481e-966a-49d536f9197e"));
            // Only an exact Write level, or the administrator or developer role, keeps the edit,
            // delete, duplicate and versions columns and the add and import buttons.
            if (!CurrentUser.IsAdministrator && !CurrentUser.IsDeveloper && (accessDesigner != TablePermissionAccess.Write))
            {
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Edit").Visible = false;
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Delete").Visible = false;
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Duplicate").Visible = false;
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("ManageVersions").Visible = false;
                AddButton.Visible = false;
                ImportButton.Visible = false;
            }
        }

        private void SetVariables()
        {
            // Publishes the export and cancel labels and a fresh XSRF token as global script
            // variables under the key "registerJS", through ScriptManager, on every request.
            XsrfProtectionTokenGenerator generator = new XsrfProtectionTokenGenerator();
            
            StringBuilder strBld = new StringBuilder();
            
            strBld.AppendFormat("var exportText=\"{0}\";\n", DesignRs.Export);
            strBld.AppendFormat("var cancelText=\"{0}\";\n", DesignRs.Cancel);
            strBld.AppendFormat("var xsrfToken=\"{0}\";\n", generator.GetXsrfToken(true, HttpContext.Current));
            
            ScriptManager.RegisterStartupScript(this, typeof(Page), "registerJS", strBld.ToString(), true);
        }



        /// <summary>
        /// Direction follows the user's Ltr flag and is set on the grid table, its filter menu and
        /// the html element.
        /// </summary>
        private void SetHtmlDirection()
        {
            string dir = CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";
            DataStreamsDefinitionRadGrid.MasterTableView.Attributes.Add("dir", dir);
            DataStreamsDefinitionRadGrid.FilterMenu.Attributes.Add("dir", dir);
            HtmlTag.Attributes.Add("dir", dir);
        }

        /// <summary>
        /// When export is allowed, the hidden setting, the options list and the export button are
        /// registered for client access, and the export image calls onExportClicking. Otherwise
        /// only the image is hidden.
        /// </summary>
        private void SetExport()
        {
            if(IsTableExportAllowed)
            {
                this.RegisterControlOnClient(ExportSetting);
                this.RegisterControlOnClient(ExportOptions);
                this.RegisterControlOnClient(ExportButton);
                

                ExportImage.Visible = true;
                ExportImage.ToolTip = DesignRs.Export;
                ExportImage.Attributes["onclick"] = "onExportClicking();";

                ExportSettingsDialog.Attributes.Add("title", DesignRs.ExportSettings);
            }
            else
            {
                ExportImage.Visible = false;
            }
        }
        
        /// <summary>
        /// Column headers are found by unique name and get a resource text or an English fallback.
        /// </summary>
        private void SetRadGridColumnsHeaderText()
        {
            if (DataStreamsDefinitionRadGrid.MasterTableView != null)
            {
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Edit").HeaderText = DesignRs.ResourceManager.GetString("Edit") != null ? DesignRs.ResourceManager.GetString("Edit") : "Edit";
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Name").HeaderText = DesignRs.ResourceManager.GetString("Name") != null ? DesignRs.ResourceManager.GetString("Name") : "Name";
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Description").HeaderText = DesignRs.ResourceManager.GetString("Description") != null ? DesignRs.ResourceManager.GetString("Description") : "Description";
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("CreatedAt").HeaderText = DesignRs.ResourceManager.GetString("CreatedAt") != null ? DesignRs.ResourceManager.GetString("CreatedAt") : "Created At";
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Container").HeaderText = DesignRs.ResourceManager.GetString("Container") != null ? DesignRs.ResourceManager.GetString("Container") : "Container";
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Duplicate").HeaderText = DesignRs.ResourceManager.GetString("Duplicate") != null ? DesignRs.ResourceManager.GetString("Duplicate") : "Duplicate";
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("ManageVersions").HeaderText = DesignRs.ResourceManager.GetString("ManageVersions") != null ? DesignRs.ResourceManager.GetString("ManageVersions") : "Manage Versions";
                DataStreamsDefinitionRadGrid.MasterTableView.GetColumn("Delete").HeaderText = DesignRs.ResourceManager.GetString("Delete") != null ? DesignRs.ResourceManager.GetString("Delete") : "Delete";
            }
        }

        /// <summary>
        /// Sets the grid title and the empty-grid message, each with an English fallback.
        /// </summary>
        private void SetControlsText()
        {
            DataStreamsTitleLabel.Text = DesignRs.ResourceManager.GetString("DashboardSuites") != null ? DesignRs.ResourceManager.GetString("DashboardSuites") : "Dashboard Suites";
            DataStreamsDefinitionRadGrid.MasterTableView.NoMasterRecordsText = DesignRs.ResourceManager.GetString("DashboardSuitesNoMasterRecordsText") != null ? DesignRs.ResourceManager.GetString("DashboardSuitesNoMasterRecordsText") : "There are no Dashboard Suites.";
        }

        /// <summary>
        /// The labels are found inside the Rad buttons by ID and get a resource text or an English
        /// fallback.
        /// </summary>
        private void SetButtonsText()
        {
            AddButton.FindControl<Label>("AddNewRecordLabel").Text = DesignRs.ResourceManager.GetString("AddDashboardSuite") != null ? DesignRs.ResourceManager.GetString("AddDashboardSuite") : "Add Dashboard Suite";
            ImportButton.FindControl<Label>("ImportLabel").Text = DesignRs.ResourceManager.GetString("ImportDashboardSuite") != null ? DesignRs.ResourceManager.GetString("ImportDashboardSuite") : "Import Dashboard Suite";
        }
    }
}

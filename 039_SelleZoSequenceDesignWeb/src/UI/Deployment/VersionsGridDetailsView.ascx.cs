/*
 * Lists the stored deployment versions of the workflow named by the workflowId query value in
 * rgVersions, and lets the user download, restore, delete or create versions. Page_Load binds the
 * grid once through FillExistingPackages. ItemDataBound fills each row's labels and button
 * arguments, and ItemCommand handles delete and download postbacks, rebinding after a delete.
 * Restore and create-package links get popup scripts built from OpenWindowOptions, with workflowId
 * normalised by GetWorkflowIdQueryValue. Failures are written to the event log rather than shown.
 */
#region Using Directives

using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Security;

#endregion

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public partial class VersionsGridDetailsView : SequenceUserControl
    {

        #region Events

        /// <summary>
        /// Binds only on the first request; postbacks are not rebound here, so after a delete
        /// ItemCommand refreshes the grid by calling FillExistingPackages itself.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                FillExistingPackages();
            }
        }

        protected void FillExistingPackages()
        {
            try
            {
                // A missing or malformed workflowId makes the Guid constructor throw; the catch
                // below logs it and leaves the grid unbound.
                Guid workflowId = new Guid(Request["workflowId"]);
                IDeploymentService dService = GetService<IDeploymentService>();

                rgVersions.DataSource = dService.GetDeploymentVersions(workflowId);
                rgVersions.DataBind();
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs on every request, postbacks included, so the create-package link always carries the
        /// popup script; its window settings match GetRestoreVersionClientClick.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            OpenWindowOptions options = new OpenWindowOptions(this);
            // An absent or invalid workflowId becomes an empty string here, giving
            // "workflowId=&versionmanagement=1" rather than raw query text.
            options.Url = string.Format("CreateWorkflowPackage.aspx?workflowId={0}&versionmanagement=1", GetWorkflowIdQueryValue());
            options.Width = Unit.Pixel(810);
            options.Height = Unit.Pixel(600);
            options.Center = true;
            options.ShowToolBar = false;
            options.ShowLocation = false;
            options.ShowDirectories = false;
            options.ShowStatusBar = false;
            options.Scrollable = true;
            options.Resizable = true;
            options.CopyHistory = false;
            options.CancelPostBack = true;
            options.Name = "versionmanagement";

            lbtnCreatePackage.OnClientClick = UIExtensions.GetOpenWindowReference(ScriptManager.GetCurrent(Page), options);
        }

        /// <summary>
        /// Returns the query workflowId rewritten in the Guid's standard hyphenated lowercase form,
        /// or an empty string when it is missing or does not parse, so only a well-formed Guid
        /// reaches the popup URLs.
        /// </summary>
        private string GetWorkflowIdQueryValue()
        {
            string workflowId = Request["workflowId"];
            if (string.IsNullOrEmpty(workflowId))
            {
                return string.Empty;
            }

            try
            {
                return new Guid(workflowId).ToString();
            }
            catch (FormatException)
            {
                return string.Empty;
            }
            catch (OverflowException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the client-click script that opens url in the same named popup window and size
        /// used by the create-package link.
        /// </summary>
        protected string GetRestoreVersionClientClick(string url)
        {
            OpenWindowOptions options = new OpenWindowOptions(this);
            options.Url = url;
            options.Width = Unit.Pixel(810);
            options.Height = Unit.Pixel(600);
            options.Center = true;
            options.ShowToolBar = false;
            options.ShowLocation = false;
            options.ShowDirectories = false;
            options.ShowStatusBar = false;
            options.Scrollable = true;
            options.Resizable = true;
            options.CopyHistory = false;
            options.CancelPostBack = true;
            options.Name = "versionmanagement";

            return UIExtensions.GetOpenWindowReference(ScriptManager.GetCurrent(Page), options);
        }

        protected void rgVersions_ItemDataBound(object sender, GridItemEventArgs e)
        {
            // Only data rows are filled; header, footer and other item types fall through
            // untouched.
            switch (e.Item.ItemType)
            {
                case GridItemType.Item:
                case GridItemType.AlternatingItem:
                    GridDataItem item = (GridDataItem)e.Item;
                    DeploymentVersion dVersion = (DeploymentVersion)item.DataItem;

                    item.Style["cursor"] = "pointer";

                    Label lblName = (Label)item.FindControl("lblName");
                    Label lblComments = (Label)item.FindControl("lblComments");
                    Label lblArchivedBy = (Label)item.FindControl("lblArchivedBy");
                    Label lblStoredDate = (Label)item.FindControl("lblStoredDate");

                    LinkButton downloadButton = item.FindControl<LinkButton>("lbtnDownload");
                    LinkButton restoreButton = item.FindControl<LinkButton>("lbtnRestore");
                    ImageButton deleteButton = item.FindControl<ImageButton>("ibtnDeleteButton");

                    // Name
                    lblName.Text = AntiXss.HtmlEncode(dVersion.Name);
                    // The label text above is HTML-encoded while the tooltip keeps the raw name;
                    // DownloadVersion later reads that encoded text back for the file name.
                    lblName.ToolTip = dVersion.Name;

                    // Desscription
                    lblComments.Text = AntiXss.HtmlEncode(dVersion.Comments);
                    lblComments.ToolTip = dVersion.Comments;

                    // Stored Date
                    lblStoredDate.Text = AntiXss.HtmlEncode(this.ConvertDateToString(dVersion.StoredAt));

                    // Archived By
                    lblArchivedBy.Text = AntiXss.HtmlEncode(dVersion.UserDisplayName);

                    // Command Arguments
                    downloadButton.CommandArgument = dVersion.Id + ";" + item.ItemIndex;
                    // Download and restore arguments pack id and row index as "id;index", so
                    // version 42 in row 3 gives "42;3"; the delete argument below is the bare id.
                    restoreButton.CommandArgument = dVersion.Id + ";" + item.ItemIndex;
                    deleteButton.CommandArgument = dVersion.Id.ToString();

                    string url = string.Format("RestoreFromDatabase.aspx?importType=RestoreFrom&workflowId={0}&versionId={1}", GetWorkflowIdQueryValue(), dVersion.Id);
                    restoreButton.OnClientClick = GetRestoreVersionClientClick(url);

                    // Preselects the row whose id matches the versionId query value; the match is
                    // on strings, so "042" would not select version 42.
                    if (Request["versionId"] == dVersion.Id.ToString())
                    {
                        item.Selected = true;
                    }

                    break;
            }
        }

        protected void rgVersions_ItemCommand(object sender, GridCommandEventArgs e)
        {
            if (e.CommandName == "DeleteVersion")
            {
                // Parses the bare id that the delete button's CommandArgument carries.
                int versionId = 0;
                Convert.ToInt32(e.CommandArgument);
                int.TryParse(e.CommandArgument.ToString(), out versionId);

                try
                {
                    IDeploymentService dService = GetService<IDeploymentService>();
                    // The grid is rebound only when the delete call returns without throwing; on
                    // failure the error is logged and the old rows stay.
                    dService.DeleteDeploymentVersion(versionId);

                    //Refresh
                    FillExistingPackages();
                }
                catch (Exception ex)
                {
                    DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                }
            }
            if (e.CommandName == "DownloadVersion")
            {
                // Splits the "id;index" argument: "42;3" gives versionId 42 and rowIndex 3, and a
                // part that fails to parse stays 0.
                string[] args = e.CommandArgument.ToString().Split(';');
                int versionId = 0;
                int rowIndex = 0;
                int.TryParse(args[0], out versionId);
                int.TryParse(args[1], out rowIndex);

                string contentType = null;

                try
                {
                    IDeploymentService dService = GetService<IDeploymentService>();
                    IWorkflowDefinitionService workflowService = GetService<IWorkflowDefinitionService>();
                    Workflow workflow = workflowService.GetWorkflow(new Guid(Request["workflowId"]));

                    byte[] package = dService.GetDeploymentVersionPackage(versionId, out contentType);

                    // rowIndex finds the clicked row so its name label can supply the file name.
                    Label lblName = rgVersions.MasterTableView.Items[rowIndex].FindControl<Label>("lblName");

                    // Both name parts are URL-path-encoded, so workflow "Order Flow" with version
                    // label "v1" gives filename Order%20Flow-v1.zip.
                    string contentDisposition = string.Format("attachment;filename={0}-{1}.zip", Server.UrlPathEncode(workflow.Name), Server.UrlPathEncode(lblName.Text));

                    // Clears anything already buffered so the response holds only the package
                    // bytes under their stored content type; Response.End then stops the rest of
                    // the page from rendering.
                    Response.ClearHeaders();
                    Response.ClearContent();
                    Response.ContentType = contentType;
                    Response.AddHeader("content-disposition", contentDisposition);
                    Response.BinaryWrite(package);
                    Response.End();
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // Do nothing, is caused by the Response.End()
                    // NOTE: This practive is not considered as "correct", but no
                    // direct way is available to "avoid" ThreadAbortException at time of writing
                    // As a result this as "normal" function with current implementation
                }
                catch (Exception ex)
                {
                    DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                }
            }
        }

        #endregion
    }
}

/*
 * Runs a three-page dashboard export wizard. Page 0 holds the grid of items to export, page 1 lets
 * the user pick more items (optionally with chart dependencies), and page 2 shows the result and
 * the download link. Export builds a definition from the grid's view-state collection, gets the
 * package bytes from the deployment service, stores them under a new Guid and writes that Guid
 * into the download link's CommandArgument. The download handler later reads the Guid back and
 * streams the stored bytes. Wizard pages are reached by index and controls by id, so reordering
 * pages or renaming controls in the markup breaks these lookups.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using Res = SelleZo.Sequence.Design.DesignRs;
using SelleZo.Sequence.Deployment.Dashboard;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Net;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public partial class DashboardExport : DeploymentPage
    {
        #region Membres
        #endregion

        #region Properties
        #endregion

        /// <summary>
        /// Overrides the base page's hook and returns the export-specific text for a user who lacks
        /// permission.
        /// </summary>
        protected override string GetPermissionViolationMessage()
        {
            return "You don't have sufficient permissions to export a dashboard package.";
        }

        /// <summary>
        /// Runs on every request, including postbacks, so the client registrations and the error
        /// handler subscription are set up again each time.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            RegisterJavascriptVariables();

            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
            // The subscription is not kept between requests, which is why it is attached here on
            // every load.
            scriptManager.AsyncPostBackError += new EventHandler<AsyncPostBackErrorEventArgs>(pageScriptManager_AsyncPostBackError);
        }

        private void pageScriptManager_AsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
        {
            // Copies the thrown exception's own message into the async postback error text, so the
            // client receives that message.
            ScriptManager.GetCurrent(Page).AsyncPostBackErrorMessage = e.Exception.Message;
        }

        #region Event Handlers

        /// <summary>
        /// Handles the Click event of the btnExport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            // The result controls live on wizard page 2. They are looked up before the try so the
            // catch block can also switch the panels and show the error.
            Panel pnlSuccesMessage = WizardForm.WizardPages[2].FindControl<Panel>("pnlSuccesMessage");
            Panel pnlErrorMessage = WizardForm.WizardPages[2].FindControl<Panel>("pnlErrorMessage");
            Label lblErrorMessage = WizardForm.WizardPages[2].FindControl<Label>("lblErrorMessage");
            // The download link is found inside the success panel here, while lbtnDownload_Click
            // looks it up from page 2 directly.
            LinkButton lbtnDownload = pnlSuccesMessage.FindControl<LinkButton>("lbtnDownload");

            try
            {
                IDashboardDeploymentService service = Engine.GetService<IDashboardDeploymentService>();
                DashboardExportGrid dashboardExportGrid = WizardForm.WizardPages[0].FindControl<DashboardExportGrid>("dashboardExportGrid");

                // The service receives the physical path of the application's Shared Resources
                // folder along with the fixed package name.
                string targetDir = Page.Server.MapPath("~/Shared Resources");
                string fileName = "DashboardPackage.zip";

                // The items come from the grid's view-state collection. OnPreRender disables the
                // export button whenever that collection is empty.
                DashboardDeploymentDefinition definition = service.CreateExportDefinitions(fileName, targetDir, dashboardExportGrid.DataSource);
                byte[] packageBuffer = service.Export(definition);

                // Every export gets a new Guid as the key for the stored package, so repeated
                // exports do not share an entry. The same id travels to lbtnDownload_Click through
                // CommandArgument.
                Guid packageId = Guid.NewGuid();
                // The MIME type is derived from the .zip file name and stored with the bytes, so
                // the download can send it back without working it out again.
                string mimeType = MimeTypes.GetContentType(fileName);

                service.AddDashboardDeploymentPackage(packageId, packageBuffer, mimeType);

                pnlSuccesMessage.Visible = true;
                pnlErrorMessage.Visible = false;
                lbtnDownload.CommandArgument = packageId.ToString();
            }
            catch (Exception ex)
            {
                // Any failure in the lookup, export or storage steps lands here. The success panel
                // is hidden, the raw exception message is shown, and the exception is logged.
                pnlSuccesMessage.Visible = false;
                pnlErrorMessage.Visible = true;
                lblErrorMessage.Text = ex.Message;
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnNext control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnNext_Click(object sender, EventArgs e)
        {
            // Next goes straight to result page 2 and skips the item picker on page 1.
            WizardForm.ActivePageIndex = 2;
        }

        /// <summary>
        /// Adds the items checked on page 1 to the export grid and returns to page 0. If page
        /// validation fails, nothing changes.
        /// </summary>
        protected void btnAddItems_Click(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                DashboardExportGrid dashboardExportGrid = WizardForm.WizardPages[0].FindControl<DashboardExportGrid>("dashboardExportGrid");
                AddDashboardDeploymentItem addDashboardDeploymentItem = WizardForm.WizardPages[1].FindControl<AddDashboardDeploymentItem>("addDashboardDeploymentItem");

                // Must run before the Selected filter below, which reads the state this call
                // leaves on the items.
                addDashboardDeploymentItem.UpdateSelection();

                // Example: with three items checked, one of them a Chart, and IncludeDependencies
                // on, the grid receives the three items plus whatever the service returns for that
                // chart. Duplicates are not filtered out here.
                foreach (DashboardDeploymentItem item in from item in addDashboardDeploymentItem.DataSource
                                                         where item.Selected
                                                         select item)
                {
                    // Adding to the grid's collection raises its ItemAdded event, which the grid
                    // handles by flagging a re-sort before the next bind.
                    dashboardExportGrid.DataSource.Add(item);

                    // Only items whose Type equals "Chart" exactly (ordinal, case-sensitive) have
                    // their dependencies pulled in.
                    if (addDashboardDeploymentItem.IncludeDependencies && item.Type == "Chart")
                    {
                        IEnumerable<DashboardDeploymentItem> dependencies = Engine.GetService<IDashboardDeploymentService>().GetItemDependencies(item);
                        dashboardExportGrid.DataSource.AddRange(dependencies);
                    }
                }
                // Clears the picker only after the loop, because the loop still reads its
                // DataSource.
                addDashboardDeploymentItem.Clear();

                // Rebinds the grid so the new rows appear. Any pending re-sort is applied inside
                // BindGridView.
                dashboardExportGrid.BindGridView();

                WizardForm.ActivePageIndex = 0;
            }
        }

        /// <summary>
        /// Handles the Click event of the btnBack control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnBack_Click(object sender, EventArgs e)
        {
            WizardForm.ActivePageIndex = 0;
        }

        /// <summary>
        /// Handles the grid's AddItem event. It fills the type list on page 1 before showing that
        /// page, so the picker opens populated.
        /// </summary>
        protected void dashboardExportGrid_AddItem(object sender, EventArgs e)
        {
            AddDashboardDeploymentItem addDashboardDeploymentItem = WizardForm.WizardPages[1].FindControl<AddDashboardDeploymentItem>("addDashboardDeploymentItem");

            addDashboardDeploymentItem.FillDashboardDeploymentItemTypes();

            WizardForm.ActivePageIndex = 1;
        }

        /// <summary>
        /// Streams the package whose id btnExport_Click stored in CommandArgument. If the argument
        /// does not parse as a Guid, nothing is written and the page renders normally.
        /// </summary>
        protected void lbtnDownload_Click(object sender, EventArgs e)
        {

            LinkButton lbtnDownload = WizardForm.WizardPages[2].FindControl<LinkButton>("lbtnDownload");
            Guid guid;

            if(GuidUtil.TryParse(lbtnDownload.CommandArgument, out guid))
            {
                IDashboardDeploymentService service = Engine.GetService<IDashboardDeploymentService>();
                string mimeType;

                // The MIME type comes back with the bytes that AddDashboardDeploymentPackage
                // stored under this Guid.
                byte[] packageBuffer = service.GetDashboardDeploymentPackage(guid, out mimeType);

                string fileName = "DashboardPackage.zip";
                // Produces the header value "attachment;filename=DashboardPackage.zip", so the
                // browser saves the bytes as a file.
                var contentDisposition = string.Format("attachment;filename=" + fileName);
                // Clears the headers and buffered content so only the zip bytes and the headers
                // set below go out.
                Response.ClearHeaders();
                Response.ClearContent();
                Response.ContentType = mimeType;
                Response.AddHeader("content-disposition", contentDisposition);
                Response.BinaryWrite(packageBuffer);
                // Ends the response so no page markup is appended after the binary content.
                Response.End();
            }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Registers the export, cancel and next buttons of page 0 through the script manager's
        /// client registration. Page_Load calls this on every request.
        /// </summary>
        private void RegisterJavascriptVariables()
        {
            WizardButton btnExport = WizardForm.WizardPages[0].FindControl<WizardButton>("btnExport");
            WizardButton btnCancel = WizardForm.WizardPages[0].FindControl<WizardButton>("btnCancel");
            WizardButton btnNext = WizardForm.WizardPages[0].FindControl<WizardButton>("btnNext");

            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
            scriptManager.RegisterControlOnClient(btnExport);
            scriptManager.RegisterControlOnClient(btnCancel);
            scriptManager.RegisterControlOnClient(btnNext);
        }

        #endregion

        /// <summary>
        /// Runs after the click handlers, so the button state reflects items added or removed
        /// during this postback.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            WizardButton btnExport = WizardForm.WizardPages[0].FindControl<WizardButton>("btnExport");
            WizardButton btnAddItems = WizardForm.WizardPages[1].FindControl<WizardButton>("btnAddItems");

            DashboardExportGrid dashboardExportGrid = WizardForm.WizardPages[0].FindControl<DashboardExportGrid>("dashboardExportGrid");

            // Example: once the last grid row is deleted, Count is 0 and the export button is
            // disabled.
            btnExport.Enabled = dashboardExportGrid.DataSource.Count != 0;

            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);

            // Export posts back asynchronously, while Add Items is forced into a full postback.
            scriptManager.RegisterAsyncPostBackControl(btnExport);
            scriptManager.RegisterPostBackControl(btnAddItems);
        }
    }
}

/*
 * Runs a three-page wizard that restores a data stream from a stored deployment version. On the
 * first plain GET, the version's package bytes are fetched and written to a temporary zip file.
 * That file's path is kept in ViewState and the file is loaded into the element tree on page 0.
 * Page 0's validate button opens a validation window for that package, and page 1 carries the
 * import, back and cancel buttons. Importing turns the tree selection into an import definition,
 * runs it, and moves to page 2, which shows a success or error screen and, when a log file exists,
 * a link to it.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.DataStreams;
using System.IO;
using System.Xml;
using SelleZo.Sequence.DataStreams.Serialization;
using System.Xml.XPath;
using SelleZo.Sequence.DataStreams.Entities;
using System.Security.Cryptography;
using System.Web;
using System.Xml.Serialization;
using SelleZo.Sequence.Design.Web.UI.VersionManagement;
using SelleZo.Sequence.DataStreams.Serialization.Tree;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.DataStreams.Deployment;
using SelleZo.Sequence.Deployment.Analytics;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.GlobalTransport;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public class RestoreDataStreamFromDatabase : SelleZo.Sequence.Design.Web.UI.Deployment.DataStreamDeploymentPage
    {
        /// <summary>
        /// Set by the navigation handlers to the page index held just before they move the wizard;
        /// as a plain field it is reset on every request.
        /// </summary>
        private int previousActivePageIndex;
        /// <summary>
        /// Backing field for ImportDefinition; null until that property is first read within a
        /// request.
        /// </summary>
        private DataStreamImportDefinition importDefinition;
        protected UpdatePanel propertiesPanel;
        protected WizardForm WizardForm;

        /// <summary>
        /// Builds the definition on first read and reuses it for the rest of the request; building
        /// needs the package path in ViewState, so it only works after the first load has stored
        /// one.
        /// </summary>
        private DataStreamImportDefinition ImportDefinition
        {
            get
            {
                if (importDefinition == null)
                {
                    importDefinition = GetImportDefinition();
                }
                return importDefinition;
            }
        }

        /// <summary>
        /// The importType query value is parsed case-insensitively, so "restorefrom" maps to
        /// RestoreFrom; any other member yields null, and a missing or unknown value makes
        /// Enum.Parse throw.
        /// </summary>
        protected override string GetPermissionViolationMessage()
        {
            DataStreamImportType operation = (DataStreamImportType)Enum.Parse(typeof(DataStreamImportType), Request["importType"], true);
            switch (operation)
            {
                case DataStreamImportType.Import:
                    return "You don't have sufficient permissions to import a dashboard suite.";
                case DataStreamImportType.RestoreFrom:
                    return "You don't have sufficient permissions to restore a dashboard suite.";
            }
            return null;
        }

        #region Event handlers.

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Stays 0 when the versionId query value is missing or not an integer, because
            // TryParse writes 0 on failure.
            int versionId = 0;
            string packageVersion = null;
            // The package is fetched and written only on the first plain GET; postbacks and async
            // posts reuse the path kept in ViewState instead of creating another file.
            if (!IsPostBack && !IsAsync)
            {
                int.TryParse(Request["versionId"], out versionId);
                DataStreamObjectsTreeCtrl importElements = WizardForm.WizardPages[0].FindControl<DataStreamObjectsTreeCtrl>("importElementsTree");
                IDataStreamDeploymentService deploymentService = GetService<IDataStreamDeploymentService>();
                // new Guid throws when dataStreamId is missing or not a GUID, so this page needs
                // that query value on every first load.
                DataStream dataStream = GetService<IDataStreamDefinitionService>().GetDataStream(new Guid(Request["dataStreamId"]));
                byte[] package = deploymentService.GetDeploymentVersionPackage(versionId, out packageVersion);
                string location = Server.MapPath("~/Shared Resources");
                // The temporary file is named after the data stream plus a unique suffix, so each
                // restore request writes its own file.
                string fileName = Path.Combine(Server.MapPath("~/Templates/VersionManagement/TempVersions"), dataStream.Name + "_" + Guid.NewGuid().ToString("N") + ".zip");
                File.WriteAllBytes(fileName, package);
                // The import handler, GetImportDefinition and the validation link all read this
                // key on later requests.
                ViewState["fileName"] = fileName;
                importElements.BindTreeView(fileName);
            }
            // Runs on every request, postbacks included, so the page-1 buttons are registered each
            // time the page renders.
            RegisterControlsOnClient();
        }

        /// <summary>
        /// Emits a script block defining dataStreamId and importType, both JavaScript-encoded from
        /// the query string, plus three resource messages; the fixed key means a second
        /// registration on the same page is ignored.
        /// </summary>
        private void RegisterJavascriptVariables()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
            sb.AppendFormat("var dataStreamId = \"{0}\";\n\t", SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(Request["dataStreamId"], false));
            sb.AppendFormat("var importType = \"{0}\";\n", SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(Request["importType"], false));
            sb.AppendFormat("var notAZipFileErrorMesage = \"{0}\";\n", DesignRs.ExNotAZipFile);
            sb.AppendFormat("var specifiedFileEmpty = \"{0}\";\n", DesignRs.SpecifiedFileEmpty);
            sb.AppendFormat("var noFileChosen = \"{0}\";\n", DesignRs.NoFileChosen);
            sb.Append("//-->\n</script>\n");
            ClientScript.RegisterClientScriptBlock(typeof(Page), "RegisterJavascriptVariables", sb.ToString());
        }

        /// <summary>
        /// Looks the three buttons up on wizard page 1 whichever page is active, and passes each to
        /// the current ScriptManager.
        /// </summary>
        private void RegisterControlsOnClient()
        {
            WizardButton wizardBtnImport = WizardForm.WizardPages[1].FindControl<WizardButton>("WizardButtonImport");
            WizardButton wizardBtnBack = WizardForm.WizardPages[1].FindControl<WizardButton>("btnBack");
            WizardButton wizardBtnCancel = WizardForm.WizardPages[1].FindControl<WizardButton>("btnCancel");
            ScriptManager sm = ScriptManager.GetCurrent(this);
            sm.RegisterControlOnClient(wizardBtnImport);
            sm.RegisterControlOnClient(wizardBtnBack);
            sm.RegisterControlOnClient(wizardBtnCancel);
        }

        /// <summary>
        /// Runs the import for the current tree selection and always advances to the result page,
        /// whether the import succeeds or fails.
        /// </summary>
        protected void WizardButtonImport_OnClick(object sender, EventArgs e)
        {
            previousActivePageIndex = WizardForm.ActivePageIndex;
            ActionStatus actionStatus = WizardForm.WizardPages[2].FindControl<ActionStatus>("actionStatus");
            DataStreamObjectsTreeCtrl importElements = WizardForm.WizardPages[0].FindControl<DataStreamObjectsTreeCtrl>("importElementsTree");
            // Without a stored package path the click does nothing and the wizard stays where it
            // is.
            if (ViewState["fileName"] != null)
            {
                try
                {
                    string elementsPath = Server.MapPath("~/Shared Resources");
                    DataStreamImportType importType = (DataStreamImportType)Enum.Parse(typeof(DataStreamImportType), Request["importType"], true);
                    XmlDocument importDoc = importElements.GetImportXml();
                    string fileName = ViewState["fileName"].ToString();
                    IDataStreamDeploymentService deploymentService = GetService<IDataStreamDeploymentService>();
                    // The tree's selection XML, the package path and the shared resources folder
                    // together define what is imported; the definition also names the log file.
                    DataStreamImportDefinition definition = (DataStreamImportDefinition)deploymentService.CreateImportDefinitions(importDoc.OuterXml, fileName, elementsPath, importType);
                    // The log path is set before Import runs, so the finally block can still offer
                    // the log when the import throws.
                    actionStatus.ViewLogCommandArgument = definition.LogFile;
                    actionStatus.ElementName = ((IDataStreamDeploymentServiceInternal)deploymentService).GetDataStreamNameFromPackage(fileName);
                    deploymentService.Import(definition);
                    // ImportedDataStreamId is read only after Import; SuccessScreen hides the open
                    // button when it is Guid.Empty.
                    SuccessScreen(((IDataStreamDeploymentServiceInternal)deploymentService).ImportedDataStreamId);
                }
                catch (Exception ex)
                {
                    // Walks to the innermost exception so the user sees the root message, for
                    // example an IOException wrapped in a deployment exception.
                    while (ex.InnerException != null)
                        ex = ex.InnerException;
                    ErrorScreen(ex.Message);
                }
                finally
                {
                    // Show the View Log link only if the log file actually exists
                    FileInfo logFile = string.IsNullOrEmpty(actionStatus.ViewLogCommandArgument) ? null : new FileInfo(actionStatus.ViewLogCommandArgument);
                    actionStatus.ShowViewLogLink = logFile != null && logFile.Exists;
                }
                // Reached after both success and failure because the catch block does not return,
                // so page 2 shows whichever screen was prepared.
                WizardForm.ActivePageIndex++;
            }
        }

        protected void btnBack_OnClick(object sender, EventArgs e)
        {
            previousActivePageIndex = WizardForm.ActivePageIndex;
            // No lower bound is checked here; this relies on the back button being offered only
            // past page 0.
            WizardForm.ActivePageIndex--;
        }

        protected void btnNext_OnClick(object sender, EventArgs e)
        {
            // IsValid reflects the page validators; when any fails, the wizard stays on its page
            // so their messages show.
            if (IsValid)
            {
                previousActivePageIndex = WizardForm.ActivePageIndex;
                WizardForm.ActivePageIndex++;
            }
        }

        protected void WizardForm_ActivePageChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Streams the file named by the clicked button's CommandArgument as an attachment; if the
        /// file no longer exists, nothing is written and the page renders normally.
        /// </summary>
        protected void lbtnDownloadLog_Click(object sender, EventArgs e)
        {
            WizardButton button = (WizardButton)sender;
            const string contentType = "application/octet-stream";
            FileInfo logFile = new FileInfo(button.CommandArgument);
            if (logFile.Exists)
            {
                byte[] fileData = File.ReadAllBytes(logFile.FullName);
                // UrlPathEncode keeps the header well formed for names with spaces, for example
                // "import log.txt" becomes "import%20log.txt".
                string contentDisposition = string.Format("attachment;filename={0}", HttpUtility.UrlPathEncode(logFile.Name));
                // Clearing headers and buffered content ensures only the file bytes are sent.
                Response.ClearHeaders();
                Response.ClearContent();
                Response.ContentType = contentType;
                Response.AddHeader("content-disposition", contentDisposition);
                Response.BinaryWrite(fileData);
                // Response.End stops the request here, so no page markup is appended to the
                // download.
                Response.End();
            }
        }

        #endregion

        #region Helper methods.

        /// <summary>
        /// Repeats the first steps of the import handler without running the import; it calls
        /// ToString on ViewState["fileName"], so that key must already be set.
        /// </summary>
        private DataStreamImportDefinition GetImportDefinition()
        {
            DataStreamObjectsTreeCtrl importElements = WizardForm.WizardPages[0].FindControl<DataStreamObjectsTreeCtrl>("importElementsTree");
            string elementsPath = Server.MapPath("~/Shared Resources");
            DataStreamImportType importType = (DataStreamImportType)Enum.Parse(typeof(DataStreamImportType), Request["importType"], true);
            XmlDocument importDoc = importElements.GetImportXml();
            IDataStreamDeploymentService deploymentService = GetService<IDataStreamDeploymentService>();
            return (DataStreamImportDefinition)deploymentService.CreateImportDefinitions(importDoc.OuterXml, ViewState["fileName"].ToString(), elementsPath, importType);
        }

        /// <summary>
        /// Returns page 2 to its pre-import state: the status control is hidden and the back button
        /// shown.
        /// </summary>
        public void ImportScreen()
        {
            ActionStatus actionStatus = WizardForm.WizardPages[2].FindControl<ActionStatus>("actionStatus");
            actionStatus.Visible = false;
            Button btnBack = WizardForm.WizardPages[2].FindControl<Button>("btnBack");
            btnBack.Visible = true;
        }

        private void SuccessScreen(Guid dataStreamId)
        {
            ActionStatus actionStatus = WizardForm.WizardPages[2].FindControl<ActionStatus>("actionStatus");
            WizardForm.WizardPages[2].Title = "Dashboard Suite Import - Confirmation";
            Button btnOpenDataStream = WizardForm.WizardPages[2].FindControl<Button>("btnOpenDashboardSuite");
            btnOpenDataStream.Width = Unit.Pixel(160);
            // ResolveUrl("~") yields the application root with a trailing slash, so an app at /app
            // gives "/app/Web/UI/Analytics/Default.aspx?dataStreamId=" plus the GUID in hyphenated
            // form; "return false" stops the button from posting back.
            btnOpenDataStream.OnClientClick = "openWizardWindow('" + ResolveUrl("~") + "Web/UI/Analytics/Default.aspx?dataStreamId=" + dataStreamId + "', 800, 600); return false;";
            actionStatus.DisplaySuccess();
            // After a successful import there is nothing to go back to, so only the error screen
            // leaves the back button visible.
            WizardForm.WizardPages[2].FindControl<Button>("btnBack").Visible = false;
            btnOpenDataStream.Visible = dataStreamId != Guid.Empty;
        }

        private void ErrorScreen(string msg)
        {
            ActionStatus actionStatus = WizardForm.WizardPages[2].FindControl<ActionStatus>("actionStatus");
            WizardForm.WizardPages[2].Title = "Dashboard Suite - Error";
            actionStatus.DisplayFailure(msg);
            // The open button is hidden because no data stream can be opened after a failed
            // import.
            WizardForm.WizardPages[2].FindControl<Button>("btnOpenDashboardSuite").Visible = false;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The validation link is built only while page 0 is active, because only that page
            // shows the validate button.
            if (WizardForm.ActivePageIndex == 0)
            {
                WizardButton validate = WizardForm.WizardPages[0].FindControl<WizardButton>("btnValidate");
                OpenWindowOptions options = new OpenWindowOptions(this);
                // The temporary file path is encrypted and then URL-encoded, and the other two
                // query values are URL-encoded, so each survives as a single query parameter.
                options.Url = string.Format("~/Web/UI/Deployment/DataStreamDeploymentPackageValidation.aspx?packagePath={0}&importType={1}&dataStreamId={2}"
                    , SelleZo.Sequence.Web.Security.AntiXss.UrlEncode(SelleZo.Sequence.Security.Cryptography.Encrypt(ViewState["fileName"].ToString()))
                    , SelleZo.Sequence.Web.Security.AntiXss.UrlEncode(Request["importType"])
                    , SelleZo.Sequence.Web.Security.AntiXss.UrlEncode(Request["dataStreamId"])
                    );
                options.Width = System.Web.UI.WebControls.Unit.Pixel(800);
                options.Height = System.Web.UI.WebControls.Unit.Pixel(600);
                options.Center = true;
                options.ShowToolBar = false;
                options.ShowLocation = false;
                options.ShowDirectories = false;
                options.ShowStatusBar = false;
                options.Scrollable = true;
                options.Resizable = true;
                options.CopyHistory = false;
                validate.OnClientClick = ScriptManager.GetCurrent(this).GetOpenWindowReference(options);
            }
            // Titles are filled in only on the first request, each treated as a format string
            // whose {0} becomes the data stream name, e.g. "Restore {0}" with name "Sales" gives
            // "Restore Sales".
            if ((!(IsPostBack || IsAsync)))
            {
                IDataStreamDefinitionService service = GetService<IDataStreamDefinitionService>();
                Guid dataStreamId = new Guid(Request["dataStreamId"]);
                DataStream dataStream = service.GetDataStream(dataStreamId);
                foreach (WizardPage wp in WizardForm.WizardPages)
                {
                    // A title containing a stray brace makes string.Format throw a
                    // FormatException.
                    wp.Title = string.Format(wp.Title, dataStream.Name);
                }
            }
        }

        #endregion
    }
}

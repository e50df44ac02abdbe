/*
 * Drives an eight-page wizard that uploads a workflow deployment package and then restores or
 * duplicates a workflow from it. Page 0 takes the zip file, page 1 shows a tree of the package's
 * elements, and page 2 asks how to treat missing extensions. Pages 3 to 5 edit member and job host
 * mappings, page 6 holds the import button, and page 7 reports the result. The package path and
 * the extension check result are kept in ViewState between postbacks. The click handlers record
 * the page being left in previousActivePageIndex before they move the wizard.
 * WizardForm_ActivePageChanged then uses that index to save the page just left and to skip pages
 * that have nothing to show, in the direction of travel.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.AsyncUpload;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Specialized;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.UI.WebControls;
using WizardForm = SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm;
using WizardButton = SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton;
using WizardPage = SelleZo.Sequence.Design.Web.UI.WebControls.WizardPage;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    /// <summary>
    /// Page that runs the import/restore wizard; query string values workflowId and importType feed
    /// the permission message, the client script variables, the lazily built import definitions and
    /// the validation popup URL.
    /// </summary>
    public class RestoreWorkflow : Design.Web.UI.Deployment.BaseWorkflowDeploymentPage
    {
        /// <summary>
        /// Index of the page being left, set by the click handlers and read by SaveMappings and the
        /// page-skipping logic; it is not stored in ViewState, so it starts at 0 on every request.
        /// </summary>
        private int previousActivePageIndex = 0;
        /// <summary>
        /// Cache behind ImportDefinition so that the definitions are built at most once per
        /// request.
        /// </summary>
        private ImportDefinitions importDefinition = null;

        protected UpdatePanel propertiesPanel;
        protected WizardForm WizardForm;

        /// <summary>
        /// Lazily builds the import definitions from the tree selection and the uploaded package
        /// the first time a mappings wizard needs them, and reuses them for the rest of the
        /// request.
        /// </summary>
        private ImportDefinitions ImportDefinition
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
        /// The three design-time actions the base page checks before it lets the wizard run.
        /// </summary>
        protected override AuthorizedActionQualifiedName[] PermissionActions
        {
            get
            {
                return new[] { WorkflowDesignTimeAuthorizedActions.View, WorkflowDesignTimeAuthorizedActions.Edit, WorkflowDesignTimeAuthorizedActions.ManageVersions };
            }
        }

        /// <summary>
        /// Picks the denial text from the importType query value, parsed case-insensitively: both
        /// import kinds share one message, restore has its own, and any other value yields null.
        /// </summary>
        protected override string GetPermissionViolationMessage()
        {
            switch ((ImportType)Enum.Parse(typeof(ImportType), Request["importType"], true))
            {
                case ImportType.Import:
                case ImportType.ImportAsDuplicatedWorkflow:
                    return "You don't have sufficient permissions to import a workflow.";

                case ImportType.RestoreFrom:
                    return "You don't have sufficient permissions to restore a workflow.";
            }
            return null;
        }

        /// <summary>
        /// Runs on every request: registers client variables, limits the upload control to a single
        /// file, sets up the checkbox on first load only, and registers the page 6 buttons.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            RegisterJavascriptVariables();

            // The upload control is reconfigured on each request so that only one file input with
            // no multi-select is ever rendered, which matches the single-file check in
            // cvalAttachment_ServerValidate.
            RadAsyncUpload attachment = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
            attachment.MaxFileInputsCount = 1;
            attachment.InitialFileInputsCount = 1;
            attachment.MultipleFileSelection = MultipleFileSelection.Disabled;

            if (!IsPostBack)
            {
                // The parse here is case-sensitive, unlike the parses in
                // GetPermissionViolationMessage and GetImportDefinition.
                ImportType importType = (ImportType)Enum.Parse(typeof(ImportType), Request["importType"]);
                var chkCreateNewDataSources = WizardForm.WizardPages[0].FindControl<CheckBox>("chkCreateNewDataSources");

                //In case of duplicate, the data sources could be creating reference to the previous workflow Id.
                if (importType == ImportType.ImportAsDuplicatedWorkflow)
                {
                    // The checkbox state set here is later read in OnNextClick and
                    // WizardButtonImport_OnClick.
                    chkCreateNewDataSources.Enabled = true;
                }
                else
                {
                    chkCreateNewDataSources.Enabled = false;
                }
            }

            RegisterControlsOnClient();
        }

        /// <summary>
        /// Emits global JavaScript variables for the client-side upload checks: the workflow id and
        /// import type come from the query string and are JavaScript-encoded, and the three message
        /// strings come from the design resources.
        /// </summary>
        private void RegisterJavascriptVariables()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
            sb.AppendFormat("var workflowId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["workflowId"], false));
            sb.AppendFormat("var importType = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["importType"], false));
            sb.AppendFormat("var notAZipFileErrorMesage = \"{0}\";\n", DesignRs.ExNotAZipFile);
            sb.AppendFormat("var specifiedFileEmpty = \"{0}\";\n", DesignRs.SpecifiedFileEmpty);
            sb.AppendFormat("var noFileChosen = \"{0}\";\n", DesignRs.NoFileChosen);
            sb.Append("//-->\n</script>\n");
            // Registered under a fixed key, so repeated calls in one request add the block only
            // once.
            ClientScript.RegisterClientScriptBlock(typeof(Page), "RegisterJavascriptVariables", sb.ToString());
        }

        /// <summary>
        /// Registers the import, back and cancel buttons of page 6 with the script manager on every
        /// request, so that they are known on the client whichever page is shown.
        /// </summary>
        private void RegisterControlsOnClient()
        {
            WizardButton btnWizardButtonImport = WizardForm.WizardPages[6].FindControl<WizardButton>("WizardButtonImport");
            WizardButton btnWizardButtonBack = WizardForm.WizardPages[6].FindControl<WizardButton>("btnBack");
            WizardButton btnWizardButtonCancel = WizardForm.WizardPages[6].FindControl<WizardButton>("btnCancel");

            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnWizardButtonImport);
            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnWizardButtonBack);
            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnWizardButtonCancel);
        }

        /// <summary>
        /// Handles Next on the upload page after validation: it stores the package path and options
        /// in ViewState and fills the element tree from the package.
        /// </summary>
        protected void OnNextClick(object sender, EventArgs e)
        {
            if (IsValid)
            {
                // Recorded before anything can change the page, so that
                // WizardForm_ActivePageChanged knows the wizard came from page 0.
                previousActivePageIndex = WizardForm.ActivePageIndex;

                RadAsyncUpload attachment = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                CustomValidator cvalAttachment = WizardForm.WizardPages[0].FindControl<CustomValidator>("cvalAttachment");
                Label lblMessage = WizardForm.WizardPages[0].FindControl<Label>("lblMessage");
                CheckBox chkCreateNewDataSources = WizardForm.WizardPages[0].FindControl<CheckBox>("chkCreateNewDataSources");
                ObjectsTreeCtrl importElementsTree = WizardForm.WizardPages[1].FindControl<ObjectsTreeCtrl>("importElementsTree");
                JobHostMappingsWizard jobsMappingsWizard = WizardForm.WizardPages[5].FindControl<JobHostMappingsWizard>("mwJobs");

                try
                {
                    // Validation has already required exactly one uploaded file, so index 0 is
                    // present; the full path combines the upload target folder with the stored
                    // file name.
                    UploadedFile uploaded = attachment.UploadedFiles[0];
                    string fileName = Path.Combine(Server.MapPath(attachment.TargetFolder), uploaded.GetName());
                    bool checkedFlag = chkCreateNewDataSources.Checked;

                    // Later postbacks read these three keys: btnNext_OnClick and btnBack_OnClick
                    // cast hasMissingExtensions directly, and GetImportDefinition and the import
                    // step read fileName.
                    ViewState["fileName"] = fileName;
                    ViewState["createNewDataSources"] = checkedFlag;
                    ViewState["hasMissingExtensions"] = CheckForMissingExtensions(fileName);

                    importElementsTree.BindTreeView(fileName);
                    // Clearing the job mappings source makes BindMappingWizard attach fresh import
                    // definitions for the new package when page 5 is reached.
                    jobsMappingsWizard.DataSource = null;
                }
                catch (Exception ex)
                {
                    // Any failure while reading the package is shown through the upload validator,
                    // and the wizard is sent back to the upload page.
                    cvalAttachment.ErrorMessage = ex.Message;
                    cvalAttachment.IsValid = false;
                    WizardForm.ActivePageIndex = 0;
                }
            }
        }

        /// <summary>
        /// Performs the import from page 6. It builds new import definitions from the current
        /// selections, applies the extension choice, member mappings, job host mappings and data
        /// source option, calls the deployment service, and then moves to the status page 7 with
        /// either the success or the error view.
        /// </summary>
        protected void WizardButtonImport_OnClick(object sender, EventArgs e)
        {
            if (IsValid)
            {
                previousActivePageIndex = WizardForm.ActivePageIndex;

                RadAsyncUpload attachment = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                RadioButton rbOverwrite = WizardForm.WizardPages[0].FindControl<RadioButton>("rbOverwrite");
                CheckBox chkCreateNewDataSources = WizardForm.WizardPages[0].FindControl<CheckBox>("chkCreateNewDataSources");
                ObjectsTreeCtrl importElementsTree = WizardForm.WizardPages[1].FindControl<ObjectsTreeCtrl>("importElementsTree");
                MappingsWizard mappingsWizardGeneral = WizardForm.WizardPages[3].FindControl<MappingsWizard>("mappingsWizard");
                MappingsWizard mappingsWizardSynchronization = WizardForm.WizardPages[4].FindControl<MappingsWizard>("mappingsWizard");
                JobHostMappingsWizard jobsMappingsWizard = WizardForm.WizardPages[5].FindControl<JobHostMappingsWizard>("mwJobs");
                ActionStatus actionStatus = WizardForm.WizardPages[7].FindControl<ActionStatus>("actionStatus");

                // Saves pending edits only when the active page is 3 or 4; otherwise
                // GetMappingsWizard returns null and nothing is saved here.
                MappingsWizard mappingsWizard = GetMappingsWizard();
                if (mappingsWizard != null)
                {
                    mappingsWizard.Save();
                }

                // With no checked tree nodes or no stored package path, nothing is imported and
                // the wizard stays on the current page.
                if (importElementsTree.CheckedNodes.Count > 0
                    && ViewState["fileName"] != null)
                {
                    try
                    {
                        string sharedPath = Server.MapPath("~/Shared Resources");
                        bool createNewDataSources = chkCreateNewDataSources.Checked;
                        // The import type comes from the overwrite radio button on page 0, not
                        // from the importType query value.
                        ImportType importType = rbOverwrite.Checked ? ImportType.RestoreFrom : ImportType.ImportAsDuplicatedWorkflow;
                        XmlDocument selectedElementsXml = importElementsTree.GetImportXml();
                        string fileName = ViewState["fileName"].ToString();
                        var deploymentService = GetService<IDeploymentService>();
                        
                        // These definitions are created fresh and passed to all three mapping
                        // wizards, so the mappings applied below are set on the same object that
                        // is imported.
                        ImportDefinitions importDefinitions = (ImportDefinitions)deploymentService.CreateImportDefinitions(selectedElementsXml.OuterXml, fileName, sharedPath, importType);

                        actionStatus.ViewLogCommandArgument = importDefinitions.LogFile;
                        // Sets the element name on the status control and the log path for the
                        // view-log link, before the import runs.
                        actionStatus.ElementName = ((IDeploymentServiceInternal)deploymentService).GetWorkflowNameFromPackage(fileName);

                        mappingsWizardGeneral.ImportDefinitions = importDefinitions;
                        mappingsWizardSynchronization.ImportDefinitions = importDefinitions;
                        jobsMappingsWizard.ImportDefinition = importDefinitions;

                        // The ignore choice from page 2 is applied only when the package was found
                        // to have missing extensions; otherwise page 2 was skipped and its radio
                        // button is not read.
                        if ((bool)ViewState["hasMissingExtensions"])
                        {
                            RadioButton rbIgnore = WizardForm.WizardPages[2].FindControl<RadioButton>("rbIgnore");
                            importDefinitions.SetIgnoreMissingExtensions(rbIgnore.Checked);
                        }

                        // Combines general and synchronization mappings into one collection: it is
                        // seeded with page 3's source and extended with page 4's through
                        // UnionWith.
                        MemberMappingCollection mp = new MemberMappingCollection(mappingsWizardGeneral.DataSource);
                        mp.UnionWith(mappingsWizardSynchronization.DataSource);

                        importDefinitions.SetMemberMappings(mp);
                        importDefinitions.SetJobHostMappings(jobsMappingsWizard.DataSource);
                        importDefinitions.CreateNewDataSourcesWhenDuplicating(createNewDataSources);

                        deploymentService.Import(importDefinitions);
                        // On success the page shows the id that the service reports for the
                        // imported workflow.
                        SuccessScreen(((IDeploymentServiceInternal)deploymentService).ImportedWorkflowId);
                    }
                    catch (LicenseException ex)
                    {
                        // The license message is used as a format string, and "imported" is
                        // substituted for its first placeholder.
                        ErrorScreen(string.Format(ex.Message, "imported"));
                    }
                    catch (Exception ex)
                    {
                        // Walks to the innermost exception, so that the user sees the root cause
                        // rather than a wrapper message.
                        while (ex.InnerException != null)
                        {
                            ex = ex.InnerException;
                        }

                        ErrorScreen(ex.Message);
                    }
                    finally
                    {
                        // Runs on both success and failure: the view-log link is shown only when a
                        // log path was set and that file exists on disk.
                        string logFile = actionStatus.ViewLogCommandArgument;
                        actionStatus.ShowViewLogLink = !string.IsNullOrEmpty(logFile) && new FileInfo(logFile).Exists;
                    }

                    // Advances from page 6 to the status page 7 whether the import succeeded or
                    // failed; the success or error view was chosen above.
                    WizardForm.ActivePageIndex += 1;
                }
            }
        }

        /// <summary>
        /// Returns false when the registered deployment service is not the concrete
        /// DeploymentService; in that case page 2 is always skipped.
        /// </summary>
        private bool CheckForMissingExtensions(string packagePath)
        {
           var deploymentService = Engine.GetService<IDeploymentService>() as DeploymentService;

            return deploymentService != null && deploymentService.CheckForMissingExtensions(packagePath);
        }

        /// <summary>
        /// Moves back one page, except that leaving page 3 with no missing extensions jumps to page
        /// 1, which skips the extension-choice page in the same way btnNext_OnClick does going
        /// forward.
        /// </summary>
        protected void btnBack_OnClick(object sender, EventArgs e)
        {
            previousActivePageIndex = WizardForm.ActivePageIndex;

            ObjectsTreeCtrl importElementsTree = WizardForm.WizardPages[1].FindControl<ObjectsTreeCtrl>("importElementsTree");
            bool hasMissingExtensions = (bool)ViewState["hasMissingExtensions"];

            if (WizardForm.ActivePageIndex == 3 && !hasMissingExtensions)
            {
                WizardForm.ActivePageIndex = 1;
            }
            else
            {
                WizardForm.ActivePageIndex -= 1;
            }
        }

        /// <summary>
        /// Moves forward one page, with two extras: leaving page 1 resets both mapping wizards, and
        /// page 2 is skipped when the package has no missing extensions.
        /// </summary>
        protected void btnNext_OnClick(object sender, EventArgs e)
        {
            if (IsValid)
            {
                previousActivePageIndex = WizardForm.ActivePageIndex;

                ObjectsTreeCtrl importElementsTree = WizardForm.WizardPages[1].FindControl<ObjectsTreeCtrl>("importElementsTree");
                bool hasMissingExtensions = (bool)ViewState["hasMissingExtensions"];

                // A new element selection on page 1 can change which mappings apply, so both
                // mapping data sources are reset; BindMappingWizard then reattaches import
                // definitions when pages 3 and 4 are next shown.
                if (previousActivePageIndex == 1)
                {
                    MappingsWizard mappingsWizardGeneral = WizardForm.WizardPages[3].FindControl<MappingsWizard>("mappingsWizard");
                    MappingsWizard mappingsWizardSynchronization = WizardForm.WizardPages[4].FindControl<MappingsWizard>("mappingsWizard");

                    mappingsWizardGeneral.ResetDataSource();
                    mappingsWizardSynchronization.ResetDataSource();
                }

                // Example: on page 1 with missing extensions the wizard goes to page 2; without
                // them it goes straight to page 3. Every other page simply adds one.
                if (WizardForm.ActivePageIndex == 1 && hasMissingExtensions)
                {
                    WizardForm.ActivePageIndex += 1;
                }
                else if (WizardForm.ActivePageIndex == 1 && !hasMissingExtensions)
                {
                    WizardForm.ActivePageIndex = 3;
                }
                else
                {
                    WizardForm.ActivePageIndex += 1;
                }
            }
        }

        /// <summary>
        /// Streams the file named by the clicked button's CommandArgument to the browser as a
        /// download. If the file does not exist, nothing is written and the normal page response
        /// continues.
        /// </summary>
        protected void lbtnDownloadLog_Click(object sender, EventArgs e)
        {
            byte[] data;
            string contentType = "application/octet-stream";
            FileInfo fi = new FileInfo(((WizardButton)sender).CommandArgument);

            if (fi.Exists)
            {
                data = System.IO.File.ReadAllBytes(fi.FullName);
                // The file name is URL-path-encoded so that spaces and other non-ASCII characters
                // in the log name survive the content-disposition header.
                string contentDisposition = string.Format("attachment;filename={0}", HttpUtility.UrlPathEncode(fi.Name));

                Response.ClearHeaders();
                Response.ClearContent();
                Response.ContentType = contentType;
                Response.AddHeader("content-disposition", contentDisposition);
                Response.BinaryWrite(data);
                // Response.End stops the rest of the page lifecycle, so only the file bytes are
                // sent.
                Response.End();
            }
        }

        /// <summary>
        /// Attaches the lazily built import definitions only when the wizard has no data source
        /// yet, so edits already held in the data source are kept, then binds the wizard.
        /// </summary>
        private void BindMappingWizard(MappingsWizard mappingsWizard)
        {
            if (mappingsWizard != null)
            {
                if (mappingsWizard.DataSource == null)
                {
                    mappingsWizard.ImportDefinitions = ImportDefinition;
                }
                mappingsWizard.DataBind();
            }
        }

        /// <summary>
        /// Returns the mappings wizard on the active page when that page is 3 or 4; every other
        /// page gives null.
        /// </summary>
        private MappingsWizard GetMappingsWizard()
        {
            MappingsWizard mappingsWizard = null;
            if (WizardForm.ActivePageIndex == 3 || WizardForm.ActivePageIndex == 4)
            {
                mappingsWizard = WizardForm.WizardPages[WizardForm.ActivePageIndex].FindControl<MappingsWizard>("mappingsWizard");
            }
            return mappingsWizard;
        }

        /// <summary>
        /// Same lookup as GetMappingsWizard but for the page being left, which SaveMappings needs
        /// after the active index has already changed.
        /// </summary>
        private MappingsWizard GetPreviousMappingsWizard()
        {
            MappingsWizard mappingsWizard = null;
            if (previousActivePageIndex == 3 || previousActivePageIndex == 4)
            {
                mappingsWizard = WizardForm.WizardPages[previousActivePageIndex].FindControl<MappingsWizard>("mappingsWizard");
            }
            return mappingsWizard;
        }

        /// <summary>
        /// Job host counterpart of the overload above: it attaches import definitions only when no
        /// data source exists yet, then binds.
        /// </summary>
        private void BindMappingWizard(JobHostMappingsWizard mappingsWizard)
        {
            if (mappingsWizard != null)
            {
                if (mappingsWizard.DataSource == null)
                {
                    mappingsWizard.ImportDefinition = ImportDefinition;
                }
                mappingsWizard.DataBind();
            }
        }

        /// <summary>
        /// Builds import definitions from the elements checked on page 1, the package path kept in
        /// ViewState and the importType query value, so it needs OnNextClick to have stored
        /// fileName first.
        /// </summary>
        private ImportDefinitions GetImportDefinition()
        {
            ObjectsTreeCtrl importElementsTree = WizardForm.WizardPages[1].FindControl<ObjectsTreeCtrl>("importElementsTree");
            string sharedPath = Server.MapPath("~/Shared Resources");
            ImportType importType = (ImportType)Enum.Parse(typeof(ImportType), Request["importType"], true);
            XmlDocument selectedElementsXml = importElementsTree.GetImportXml();

            return (ImportDefinitions)this.GetService<IDeploymentService>().CreateImportDefinitions(selectedElementsXml.OuterXml, ViewState["fileName"].ToString(), sharedPath, importType);
        }

        /// <summary>
        /// Switches page 7 to its confirmation view and wires the open-workflow button to open the
        /// designer for the imported workflow in a named window.
        /// </summary>
        private void SuccessScreen(Guid workflowId)
        {
            ActionStatus actionStatus = WizardForm.WizardPages[7].FindControl<ActionStatus>("actionStatus");
            var btnBack = WizardForm.WizardPages[7].FindControl<Button>("btnBack");
            var btnOpenWorkflow = WizardForm.WizardPages[7].FindControl<Button>("btnOpenWorkflow");

            WizardForm.WizardPages[7].Title = "Workflow Import - Confirmation";

            // The window name joins "DiagramWindow", the workflow id and the host, then drops '-',
            // '.' and ':'. Example: id 1a-2b on host app.local:80 gives
            // DiagramWindow1a2bapplocal80, so each workflow and host pair reuses one window.
            // Returning false keeps the click from posting back.
            btnOpenWorkflow.OnClientClick = string.Format("window.open('{0}Web/UI/AppStudio/Default.aspx?workflowId={1}', " +
                    "('DiagramWindow' + '{1}' + window.location.host).replace(/-|\\.|\\:/g, '')); return false;", ResolveUrl("~"), workflowId);
            actionStatus.DisplaySuccess();

            btnBack.Visible = false;
            // The open button is hidden when the service reported an empty id, since there is
            // nothing to open.
            btnOpenWorkflow.Visible = workflowId != Guid.Empty;
        }

        /// <summary>
        /// Switches page 7 to its error view: the back button is shown so the user can return to
        /// the wizard, and the open-workflow button is hidden.
        /// </summary>
        private void ErrorScreen(string msg)
        {
            ActionStatus actionStatus = WizardForm.WizardPages[7].FindControl<ActionStatus>("actionStatus");
            var btnBack = WizardForm.WizardPages[7].FindControl<Button>("btnBack");
            var btnOpenWorkflow = WizardForm.WizardPages[7].FindControl<Button>("btnOpenWorkflow");

            WizardForm.WizardPages[7].Title = "Workflow Import - Error";

            actionStatus.DisplayFailure(msg);

            btnBack.Visible = true;
            btnOpenWorkflow.Visible = false;
        }

        /// <summary>
        /// Resets page 7 to its pre-result state by hiding the status control and showing the back
        /// button.
        /// </summary>
        public void ImportScreen()
        {
            ActionStatus actionStatus = WizardForm.WizardPages[7].FindControl<ActionStatus>("actionStatus");
            var btnBack = WizardForm.WizardPages[7].FindControl<Button>("btnBack");

            actionStatus.Visible = false;
            btnBack.Visible = true;
        }

        /// <summary>
        /// Adds client wiring for the page about to render. Page 0 gets radio click handlers, page
        /// 1 gets the validation popup, and the first full GET formats every page title with the
        /// workflow name.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (WizardForm.ActivePageIndex == 0)
            {
                RadAsyncUpload fakeFileUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                RadioButton rbOverwrite = WizardForm.ActivePage.FindControl<RadioButton>("rbOverwrite");
                RadioButton rbDuplicate = WizardForm.ActivePage.FindControl<RadioButton>("rbCreateNewVersion");

                // Both radio buttons call the same client handler, so switching between overwrite
                // and duplicate runs one script.
                rbOverwrite.Attributes["onclick"] = "rbOverwrite_onclick()";
                rbDuplicate.Attributes["onclick"] = "rbOverwrite_onclick()";

                this.RegisterControlOnClient(fakeFileUpload);
            }

            if (WizardForm.ActivePageIndex == 1)
            {
                WizardButton btnValidate = WizardForm.WizardPages[1].FindControl<WizardButton>("btnValidate");
                // The popup uses the import type chosen on page 0 rather than the query value, so
                // the package is validated against the mode the user picked.
                ImportType importType = WizardForm.WizardPages[0].FindControl<RadioButton>("rbOverwrite").Checked ? ImportType.RestoreFrom : ImportType.ImportAsDuplicatedWorkflow;

                OpenWindowOptions openWindowOptions = new OpenWindowOptions(this);
                // The package path is encrypted before URL encoding, so the popup receives an
                // encrypted server path rather than a plain one.
                openWindowOptions.Url = string.Format("~/Web/UI/Deployment/WorkflowDeploymentPackageValidation.aspx?packagePath={0}&importType={1}&workflowId={2}",
                    AntiXss.UrlEncode(Cryptography.Encrypt(ViewState["fileName"].ToString())),
                    AntiXss.UrlEncode(importType.ToString()),
                    AntiXss.UrlEncode(Request["workflowId"]));

                openWindowOptions.Width = Unit.Pixel(800);
                openWindowOptions.Height = Unit.Pixel(600);
                openWindowOptions.Center = true;
                openWindowOptions.ShowToolBar = false;
                openWindowOptions.ShowLocation = false;
                openWindowOptions.ShowDirectories = false;
                openWindowOptions.ShowStatusBar = false;
                openWindowOptions.Scrollable = true;
                openWindowOptions.Resizable = true;
                openWindowOptions.CopyHistory = false;

                btnValidate.OnClientClick = ScriptManager.GetCurrent(this).GetOpenWindowReference(openWindowOptions);
            }

            // Page titles are format strings whose {0} placeholder takes the workflow name;
            // formatting happens only on the first non-async request, and later postbacks keep the
            // formatted titles.
            if (!IsPostBack && !IsAsync)
            {
                Workflow workflow = GetWorkflow();

                foreach (WizardPage element in WizardForm.WizardPages)
                {
                    element.Title = string.Format(element.Title, workflow.Name);
                }
            }
        }

        /// <summary>
        /// Runs after the wizard page changes. It first saves the mappings of the page just left.
        /// It then wires the radio buttons on pages 0 and 2 and binds the mapping pages 3 to 5,
        /// moving past any of them that has nothing to map.
        /// </summary>
        protected void WizardForm_ActivePageChanged(object sender, EventArgs e)
        {
            ObjectsTreeCtrl importElementsTree = WizardForm.WizardPages[1].FindControl<ObjectsTreeCtrl>("importElementsTree");
            JobHostMappingsWizard jobsMappingsWizard = WizardForm.WizardPages[5].FindControl<JobHostMappingsWizard>("mwJobs");
            MappingsWizard mappingsWizard = GetMappingsWizard();

            // Must run before previousActivePageIndex is overwritten below, because SaveMappings
            // uses it to find the page being left.
            SaveMappings();

            if (WizardForm.ActivePageIndex == 0)
            {
                RadioButton rbOverwrite = WizardForm.ActivePage.FindControl<RadioButton>("rbOverwrite");
                RadioButton rbDuplicate = WizardForm.ActivePage.FindControl<RadioButton>("rbCreateNewVersion");

                rbOverwrite.Attributes["onclick"] = "rbOverwrite_onclick()";
                rbDuplicate.Attributes["onclick"] = "rbOverwrite_onclick()";
            }

            if (WizardForm.ActivePageIndex == 2)
            {
                RadioButton rbCancel = WizardForm.ActivePage.FindControl<RadioButton>("rbCancel");
                RadioButton rbIgnore = WizardForm.ActivePage.FindControl<RadioButton>("rbIgnore");

                rbCancel.Attributes["onclick"] = "rbCancel_onclick()";
                rbIgnore.Attributes["onclick"] = "rbCancel_onclick()";
            }

            // auxActivePageIndex keeps the page being left so the direction of travel is known
            // after previousActivePageIndex is moved to the current page.
            if (WizardForm.ActivePageIndex == 3 || WizardForm.ActivePageIndex == 4)
            {
                bool hasMissingExtensions = (bool)ViewState["hasMissingExtensions"];
                int auxActivePageIndex = previousActivePageIndex;

                previousActivePageIndex = WizardForm.ActivePageIndex;

                // Permissions are applied before binding, so that the bound rows reflect the
                // permission choice made in the tree.
                mappingsWizard.WithPermissions = importElementsTree.ImportPermissions;
                BindMappingWizard(mappingsWizard);

                // An empty mappings page is skipped in the direction of travel. Example: coming
                // from page 1 to an empty page 3 moves to 4; going back from page 4 to an empty
                // page 3 moves to 2.
                if (mappingsWizard.DataSource.Count == 0)
                {
                    if (auxActivePageIndex < WizardForm.ActivePageIndex)
                    {
                        WizardForm.ActivePageIndex += 1;
                    }
                    if (auxActivePageIndex > WizardForm.ActivePageIndex)
                    {
                        WizardForm.ActivePageIndex -= 1;
                    }
                }

                // After stepping back onto page 2 without missing extensions, the wizard moves one
                // more page back to 1. Example: a back click on page 4 with page 3 empty ends on
                // page 1.
                if (auxActivePageIndex > WizardForm.ActivePageIndex && WizardForm.ActivePageIndex == 2 && !hasMissingExtensions)
                {
                    WizardForm.ActivePageIndex -= 1;
                }
            }

            if (WizardForm.ActivePageIndex == 5)
            {
                int auxActivePageIndex = previousActivePageIndex;

                previousActivePageIndex = WizardForm.ActivePageIndex;

                BindMappingWizard(jobsMappingsWizard);

                // The job host page is skipped in the direction of travel when there are no job
                // mappings or the tree selection does not import jobs.
                if (jobsMappingsWizard.DataSource == null
                    || jobsMappingsWizard.DataSource.Count == 0
                    || !importElementsTree.ImportJobs)
                {
                    if (auxActivePageIndex < WizardForm.ActivePageIndex)
                    {
                        WizardForm.ActivePageIndex += 1;
                    }
                    if (auxActivePageIndex > WizardForm.ActivePageIndex)
                    {
                        WizardForm.ActivePageIndex -= 1;
                    }
                }
            }
        }

        /// <summary>
        /// Validates page 0's upload and, when it passes, advances the wizard itself. Checks run in
        /// this order: one file was uploaded, its name ends in .zip (any case), the deployment
        /// service accepts the package for this workflow and import type, and the file is not
        /// empty.
        /// </summary>
        protected void cvalAttachment_ServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;

            // Validates the content of the package uploaded
            if (WizardForm.ActivePageIndex == 0)
            {
                RadAsyncUpload attachment = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                CustomValidator cvalAttachment = WizardForm.WizardPages[0].FindControl<CustomValidator>("cvalAttachment");

                if (attachment.UploadedFiles.Count == 1 && attachment.UploadedFiles[0] != null)
                {
                    try
                    {
                        UploadedFile uploaded = attachment.UploadedFiles[0];
                        if (uploaded.FileName.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
                        {
                            string fileName = Path.Combine(Server.MapPath(attachment.TargetFolder), uploaded.GetName());
                            // Content length is converted to int; a length beyond int range throws
                            // and is reported by the catch below as the validator message.
                            int fileSize = Convert.ToInt32(uploaded.ContentLength);
                            var importType = WizardForm.WizardPages[0].FindControl<RadioButton>("rbOverwrite").Checked ? ImportType.RestoreFrom : ImportType.ImportAsDuplicatedWorkflow;
                            Guid workflowId = WorkflowId;

                            if (this.GetService<IDeploymentService>().ValidateImportedPackage(fileName, workflowId, importType))
                            {
                                // An empty file is rejected only after the package has passed the
                                // service check, and the page index then stays.
                                if (fileSize == 0)
                                {
                                    cvalAttachment.ErrorMessage = DesignRs.SpecifiedFileEmpty;
                                    args.IsValid = false;
                                }
                                else
                                {
                                    WizardForm.ActivePageIndex += 1;
                                }
                            }
                            else
                            {
                                // The rejection text depends on the chosen mode: restore reports
                                // that the package lacks the workflow, duplicate reports that it
                                // must be imported into an existing space.
                                if (importType == ImportType.RestoreFrom)
                                {
                                    args.IsValid = false;
                                    cvalAttachment.ErrorMessage = DesignRs.PackageDoesNotContainWorkflow; ;
                                }
                                else
                                {
                                    args.IsValid = false;
                                    cvalAttachment.ErrorMessage = DesignRs.ShouldBeImportedIntoExistingSpace;
                                }
                            }
                        }
                        else
                        {
                            args.IsValid = false;
                            cvalAttachment.ErrorMessage = DesignRs.OnlyZipAllowed;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, from the service or the conversion, makes the upload
                        // invalid and shows its message.
                        args.IsValid = false;
                        cvalAttachment.ErrorMessage = ex.Message;
                    }
                }
                else
                {
                    args.IsValid = false;
                    cvalAttachment.ErrorMessage = DesignRs.NoFileChosen;
                }
            }
        }

        /// <summary>
        /// Persists edits made on the page being left: page 5 saves job host mappings, and pages 3
        /// and 4 save their member mappings. Leaving any other page saves nothing.
        /// </summary>
        private void SaveMappings()
        {
            JobHostMappingsWizard jobsMappingsWizard = WizardForm.WizardPages[5].FindControl<JobHostMappingsWizard>("mwJobs");
            MappingsWizard mappingsWizard = GetPreviousMappingsWizard();

            if (previousActivePageIndex == 5 && jobsMappingsWizard != null)
            {
                jobsMappingsWizard.Save();
            }

            if (previousActivePageIndex == 3 || previousActivePageIndex == 4)
            {
                if (mappingsWizard != null)
                {
                    mappingsWizard.Save();
                }
            }
        }
    }
}

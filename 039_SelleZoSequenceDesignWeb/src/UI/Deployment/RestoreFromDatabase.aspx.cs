/*
 * Restores a workflow from a stored deployment version through a seven-page wizard. On the first
 * request the version's package bytes are written to a temporary zip file, its path is kept in
 * ViewState and the element tree is bound to it. The Next and Back handlers move between pages:
 * element selection, the missing-extension choice, member mappings, action mappings, job host
 * mappings, the import page and the status page. They skip the extension page when nothing is
 * missing. WizardForm_ActivePageChanged saves the page that was left, binds the page entered and
 * skips mapping pages with no rows; it relies on previousActivePageIndex being set by the click
 * handlers. The import click builds ImportDefinitions from the checked elements and the package
 * path, applies the mappings and the extension choice, runs the import and shows success or error
 * on the last page.
 */
using SelleZo.Sequence.Design.Deployment;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    /// <summary>
    /// The base deployment page is given the permission actions and the violation message declared
    /// here. Every page is reached through a fixed index into WizardForm.WizardPages.
    /// </summary>
    public class RestoreFromDatabase : BaseWorkflowDeploymentPage
    {
        #region Fields

        /// <summary>
        /// Stores the selected index for the previous wizard page.
        /// </summary>
        private int previousActivePageIndex = 0;

        /// <summary>
        /// Stores the import definition object.
        /// </summary>
        private ImportDefinitions importDefinition = null;

        protected System.Web.UI.UpdatePanel propertiesPanel;

        /// <summary>
        /// Wizard pages are addressed by position. Page 0 holds the element tree, 1 the extension
        /// radio buttons, 2 and 3 each a control with id "mappingsWizard", 4 the job host mappings,
        /// 5 the import buttons and 6 the status display.
        /// </summary>
        protected UI.WebControls.WizardForm WizardForm;

        #endregion

        #region Properties

        /// <summary>
        /// Builds the import definitions lazily on first access. The backing field is not kept in
        /// ViewState, so the cache lasts one request only. Only the job host binding reads this
        /// property.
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
        /// Returns a new array of three actions, View, Edit and ManageVersions, on each call.
        /// </summary>
        protected override AuthorizedActionQualifiedName[] PermissionActions
        {
            get
            {
                return new AuthorizedActionQualifiedName[] 
                { 
                    WorkflowDesignTimeAuthorizedActions.View,
                    WorkflowDesignTimeAuthorizedActions.Edit,
                    WorkflowDesignTimeAuthorizedActions.ManageVersions
                };
            }
        }

        #endregion

        protected override string GetPermissionViolationMessage()
        {
            // importType comes from the query string and is parsed case-insensitively. Enum.Parse
            // throws if the value is missing or is not a member name.
            ImportType importType = (ImportType)Enum.Parse(typeof(ImportType), Request["importType"], true);
            switch (importType)
            {
                // Both import variants share one message. Any other type yields null.
                case ImportType.ImportAsDuplicatedWorkflow:
                case ImportType.Import:
                    return "You don't have sufficient permissions to import a workflow.";
                case ImportType.RestoreFrom:
                    return "You don't have sufficient permissions to restore a workflow.";
                default:
                    return null;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            var versionId = 0;
            string workflowType = null;

            // Runs only on the first GET, not on full or async postbacks, so the package is
            // written to disk once per visit to the page.
            if (!IsPostBack && !IsAsync)
            {
                // If versionId is missing or not numeric, TryParse leaves it at 0, and 0 is what
                // the service is asked for.
                int.TryParse(Request["versionId"], out versionId);

                ObjectsTreeCtrl importElementsTree = this.WizardForm.WizardPages[0].FindControl<ObjectsTreeCtrl>("importElementsTree");
                var deploymentService = this.GetService<IDeploymentService>();
                var workflowDefinition = this.GetService<IWorkflowDefinitionService>();
                var workflow = GetWorkflow();

                byte[] package = deploymentService.GetDeploymentVersionPackage(versionId, out workflowType);

                var rootPath = Server.MapPath("~/Shared Resources");

                var tempFolder = Server.MapPath("~/Templates/VersionManagement/TempVersions");

                // The file is named after the workflow plus a unique suffix, so each restore
                // request writes its own file.
                var fileName = Path.Combine(tempFolder, workflow.Name + "_" + Guid.NewGuid().ToString("N") + ".zip");
                // WriteAllBytes creates or overwrites the file. It throws if the TempVersions
                // folder does not exist.
                File.WriteAllBytes(fileName, package);

                // Later postbacks find the package through this path: the import, both mapping
                // bindings, GetImportDefinition and the validation popup URL in OnPreRender.
                this.ViewState["fileName"] = fileName;
                this.ViewState["createNewDataSources"] = false;

                // Every later handler casts this entry straight to bool, so it has to be stored on
                // this first request.
                if (this.ViewState["hasMissingExtensions"] == null)
                {
                    this.ViewState["hasMissingExtensions"] = CheckForMissingExtensions(fileName);
                }
                
                // Lists the package contents so the user can check which elements to import.
                importElementsTree.BindTreeView(fileName);
            }

            // Runs on every request, postbacks included, unlike the block above.
            RegisterControlsOnClient();
        }

        /// <summary>
        /// Builds an inline script that declares global JavaScript variables. Request values are
        /// JavaScript-encoded; the resource strings are inserted as they are. The fixed type and
        /// key let ClientScript emit the block only once per page.
        /// </summary>
        private void RegisterJavascriptVariables()
        {
            var variablesSB = new StringBuilder();

            variablesSB.Append("<script type=\"text/javascript\">\n<!--\n\t");
            {
                variablesSB.AppendFormat("var workflowId = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["workflowId"], false));
                variablesSB.AppendFormat("var versionId = \"{0}\";\n", AntiXss.JavaScriptEncode(ViewState["workflowId"] == null ? null : ViewState["workflowId"].ToString(), false));
                variablesSB.AppendFormat("var importType = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["importType"], false));
                variablesSB.AppendFormat("var notAZipFileErrorMesage = \"{0}\";\n", DesignRs.ExNotAZipFile);
                variablesSB.AppendFormat("var specifiedFileEmpty = \"{0}\";\n", DesignRs.SpecifiedFileEmpty);
                variablesSB.AppendFormat("var noFileChosen = \"{0}\";\n", DesignRs.NoFileChosen);
            }
            variablesSB.Append("//-->\n</script>\n");

            ClientScript.RegisterClientScriptBlock(typeof(Page), "RegisterJavascriptVariables", variablesSB.ToString());
        }

        /// <summary>
        /// Registers the three page-5 buttons with the current ScriptManager on every request.
        /// </summary>
        private void RegisterControlsOnClient()
        {
            UI.WebControls.WizardButton wizardButtonImport = this.WizardForm.WizardPages[5].FindControl<UI.WebControls.WizardButton>("WizardButtonImport");
            UI.WebControls.WizardButton btnBack = this.WizardForm.WizardPages[5].FindControl<UI.WebControls.WizardButton>("btnBack");
            UI.WebControls.WizardButton btnCancel = this.WizardForm.WizardPages[5].FindControl<UI.WebControls.WizardButton>("btnCancel");

            ScriptManager.GetCurrent(this).RegisterControlOnClient(wizardButtonImport);
            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnBack);
            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnCancel);
        }

        protected void WizardButtonImport_OnClick(object sender, EventArgs e)
        {
            // Records the page being left so that later page-change handling knows where the user
            // came from.
            this.previousActivePageIndex = this.WizardForm.ActivePageIndex;

            ObjectsTreeCtrl importElementsTree = this.WizardForm.WizardPages[0].FindControl<ObjectsTreeCtrl>("importElementsTree");
            MappingsWizard mwMembers = this.WizardForm.WizardPages[2].FindControl<MappingsWizard>("mappingsWizard");
            MappingsWizard mwActions = this.WizardForm.WizardPages[3].FindControl<MappingsWizard>("mappingsWizard");
            JobHostMappingsWizard mwJobs = this.WizardForm.WizardPages[4].FindControl<JobHostMappingsWizard>("mwJobs");
            ActionStatus actionStatus = this.WizardForm.WizardPages[6].FindControl<ActionStatus>("actionStatus");
            // Returns a wizard only when the active page is 2 or 3. The import button sits on page
            // 5, so from there nothing is saved at this point.
            MappingsWizard currentMapping = this.GetMappingsWizard();
            if (currentMapping != null)
            {
                currentMapping.Save();
            }

            // Nothing happens, and the wizard stays on its page, unless at least one element is
            // checked and the package path is in ViewState.
            if (importElementsTree.CheckedNodes.Count > 0 && this.ViewState["fileName"] != null)
            {
                try
                {
                    string rootPath = Server.MapPath("~/Shared Resources");
                    bool createNewDataSource = false;
                    ImportType importType = (ImportType)Enum.Parse(typeof(ImportType), Request["importType"], true);
                    XmlDocument xmlDocument = importElementsTree.GetImportXml();
                    string fileName = this.ViewState["fileName"].ToString();
                    var deploymentService = this.GetService<IDeploymentService>();

                    // The cast to the concrete type throws InvalidCastException if the service
                    // returns another implementation. The catch below reports that to the user.
                    ImportDefinitions importDefinitions = (ImportDefinitions)deploymentService.CreateImportDefinitions(xmlDocument.OuterXml, fileName, rootPath, importType);
                    // The log path is assigned before any later step can fail, so the finally
                    // block can still offer the log link.
                    actionStatus.ViewLogCommandArgument = importDefinitions.LogFile;

                    actionStatus.ElementName = ((IDeploymentServiceInternal)deploymentService).GetWorkflowNameFromPackage(fileName);

                    // The same definitions object goes to all three mapping wizards, replacing the
                    // instances they were bound with.
                    mwMembers.ImportDefinitions = importDefinitions;
                    mwActions.ImportDefinitions = importDefinitions;
                    mwJobs.ImportDefinition = importDefinitions;

                    // The page-1 radio button is consulted only when the package was found to need
                    // missing extensions.
                    if ((bool)this.ViewState["hasMissingExtensions"])
                    {
                        var ignoreMissingExtensions = this.WizardForm.WizardPages[1].FindControl<RadioButton>("rbIgnore");
                        importDefinitions.SetIgnoreMissingExtensions(ignoreMissingExtensions.Checked);
                    }

                    // Member mappings from page 2 and action mappings from page 3 are merged with
                    // UnionWith into one collection.
                    var members = new MemberMappingCollection(mwMembers.DataSource);
                    members.UnionWith(mwActions.DataSource);
                    importDefinitions.SetMemberMappings(members);
                    importDefinitions.SetJobHostMappings(mwJobs.DataSource);
                    // createNewDataSource is still false here, so duplication never asks for new
                    // data sources.
                    importDefinitions.CreateNewDataSourcesWhenDuplicating(createNewDataSource);
                    deploymentService.Import(importDefinitions);
                    // The imported workflow id is read from the service after Import returns.
                    this.SuccessScreen(((IDeploymentServiceInternal)deploymentService).ImportedWorkflowId);
                }
                catch (LicenseException lEx)
                {
                    // The license message is used as a format string. Its {0} placeholder, if it
                    // has one, becomes "imported".
                    this.ErrorScreen(String.Format(lEx.Message, "imported"));
                }
                catch (Exception ex)
                {
                    // Unwraps to the innermost exception, so the user sees the root cause's
                    // message rather than a wrapper's.
                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                    }
                    this.ErrorScreen(ex.Message);
                }
                finally
                {
                    // If the import failed before the log was assigned, ViewLogCommandArgument may
                    // be empty and no link is shown. Otherwise the download link appears only when
                    // the log file exists on disk.
                    FileInfo logFile = String.IsNullOrEmpty(actionStatus.ViewLogCommandArgument) ? null : new FileInfo(actionStatus.ViewLogCommandArgument);
                    actionStatus.ShowViewLogLink = logFile != null && logFile.Exists;
                  
                }

                // Moves from the import page to the status page whether the import succeeded or
                // failed.
                this.WizardForm.ActivePageIndex++;
            }
        }

        #region Methods

        private bool CheckForMissingExtensions(string packagePath)
        {
            // Resolves the service through Engine rather than the page and needs the concrete
            // DeploymentService. With any other implementation the result is false, and the
            // extension page is skipped.
            var deploymentService = Engine.GetService<IDeploymentService>() as DeploymentService;

            return deploymentService != null && deploymentService.CheckForMissingExtensions(packagePath);
        }
        #endregion Methods

        #region Event Handlers

        protected void btnBack_OnClick(object sender, EventArgs e)
        {
            // Set before the index changes, so that WizardForm_ActivePageChanged sees the user
            // moving backward.
            this.previousActivePageIndex = this.WizardForm.ActivePageIndex;

            ObjectsTreeCtrl importElementsTree = this.WizardForm.WizardPages[0].FindControl<ObjectsTreeCtrl>("importElementsTree");
            var hasMissingExtensions = (bool)ViewState["hasMissingExtensions"];
            // From page 2 with no missing extensions, Back jumps straight to page 0 over the
            // extension page.
            if (this.WizardForm.ActivePageIndex == 2 && !hasMissingExtensions)
            {
                this.WizardForm.ActivePageIndex = 0;
                return;
            }

            // Any other page steps back by one. The page-change handler may then step further over
            // empty mapping pages.
            this.WizardForm.ActivePageIndex -= 1;
        }

        protected void btnNext_OnClick(object sender, EventArgs e)
        {
            this.previousActivePageIndex = this.WizardForm.ActivePageIndex;

            ObjectsTreeCtrl importElementsTree = this.WizardForm.WizardPages[0].FindControl<ObjectsTreeCtrl>("importElementsTree");

            var hasMissingExtensions = (bool)ViewState["hasMissingExtensions"];
            // Leaving page 0, where elements are chosen, resets both mapping wizards' data sources
            // so they are not bound with data from an earlier selection.
            if (previousActivePageIndex == 0)
            {
                MappingsWizard mappingsWizardMembers = this.WizardForm.WizardPages[2].FindControl<MappingsWizard>("mappingsWizard");
                MappingsWizard mappingsWizardActions = this.WizardForm.WizardPages[3].FindControl<MappingsWizard>("mappingsWizard");
                mappingsWizardMembers.ResetDataSource();
                mappingsWizardActions.ResetDataSource();
            }

            // From page 0, the next page is 1 when extensions are missing and 2 otherwise. For
            // example, hasMissingExtensions false gives index 0 → 2.
            if (this.WizardForm.ActivePageIndex == 0 & hasMissingExtensions)
            {
                this.WizardForm.ActivePageIndex++;
                return;
            }

            if (this.WizardForm.ActivePageIndex == 0 && !hasMissingExtensions)
            {
                this.WizardForm.ActivePageIndex = 2;
                return;
            }

            // Every other page advances by one. Skipping of empty pages happens in
            // WizardForm_ActivePageChanged.
            this.WizardForm.ActivePageIndex += 1;
        }

        /// <summary>
        /// Sends the log file named by the button's CommandArgument as an attachment. If the file
        /// no longer exists, the handler does nothing and the page renders normally.
        /// </summary>
        protected void lbtnDownloadLog_Click(object sender, EventArgs e)
        {
            byte[] fileContent;
            string contentType = "application/octet-stream";

            FileInfo logFile = new FileInfo(((WebControls.WizardButton)sender).CommandArgument);
            if (logFile.Exists)
            {

                fileContent = File.ReadAllBytes(logFile.FullName);

                // The file name is URL-path-encoded so spaces and other characters survive inside
                // the header.
                string disposition = String.Format("attachment;filename={0}", HttpUtility.UrlPathEncode(logFile.Name));
                Response.ClearHeaders();
                Response.ClearContent();
                Response.ContentType = contentType;
                Response.AddHeader("content-disposition", disposition);
                Response.BinaryWrite(fileContent);
                // Response.End stops the rest of the page lifecycle, so only the file bytes reach
                // the browser.
                Response.End();
            }
        }

        /// <summary>
        /// Builds import definitions only when the wizard has no data source yet. After a reset on
        /// leaving page 0 they are rebuilt from the current tree selection. Each mapping page
        /// builds its own instance, separate from the cached ImportDefinition.
        /// </summary>
        private void BindMappingWizard(MappingsWizard mappingsWizard)
        {
            if (mappingsWizard != null)
            {
                if (mappingsWizard.DataSource == null)
                {
                    ObjectsTreeCtrl importElementsTree = this.WizardForm.WizardPages[0].FindControl<ObjectsTreeCtrl>("importElementsTree");
                    string rootPath = Server.MapPath("~/Shared Resources");
                    ImportType importType = (ImportType)Enum.Parse(typeof(ImportType), Request["importType"], true);
                    XmlDocument xmlDocument = importElementsTree.GetImportXml();

                    var deploymentService = this.GetService<IDeploymentService>();
                    ImportDefinitions importDefinitions = (ImportDefinitions)deploymentService.CreateImportDefinitions(xmlDocument.OuterXml, ViewState["fileName"].ToString(), rootPath, importType);

                    mappingsWizard.ImportDefinitions = importDefinitions;
                }
                mappingsWizard.DataBind();
            }
        }

        /// <summary>
        /// Pages 2 and 3 share the control id "mappingsWizard". Any other active page yields null.
        /// </summary>
        private MappingsWizard GetMappingsWizard()
        {
            MappingsWizard currentMapping = null;
            if (this.WizardForm.ActivePageIndex == 2 || this.WizardForm.ActivePageIndex == 3)
            {
                currentMapping = this.WizardForm.WizardPages[this.WizardForm.ActivePageIndex].FindControl<MappingsWizard>("mappingsWizard");
            }
            return currentMapping;
        }

        /// <summary>
        /// Same lookup as GetMappingsWizard, but keyed on the page recorded as left rather than the
        /// active one.
        /// </summary>
        private MappingsWizard GetPreviousMappingsWizard()
        {
            MappingsWizard currentMapping = null;
            if (this.previousActivePageIndex == 2 || this.previousActivePageIndex == 3)
            {
                currentMapping = this.WizardForm.WizardPages[this.previousActivePageIndex].FindControl<MappingsWizard>("mappingsWizard");
            }
            return currentMapping;
        }

        /// <summary>
        /// Unlike the member and action overload, this one takes the cached ImportDefinition
        /// property.
        /// </summary>
        private void BindMappingWizard(JobHostMappingsWizard mappingsWizard)
        {
            if (mappingsWizard != null)
            {
                if (mappingsWizard.DataSource == null)
                {
                    mappingsWizard.ImportDefinition = this.ImportDefinition;
                }
                mappingsWizard.DataBind();
            }
        }

        /// <summary>
        /// Needs the ViewState package path that OnLoad stores on the first request. The tree's
        /// checked elements are sent as XML.
        /// </summary>
        private ImportDefinitions GetImportDefinition()
        {
            ObjectsTreeCtrl importElementsTree = this.WizardForm.WizardPages[0].FindControl<ObjectsTreeCtrl>("importElementsTree");
            string rootPath = Server.MapPath("~/Shared Resources");
            ImportType importType = (ImportType)Enum.Parse(typeof(ImportType), Request["importType"], true);
            XmlDocument xmlDocument = importElementsTree.GetImportXml();

            var deploymentService = this.GetService<IDeploymentService>();

            return (ImportDefinitions)deploymentService.CreateImportDefinitions(xmlDocument.OuterXml, ViewState["fileName"].ToString(), rootPath, importType);
        }

        /// <summary>
        /// Informs the user that the import of the workflow was a success.
        /// </summary>
        /// <param name="workflowId"></param>
        private void SuccessScreen(Guid workflowId)
        {
            ActionStatus actionStatus = this.WizardForm.WizardPages[6].FindControl<ActionStatus>("actionStatus");
            this.WizardForm.WizardPages[6].Title = "Workflow Import - Confirmation";

            var btnOpenWorkflow = this.WizardForm.WizardPages[6].FindControl<Button>("btnOpenWorkflow");
            // The click opens the designer in a window named 'DiagramWindow' plus the id plus the
            // host, with hyphens, dots and colons removed. For example, id "ab-cd" on host
            // "srv:8080" gives the name "DiagramWindowabcdsrv8080". Returning false stops the
            // postback.
            btnOpenWorkflow.OnClientClick = String.Format("window.open('{0}Web/UI/AppStudio/Default.aspx?workflowId={1}', ('DiagramWindow' + '{1}' + window.location.host).replace(/-|\\.|\\:/g, '')); return false;", ResolveUrl("~"), workflowId);

            actionStatus.DisplaySuccess();
            // After a success there is nothing to go back to, so Back is hidden.
            this.WizardForm.WizardPages[6].FindControl<Button>("btnBack").Visible = false;
            // Guid.Empty means the service reported no workflow id, so there is nothing to open.
            btnOpenWorkflow.Visible = (workflowId != Guid.Empty);
        }

        /// <summary>
        /// Informs the user that the import of the workflow was a falure.
        /// </summary>
        /// <param name="msg">The error message that is dispayed to the user.</param>
        private void ErrorScreen(string msg)
        {
            ActionStatus actionStatus = this.WizardForm.WizardPages[6].FindControl<ActionStatus>("actionStatus");
            this.WizardForm.WizardPages[6].Title = "Workflow Import - Error";
            actionStatus.DisplayFailure(msg);
            // After a failure Back stays available, so the user can return and change their
            // choices.
            this.WizardForm.WizardPages[6].FindControl<Button>("btnBack").Visible = true;
            this.WizardForm.WizardPages[6].FindControl<Button>("btnOpenWorkflow").Visible = false;
        }

        /// <summary>
        /// Informs the user that the import of the workflow is starting.
        /// </summary>
        public void ImportScreen()
        {
            // Hides the status display and shows Back on the status page.
            this.WizardForm.WizardPages[6].FindControl<ActionStatus>("actionStatus").Visible = false;
            this.WizardForm.WizardPages[6].FindControl<Button>("btnBack").Visible = true;
        }

        #endregion Event Handlers

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The validation popup is wired only while page 0 is shown. It gets the encrypted,
            // URL-encoded package path with importType and workflowId from the request, in a
            // centered 800×600 window.
            if (this.WizardForm.ActivePageIndex == 0)
            {
                var btnValidate = this.WizardForm.WizardPages[0].FindControl<WizardButton>("btnValidate");
                var popup = new OpenWindowOptions(this)
                                {
                                    Url = String.Format("~/Web/UI/Deployment/WorkflowDeploymentPackageValidation.aspx?packagePath={0}&importType={1}&workflowId={2}",
                                                        AntiXss.UrlEncode(SelleZo.Sequence.Security.Cryptography.Encrypt(this.ViewState["fileName"].ToString())),
                                                        AntiXss.UrlEncode(Request["importType"]),
                                                        AntiXss.UrlEncode(Request["workflowId"])),
                                    Width = Unit.Pixel(800),
                                    Height = Unit.Pixel(600),
                                    Center = true,
                                    ShowToolBar = false,
                                    ShowLocation = false,
                                    ShowDirectories = false,
                                    ShowStatusBar = false,
                                    Scrollable = true,
                                    Resizable = true,
                                    CopyHistory = false
                                };
                btnValidate.OnClientClick = ScriptManager.GetCurrent(this).GetOpenWindowReference(popup);
            }
            // On the first GET the {0} placeholder in each page title is replaced with the
            // workflow name.
            if (!IsPostBack && !IsAsync)
            {
                Workflow workflow = GetWorkflow();
                
                foreach (UI.WebControls.WizardPage page in this.WizardForm.WizardPages)
                {
                    page.Title = String.Format(page.Title, workflow.Name);
                }
            }
        }

        protected void WizardForm_ActivePageChanged(object sender, EventArgs e)
        {

            ObjectsTreeCtrl importElementsTree = this.WizardForm.WizardPages[0].FindControl<ObjectsTreeCtrl>("importElementsTree");

            JobHostMappingsWizard mwJobs = this.WizardForm.WizardPages[4].FindControl<JobHostMappingsWizard>("mwJobs");
            MappingsWizard currentMapping = this.GetMappingsWizard();

            // Runs first, while previousActivePageIndex still names the page that was left; the
            // mapping branch below overwrites it.
            SaveMappings();

            if (this.WizardForm.ActivePageIndex == 1)
            {
                RadioButton rbCancel = this.WizardForm.ActivePage.FindControl<RadioButton>("rbCancel");
                RadioButton rbIgnore = this.WizardForm.ActivePage.FindControl<RadioButton>("rbIgnore");

                // Both radio buttons are given the same client handler.
                rbCancel.Attributes["onclick"] = "rbCancel_onclick()";
                rbIgnore.Attributes["onclick"] = "rbCancel_onclick()";
            }

            // The direction is derived by comparing the page left with the page entered. If the
            // entered mapping page has no rows, the wizard moves one more page the same way. For
            // example, Next from 0 to 2 with no member rows gives 3.
            if (this.WizardForm.ActivePageIndex == 2 || this.WizardForm.ActivePageIndex == 3)
            {

                var hasMissingExtensions = (bool)ViewState["hasMissingExtensions"];

                int initialPageIndex = previousActivePageIndex;
                previousActivePageIndex = this.WizardForm.ActivePageIndex;
                // Whether permissions are mapped follows the choice made in the element tree.
                currentMapping.WithPermissions = importElementsTree.ImportPermissions;
                BindMappingWizard(currentMapping);
                if (currentMapping.DataSource.Count == 0)
                {
                    if (initialPageIndex < this.WizardForm.ActivePageIndex)
                    {
                        this.WizardForm.ActivePageIndex++;
                    }
                    if (initialPageIndex > this.WizardForm.ActivePageIndex)
                    {
                        this.WizardForm.ActivePageIndex--;
                    }
                }

                // Going back can skip past page 2 onto page 1. Without missing extensions it
                // continues to 0. For example, Back from 3 gives 2; if that is empty it becomes 1,
                // then 0.
                if (initialPageIndex > this.WizardForm.ActivePageIndex && this.WizardForm.ActivePageIndex == 1 && !hasMissingExtensions)
                {
                    this.WizardForm.ActivePageIndex--;
                }
            }
            // Can also be reached when the branch above skips forward from 3. It then sets
            // previousActivePageIndex to 3, so the comparison here sees forward movement and an
            // empty job page leads on to 5.
            if (this.WizardForm.ActivePageIndex == 4)
            {
                int initialPageIndex = previousActivePageIndex;
                previousActivePageIndex = this.WizardForm.ActivePageIndex;
                BindMappingWizard(mwJobs);
                // The job page is skipped when it has no data source, no rows, or the tree says
                // jobs are not imported.
                if (mwJobs.DataSource == null || mwJobs.DataSource.Count == 0 || !importElementsTree.ImportJobs)
                {
                    if (initialPageIndex < this.WizardForm.ActivePageIndex)
                    {
                        this.WizardForm.ActivePageIndex++;
                    }
                    if (initialPageIndex > this.WizardForm.ActivePageIndex)
                    {
                        this.WizardForm.ActivePageIndex--;
                    }
                }
            }
        }

        /// <summary>
        /// Persists edits of the page just left, as named by previousActivePageIndex, before
        /// another page is bound.
        /// </summary>
        private void SaveMappings()
        {
            JobHostMappingsWizard mwJobs = this.WizardForm.WizardPages[4].FindControl<JobHostMappingsWizard>("mwJobs");
            MappingsWizard previousMapping = this.GetPreviousMappingsWizard();

            // Job mappings are saved after leaving page 4. Import reads
            // mwJobs.DataSource directly.
            if (this.previousActivePageIndex == 4 && mwJobs != null)
            {
                mwJobs.Save();
            }
            // Member and action mapping pages save through the same wizard type. The null check
            // covers a page without that control.
            if (this.previousActivePageIndex == 2 || this.previousActivePageIndex == 3)
            {
                if (previousMapping != null)
                {
                    previousMapping.Save();
                }
            }
        }
    }
}

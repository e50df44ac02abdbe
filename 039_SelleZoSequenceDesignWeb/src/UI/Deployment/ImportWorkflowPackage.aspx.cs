/*
 * Runs a multi-page wizard that uploads a workflow deployment package, lets the user choose its
 * elements and map members and job hosts, then imports it through IDeploymentService. Page 0 is
 * checked by cvalAttachment_ServerValidate, which also advances the page. OnNextClick then stores
 * the package path and a missing-extension flag in ViewState, and later steps rely on both. The
 * Next and Back handlers move between pages and skip page 2 when no extensions are missing.
 * WizardForm_ActivePageChanged saves the mappings of the page just left, binds pages 3 to 5 and
 * skips any with nothing to map. WizardButtonImport_OnClick builds the final definitions and shows
 * the outcome on page 7.
 */
#pragma warning disable 1591
using System;
using System.Text;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public class ImportWorkflowPackage : DeploymentPage
    {
        #region Data

        /// <summary>
        /// Index of the page being left. The click handlers set it before they change the page, so
        /// WizardForm_ActivePageChanged and SaveMappings can tell which wizard to save and which
        /// way the user is moving. It is a plain field, so it holds only for the current request.
        /// </summary>
        private int previousActivePageIndex;
        /// <summary>
        /// Cache behind ImportDefinition, built at most once per request.
        /// </summary>
        private ImportDefinitions importDefinition;

        protected UpdatePanel propertiesPanel;
        protected WizardForm WizardForm;

        #endregion

        #region Properties

        /// <summary>
        /// On first read, builds import definitions from the current tree selection and ViewState
        /// fileName, then returns the same object for the rest of the request. The job-host
        /// BindMappingWizard overload reads it.
        /// </summary>
        private ImportDefinitions ImportDefinition
        {
            get
            {
                {
                    if (importDefinition == null)
                    {
                        importDefinition = GetImportDefinition();
                    }
                    return importDefinition;
                }
            }
        }

        #endregion

        #region Methods

        protected override string GetPermissionViolationMessage()
        {
            // importType is parsed ignoring case. Enum.Parse throws if the query value is missing
            // or names no ImportType member.
            switch ((ImportType)Enum.Parse(typeof(ImportType), Request["importType"], true))
            {
                // Both import variants share one message; any other type yields null.
                case ImportType.Import:
                case ImportType.ImportAsDuplicatedWorkflow:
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
            RegisterJavascriptVariables();
            // The uploader on page 0 is limited to a single file with no multiple selection,
            // matching the validator, which accepts exactly one uploaded file.
            var rauPackageUpload = this.WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");

            rauPackageUpload.MaxFileInputsCount = 1;
            rauPackageUpload.InitialFileInputsCount = 1;
            rauPackageUpload.MultipleFileSelection = Rad.Web.UI.AsyncUpload.MultipleFileSelection.Disabled;
            RegisterControlsOnClient();
        }


        private void RegisterJavascriptVariables()
        {
            var jsCode = new StringBuilder();
            jsCode.Append("<script type=\"text/javascript\">\n<!--\n\t");
            // Request values are JavaScript-encoded because they are placed inside quoted script
            // string literals.
            jsCode.AppendFormat("var workflowId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["workflowId"], false));
            jsCode.AppendFormat("var importType = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["importType"], false));
            jsCode.AppendFormat("var notAZipFileErrorMesage = \"{0}\";\n", DesignRs.ExNotAZipFile);
            jsCode.AppendFormat("var specifiedFileEmpty = \"{0}\";\n", DesignRs.SpecifiedFileEmpty);
            jsCode.AppendFormat("var noFileChosen = \"{0}\";\n", DesignRs.NoFileChosen);
            jsCode.Append("//-->\n</script>\n");
            // Registered under a fixed key with typeof(Page), so repeated registration in one
            // request emits the block once.
            this.ClientScript.RegisterClientScriptBlock(typeof(Page), "RegisterJavascriptVariables", jsCode.ToString());
        }

        private void RegisterControlsOnClient()
        {
            // These three buttons sit on page 6, the page from which the import is started.
            var btnImport = this.WizardForm.WizardPages[6].FindControl<WizardButton>("WizardButtonImport");
            var btnBack = this.WizardForm.WizardPages[6].FindControl<WizardButton>("btnBack");
            var btnCancel = this.WizardForm.WizardPages[6].FindControl<WizardButton>("btnCancel");

            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnImport);
            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnBack);
            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnCancel);
        }

        protected void OnNextClick(object sender, EventArgs e)
        {
            // Runs only when validation passed, which on page 0 means
            // cvalAttachment_ServerValidate accepted the package.
            if (IsValid)
            {
                previousActivePageIndex = this.WizardForm.ActivePageIndex;
                var rauPackageUpload = this.WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                var cvalAttachment = this.WizardForm.WizardPages[0].FindControl<CustomValidator>("cvalAttachment");
                var lblMessage = this.WizardForm.WizardPages[0].FindControl<Label>("lblMessage");
                var importElementsTree = this.WizardForm.WizardPages[1].FindControl<ObjectsTreeCtrl>("importElementsTree");
                var mappingsWizard = this.WizardForm.WizardPages[3].FindControl<MappingsWizard>("mappingsWizard");
                var memberMappingsWizard = this.WizardForm.WizardPages[4].FindControl<MappingsWizard>("mappingsWizard");
                var jobHostMappingsWizard = this.WizardForm.WizardPages[5].FindControl<JobHostMappingsWizard>("mwJobs");


                try
                {
                    // The validator requires exactly one uploaded file, so index 0 is the package.
                    var uploadedFile = rauPackageUpload.UploadedFiles[0];
                    // The package path is the TargetFolder mapped to disk plus the stored file
                    // name. It is kept in ViewState as fileName, and every later step that
                    // rebuilds import definitions reads it from there.
                    string packagePath = Path.Combine(Server.MapPath(rauPackageUpload.TargetFolder), uploadedFile.GetName());
                    bool createNewDataSources = false;

                    ViewState["fileName"] = packagePath;
                    ViewState["createNewDataSources"] = createNewDataSources;
                    // The missing-extension flag decides whether page 2 is shown. btnNext_OnClick,
                    // btnBack_OnClick and WizardForm_ActivePageChanged unbox it directly, so they
                    // depend on this line having run.
                    ViewState["hasMissingExtensions"] = CheckForMissingExtensions(packagePath);

                    importElementsTree.BindTreeView(packagePath);                    
                    // Clearing the job-host mappings makes the job-host BindMappingWizard overload
                    // fetch fresh mappings for this package.
                    jobHostMappingsWizard.DataSource = null;
                }
                catch (Exception caughtException)
                {
                    // Any failure while reading the package is reported through the page 0
                    // validator instead of propagating.
                    cvalAttachment.ErrorMessage = caughtException.Message;
                    cvalAttachment.IsValid = false;
                }
            }
        }

        protected void WizardButtonImport_OnClick(object sender, EventArgs e)
        {
            if (IsValid)
            {
                previousActivePageIndex = WizardForm.ActivePageIndex;
                var rauPackageUpload = this.WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                var importElementsTree = this.WizardForm.WizardPages[1].FindControl<ObjectsTreeCtrl>("importElementsTree");
                var mappingsWizard = this.WizardForm.WizardPages[3].FindControl<MappingsWizard>("mappingsWizard");
                var memberMappingsWizard = this.WizardForm.WizardPages[4].FindControl<MappingsWizard>("mappingsWizard");
                var jobHostMappingsWizard = this.WizardForm.WizardPages[5].FindControl<JobHostMappingsWizard>("mwJobs");
                var actionStatus = this.WizardForm.WizardPages[7].FindControl<ActionStatus>("actionStatus");

                // If the import is started while page 3 or 4 is active, that page's member
                // mappings are saved first; on any other page this is null.
                MappingsWizard masterWizard = GetMappingsWizard();
                if (masterWizard != null)
                {
                    masterWizard.Save();
                }

                // The import runs only when at least one element is checked and a package path was
                // recorded. Otherwise nothing happens and the page stays where it is.
                if (importElementsTree.CheckedNodes.Count > 0 && ViewState["fileName"] != null)
                {
                    try
                    {
                        string sharedDataSourcesPath = Server.MapPath("~/Shared Resources");
                        ImportType importType = (ImportType)Enum.Parse(typeof(ImportType), Request["importType"], true);

                        bool createNewDataSources = false;
                        XmlDocument document = importElementsTree.GetImportXml();
                        string packagePath = ViewState["fileName"].ToString();

                        var deploymentService = GetService<IDeploymentService>();

                        // A fresh definitions object is built from the tree's import XML, the
                        // package path, the shared resources folder and the import type. It is
                        // then handed to all three mapping wizards and receives their mappings
                        // below.
                        ImportDefinitions importDefinitions = (ImportDefinitions)deploymentService.CreateImportDefinitions(document.OuterXml, packagePath, sharedDataSourcesPath, importType);
                        actionStatus.ViewLogCommandArgument = importDefinitions.LogFile;
                        actionStatus.ElementName = ((IDeploymentServiceInternal)deploymentService).GetWorkflowNameFromPackage(packagePath);
                        mappingsWizard.ImportDefinitions = importDefinitions;
                        memberMappingsWizard.ImportDefinitions = importDefinitions;
                        jobHostMappingsWizard.ImportDefinition = importDefinitions;

                        // The choice on page 2 is read only when the package lacks extensions; a
                        // checked rbIgnore tells the import to ignore them.
                        if ((Boolean)ViewState["hasMissingExtensions"])
                        {
                            RadioButton rbIgnore = this.WizardForm.WizardPages[2].FindControl<RadioButton>("rbIgnore");
                            importDefinitions.SetIgnoreMissingExtensions(rbIgnore.Checked);
                        }

                        // Member mappings from pages 3 and 4 are merged into one collection with
                        // UnionWith before being set on the definitions.
                        MemberMappingCollection mappings = new MemberMappingCollection(mappingsWizard.DataSource);
                        mappings.UnionWith(memberMappingsWizard.DataSource);
                        importDefinitions.SetMemberMappings(mappings);
                        importDefinitions.SetJobHostMappings(jobHostMappingsWizard.DataSource);
                        importDefinitions.CreateNewDataSourcesWhenDuplicating(createNewDataSources);

                        // categoryId is optional: missing or blank leaves CategoryId unset, and a
                        // valid Guid is applied. Any other value throws, which the general catch
                        // shows as the error; for example, categoryId=abc shows "CategoryId must
                        // be a valid Guid.".
                        if (!String.IsNullOrWhiteSpace(Request.QueryString["categoryId"]))
                        {
                            Guid categoryGuid;
                            if(Guid.TryParse(Request.QueryString["categoryId"], out categoryGuid))
                            {
                                importDefinitions.CategoryId = categoryGuid;
                            }
                            else
                            {
                                throw new InvalidCastException("CategoryId must be a valid Guid.");
                            }
                        }
                        
                        deploymentService.Import(importDefinitions);

                        // The imported workflow's id is read from the service after Import.
                        // SuccessScreen hides the open button when that id is Guid.Empty.
                        SuccessScreen(((IDeploymentServiceInternal)deploymentService).ImportedWorkflowId);
                    }
                    catch (System.ComponentModel.LicenseException ex)
                    {
                        // The license message is used as a format string, with "imported" filling
                        // its {0} placeholder.
                        ErrorScreen(string.Format(ex.Message, "imported"));
                    }
                    catch (Exception ex)
                    {
                        // Wrapped exceptions are unwound to the innermost one, so its message is
                        // shown rather than the wrapper's.
                        while (ex.InnerException != null)
                        {
                            ex = ex.InnerException;
                        }

                        ErrorScreen(ex.Message);
                    }
                    finally
                    {
                        // Runs on success and failure alike; the log link is shown only if a log
                        // path was set and that file exists.
                        actionStatus.ShowViewLogLink = !String.IsNullOrEmpty(actionStatus.ViewLogCommandArgument)
                            && new FileInfo(actionStatus.ViewLogCommandArgument).Exists;
                    }
                    // Advances to the result page whether the import succeeded or failed.
                    WizardForm.ActivePageIndex++;
                }
            }
        }

        private Boolean CheckForMissingExtensions(String packagePath)
        {
            // Only a concrete DeploymentService can run the check. With any other implementation
            // the result is false, and page 2 is skipped.
            DeploymentService service = Engine.GetService<IDeploymentService>() as DeploymentService;
            return service != null && service.CheckForMissingExtensions(packagePath);
        }

       



        protected void btnBack_OnClick(object sender, EventArgs e)
        {
            previousActivePageIndex = this.WizardForm.ActivePageIndex;
            var importElementsTree = this.WizardForm.WizardPages[1].FindControl<ObjectsTreeCtrl>("importElementsTree");

            Boolean hasMissingExtensions = (Boolean)ViewState["hasMissingExtensions"];
            // Back is not guarded by IsValid and unboxes the flag stored by OnNextClick. From page
            // 3 with no missing extensions it jumps to page 1, passing over page 2. Otherwise it
            // steps back one page, and WizardForm_ActivePageChanged may step further past empty
            // mapping pages.
            if (this.WizardForm.ActivePageIndex == 3 && !hasMissingExtensions)
            {
                this.WizardForm.ActivePageIndex = 1;
            }
            else
            {
                this.WizardForm.ActivePageIndex--;
            }


        }


        protected void btnNext_OnClick(object sender, EventArgs e)
        {
            if (IsValid)
            {
                previousActivePageIndex = this.WizardForm.ActivePageIndex;
                var importElementsTree = this.WizardForm.WizardPages[1].FindControl<ObjectsTreeCtrl>("importElementsTree");

                Boolean hasMissingExtensions = (Boolean)ViewState["hasMissingExtensions"];
                // Leaving page 1 resets both member-mapping wizards, so the mappings shown later
                // follow the element selection just made.
                if (previousActivePageIndex == 1)
                {
                    MappingsWizard mappingsWizard = this.WizardForm.WizardPages[3].FindControl<MappingsWizard>("mappingsWizard");
                    MappingsWizard memberMappingsWizard = this.WizardForm.WizardPages[4].FindControl<MappingsWizard>("mappingsWizard");
                    mappingsWizard.ResetDataSource();
                    memberMappingsWizard.ResetDataSource();
                }

                // From page 1, page 2 is shown only when extensions are missing; otherwise Next
                // goes straight to page 3. From any other page it steps forward one, for example 3
                // to 4.
                if (this.WizardForm.ActivePageIndex == 1 & hasMissingExtensions)
                {
                    this.WizardForm.ActivePageIndex++;
                }
                else if (this.WizardForm.ActivePageIndex == 1 && !hasMissingExtensions)
                {
                    this.WizardForm.ActivePageIndex = 3;
                }
                else
                {
                    this.WizardForm.ActivePageIndex++;
                }
            }
        }

        protected void lbtnDownloadLog_Click(object sender, EventArgs e)
        {
            Byte[] fileContent;
            String contentType = "application/octet-stream";
            // The path is the clicked button's CommandArgument; if no such file exists, the click
            // does nothing.
            FileInfo file = new FileInfo(((WizardButton)sender).CommandArgument);
            if (file.Exists)
            {
                fileContent = File.ReadAllBytes(file.FullName);
                // The whole file is sent as an attachment named after it, URL-path-encoded for the
                // header. Response.End then ends the request.
                string header = string.Format("attachment;filename={0}", HttpUtility.UrlPathEncode(file.Name));
                Response.ClearHeaders();
                Response.ClearContent();
                Response.ContentType = contentType;
                Response.AddHeader("content-disposition", header);
                Response.BinaryWrite(fileContent);
                Response.End();
            }
        }

        /// <summary>
        /// Builds import definitions only when the wizard has no data yet, so mappings already
        /// entered are kept across page changes. It needs ViewState fileName.
        /// </summary>
        private void BindMappingWizard(MappingsWizard mappingsWizard)
        {
            if (mappingsWizard != null)
            {
                if (mappingsWizard.DataSource == null)
                {
                    var importElementsTree = this.WizardForm.WizardPages[1].FindControl<ObjectsTreeCtrl>("importElementsTree");
                    string sharedDataSourcesPath = Server.MapPath("~/Shared Resources");
                    ImportType importType = (ImportType)Enum.Parse(typeof(ImportType), Request["importType"], true);
                    XmlDocument document = importElementsTree.GetImportXml();
                    ImportDefinitions importDefinitions = (ImportDefinitions)GetService<IDeploymentService>().CreateImportDefinitions(document.OuterXml, ViewState["fileName"].ToString(), sharedDataSourcesPath, importType);
                    mappingsWizard.ImportDefinitions = importDefinitions;
                }
                mappingsWizard.DataBind();
            }
        }

        /// <summary>
        /// Uses the cached ImportDefinition, so within one request it shares a single definitions
        /// object.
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
        /// Same construction as in WizardButtonImport_OnClick and BindMappingWizard: the tree's
        /// import XML, the package path from ViewState, the shared resources folder and the
        /// request's import type.
        /// </summary>
        private ImportDefinitions GetImportDefinition()
        {
            var importElementsTree = this.WizardForm.WizardPages[1].FindControl<ObjectsTreeCtrl>("importElementsTree");
            string sharedDataSourcesPath = Server.MapPath("~/Shared Resources");
            ImportType importType = (ImportType)Enum.Parse(typeof(ImportType), Request["importType"], true);
            XmlDocument document = importElementsTree.GetImportXml();
            return (ImportDefinitions)GetService<IDeploymentService>().CreateImportDefinitions(document.OuterXml, ViewState["fileName"].ToString(), sharedDataSourcesPath, importType);

        }

        /// <summary>
        /// Pages 3 and 4 each hold a control with ID mappingsWizard, so the active index decides
        /// which one is returned; other pages give null.
        /// </summary>
        private MappingsWizard GetMappingsWizard()
        {
            MappingsWizard mappingsWizard = null;
            if (this.WizardForm.ActivePageIndex == 3 || this.WizardForm.ActivePageIndex == 4)
            {
                mappingsWizard = this.WizardForm.WizardPages[this.WizardForm.ActivePageIndex].FindControl<MappingsWizard>("mappingsWizard");
            }
            return mappingsWizard;
        }
        /// <summary>
        /// Same lookup for the page recorded in previousActivePageIndex; SaveMappings uses it to
        /// save the page just left.
        /// </summary>
        private MappingsWizard GetPreviousMappingsWizard()
        {
            MappingsWizard mappingsWizard = null;
            if (previousActivePageIndex == 3 || previousActivePageIndex == 4)
            {
                mappingsWizard = this.WizardForm.WizardPages[previousActivePageIndex].FindControl<MappingsWizard>("mappingsWizard");
            }
            return mappingsWizard;
        }

        private void SuccessScreen(Guid workflowId)
        {
            var actionStatus = this.WizardForm.WizardPages[7].FindControl<ActionStatus>("actionStatus");
            this.WizardForm.WizardPages[7].Title = "Workflow Import - Confirmation";
            var button = this.WizardForm.WizardPages[7].FindControl<Button>("btnOpenWorkflow");
            // The window name is DiagramWindow, plus the workflow id, plus the host, with hyphens,
            // dots and colons stripped. Reopening the same workflow from the same host therefore
            // targets one named window; for example, host localhost:8080 contributes
            // localhost8080.
            button.OnClientClick = string.Format("window.open('{0}Web/UI/AppStudio/Default.aspx?workflowId={1}', ('DiagramWindow' + '{1}' + window.location.host).replace(/-|\\.|\\:/g, '')); return false;", ResolveUrl("~"), workflowId);
            actionStatus.DisplaySuccess();
            // After success Back is hidden, and the open button is shown only for a non-empty
            // workflow id.
            this.WizardForm.WizardPages[7].FindControl<Button>("btnBack").Visible = false;
            button.Visible = workflowId != Guid.Empty;
        }

        private void ErrorScreen(string msg)
        {
            var actionStatus = this.WizardForm.WizardPages[7].FindControl<ActionStatus>("actionStatus");
            this.WizardForm.WizardPages[7].Title = "Workflow Import - Error";
            actionStatus.DisplayFailure(msg);
            // After failure Back is shown and the open button is hidden.
            this.WizardForm.WizardPages[7].FindControl<Button>("btnBack").Visible = true;
            this.WizardForm.WizardPages[7].FindControl<Button>("btnOpenWorkflow").Visible = false;
        }

        public void ImportScreen()
        {
            var actionStatus = this.WizardForm.WizardPages[7].FindControl<ActionStatus>("actionStatus");
            actionStatus.Visible = false;
            this.WizardForm.WizardPages[7].FindControl<Button>("btnBack").Visible = true;
        }



        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // On page 0 the uploader is registered for client-side use.
            if (this.WizardForm.ActivePageIndex == 0)
            {
                var upload = this.WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                UIExtensions.RegisterControlOnClient(this, upload);
            }

            if (this.WizardForm.ActivePageIndex == 1)
            {
                var btnValidate = this.WizardForm.WizardPages[1].FindControl<WizardButton>("btnValidate");
                var openWindowOptions = new OpenWindowOptions(this);
                // The validate button opens the validation page in a centered 800 by 600 popup.
                // The package path is encrypted and then URL-encoded, so only the encrypted form
                // goes into the query string. This reads ViewState fileName, which OnNextClick
                // sets.
                openWindowOptions.Url = string.Format("~/Web/UI/Deployment/WorkflowDeploymentPackageValidation.aspx?packagePath={0}&importType={1}",AntiXss.UrlEncode(Cryptography.Encrypt(ViewState["fileName"].ToString())),AntiXss.UrlEncode(Request["importType"]));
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
        }

        protected void WizardForm_ActivePageChanged(object sender, EventArgs e)
        {
            var importElementsTree = this.WizardForm.WizardPages[1].FindControl<ObjectsTreeCtrl>("importElementsTree");
            var jobHostMappingsWizard = this.WizardForm.WizardPages[5].FindControl<JobHostMappingsWizard>("mwJobs");
            // The wizard of the newly active page is looked up before SaveMappings, which saves
            // the wizard of the page just left.
            MappingsWizard masterWizard = GetMappingsWizard();
            SaveMappings();

            if (WizardForm.ActivePageIndex == 2)
            {
                var rbCancel = this.WizardForm.ActivePage.FindControl<RadioButton>("rbCancel");
                var rbIgnore = this.WizardForm.ActivePage.FindControl<RadioButton>("rbIgnore");
                // Both radio buttons call the same client function, rbCancel_onclick.
                rbCancel.Attributes["onclick"] = "rbCancel_onclick()";
                rbIgnore.Attributes["onclick"] = "rbCancel_onclick()";
            }
            if (this.WizardForm.ActivePageIndex == 3 || this.WizardForm.ActivePageIndex == 4)
            {
                Boolean hasMissingExtensions = (Boolean)ViewState["hasMissingExtensions"];
                // Direction is judged from the page recorded by the click handler, and the field
                // is then updated to this page.
                var leftPageIndex = previousActivePageIndex;
                previousActivePageIndex = this.WizardForm.ActivePageIndex;
                // The active mapping page takes the tree's permission setting before it is bound.
                masterWizard.WithPermissions = importElementsTree.ImportPermissions;
                BindMappingWizard(masterWizard);
                // An empty mapping page is skipped in the direction of travel. For example,
                // arriving at 3 from 1 with nothing to map moves on to 4, and arriving at 4 from 5
                // moves back to 3.
                if (masterWizard.DataSource.Count == 0)
                {
                    if (leftPageIndex < this.WizardForm.ActivePageIndex)
                    {
                        this.WizardForm.ActivePageIndex++;
                    }
                    if (leftPageIndex > this.WizardForm.ActivePageIndex)
                    {
                        this.WizardForm.ActivePageIndex--;
                    }
                }
                // Moving back from 3 onto 2 when no extensions are missing continues to page 1,
                // skipping the extensions page.
                if (leftPageIndex > this.WizardForm.ActivePageIndex && this.WizardForm.ActivePageIndex == 2 && !hasMissingExtensions)
                {
                    this.WizardForm.ActivePageIndex--;
                }
            }
            if (this.WizardForm.ActivePageIndex == 5)
            {
                int leftPageIndex = previousActivePageIndex;
                previousActivePageIndex = this.WizardForm.ActivePageIndex;
                BindMappingWizard(jobHostMappingsWizard);
                // Page 5 is skipped when there are no job-host mappings or the tree says jobs are
                // not imported. Because this block follows the page 3/4 block, skipping forward
                // out of an empty page 4 lands here. It is checked again in the same call, with
                // previousActivePageIndex now 4, so it can move on to 6.
                if (jobHostMappingsWizard.DataSource == null || jobHostMappingsWizard.DataSource.Count == 0 || !importElementsTree.ImportJobs)
                {
                    if (leftPageIndex < this.WizardForm.ActivePageIndex)
                    {
                        this.WizardForm.ActivePageIndex++;
                    }
                    if (leftPageIndex > this.WizardForm.ActivePageIndex)
                    {
                        this.WizardForm.ActivePageIndex--;
                    }
                }
            }
        }

        protected void cvalAttachment_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // Only page 0 is checked; on other pages the validator passes.
            args.IsValid = true;
            if (this.WizardForm.ActivePageIndex == 0)
            {
                var rauPackageUpload = this.WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                var cvalAttachment = this.WizardForm.WizardPages[0].FindControl<CustomValidator>("cvalAttachment");
                // Exactly one non-null uploaded file is required; otherwise the error is
                // NoFileChosen.
                if (rauPackageUpload.UploadedFiles.Count == 1 && rauPackageUpload.UploadedFiles[0] != null)
                {
                    try
                    {
                        var uploadedFile = rauPackageUpload.UploadedFiles[0];
                        // The extension test ignores case, so .ZIP passes; any other name fails
                        // with OnlyZipAllowed.
                        if (uploadedFile.FileName.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
                        {
                            string packagePath = Path.Combine(Server.MapPath(rauPackageUpload.TargetFolder), uploadedFile.GetName());
                            // Convert.ToInt32 throws if the length exceeds the int range. Like
                            // every other failure here, the catch turns that into the validator
                            // message.
                            int fileSize = Convert.ToInt32(uploadedFile.ContentLength);
                            // Unlike the other import type parses on this page, this one is
                            // case-sensitive.
                            ImportType importType = (ImportType)Enum.Parse(typeof(ImportType), this.Request["importType"]);
							Guid workflowId = Guid.Empty;
                            // workflowId is optional. A present but malformed value makes new Guid
                            // throw, which is reported through the catch.
                            if (Request["workflowId"] != null)
                            {
                                workflowId = new Guid(Request["workflowId"]);
                            }
                            // The service's verdict chooses the outcome. On false, RestoreFrom
                            // gets PackageDoesNotContainWorkflow and the other types get
                            // ShouldBeImportedIntoExistingSpace.
                            var validationResult = GetService<IDeploymentService>().ValidateImportedPackage(packagePath, workflowId, importType);
                            if (validationResult)
                            {
                                // An empty file sets the error and does not advance the page index.
                                if (fileSize == 0)
                                {
                                    cvalAttachment.ErrorMessage = DesignRs.SpecifiedFileEmpty;
                                    args.IsValid = false;
                                }
                                else
                                {
                                    // A valid, non-empty package advances the wizard from inside
                                    // the validator.
                                    WizardForm.ActivePageIndex++;
                                }
                            }
                            else if (importType == ImportType.RestoreFrom)
                            {
                                args.IsValid = false;
                                cvalAttachment.ErrorMessage = DesignRs.PackageDoesNotContainWorkflow;
                            }
                            else
                            {
                                args.IsValid = false;
                                cvalAttachment.ErrorMessage = DesignRs.ShouldBeImportedIntoExistingSpace;
                            }
                        }
                        else
                        {
                            args.IsValid = false;
                            cvalAttachment.ErrorMessage = DesignRs.OnlyZipAllowed;
                        }

                    }
                    catch (System.Exception ex)
                    {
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
        /// Saves the wizard of the page recorded in previousActivePageIndex. Page 5 saves the
        /// job-host choices, pages 3 and 4 save their member mappings, and any other page saves
        /// nothing.
        /// </summary>
        private void SaveMappings()
        {

            var jobHostMappingsWizard = this.WizardForm.WizardPages[5].FindControl<JobHostMappingsWizard>("mwJobs");
            MappingsWizard masterWizard = GetPreviousMappingsWizard();
            if (previousActivePageIndex == 5)
            {
                if (jobHostMappingsWizard != null) jobHostMappingsWizard.Save();
            }
            if (previousActivePageIndex == 3 || previousActivePageIndex == 4)
            {
                if (masterWizard != null) masterWizard.Save();
            }
        }

        #endregion
    }
}

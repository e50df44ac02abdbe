/*
 * Runs a four-page wizard that restores a solution from a version stored in the database. On the
 * first non-postback request, OnLoad fetches the version's package bytes and writes them as a zip
 * into a new temporary folder. It keeps that path in ViewState["fileName"], which every later step
 * reads to build an import definition. Pages 0 and 1 hold the root and plan mapping wizards, page
 * 2 offers validation and the import button, and page 3 shows the outcome. Button handlers record
 * previousActivePageIndex before changing the active page, so WizardForm_ActivePageChanged can
 * save the page being left and bind the page being entered.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Deployment;
    using SelleZo.Sequence.Deployment.ComponentModel;
    using SelleZo.Sequence.Deployment.Mappings;
    using SelleZo.Sequence.Deployment.Solutions;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.IO;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Web.Security;
    
    public class RestoreSolutionFromDatabase : DeploymentPage
    {
        /// <summary>
        /// Index of the page being left. The button handlers set it before they change
        /// ActivePageIndex. It is a plain field, so it only holds a value for the request that set
        /// it, which is the request in which ActivePageChanged reads it.
        /// </summary>
        private int previousActivePageIndex;
        /// <summary>
        /// Cache behind ImportDefinition, so the definition is built at most once per request.
        /// </summary>
        private SolutionImportDefinition importDefinition;
        protected UpdatePanel propertiesPanel;
        protected WizardForm WizardForm;

        /// <summary>
        /// Built on first read from the zip path in ViewState, so it must only be read once OnLoad
        /// has stored ViewState["fileName"].
        /// </summary>
        private SolutionImportDefinition ImportDefinition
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
        /// Chooses the denial text from the importType query value. Enum.Parse ignores case here
        /// and throws if the value is missing or is not a SolutionImportType name. Any import type
        /// other than Import or RestoreFrom yields null.
        /// </summary>
        protected override string GetPermissionViolationMessage()
        {
            SolutionImportType type;

            type = (SolutionImportType)Enum.Parse(typeof(SolutionImportType), Request["importType"], true);

            if (type == SolutionImportType.Import)
            {
                return "You don't have sufficient permissions to import a solution.";
            }
            else if (type == SolutionImportType.RestoreFrom)
            {
                return "You don't have sufficient permissions to restore a solution.";
            }

            return null;
        }

        protected override void OnLoad(EventArgs e)
        {
            int versionId = 0;
            string destinationPath = null;
            string fileName;

            base.OnLoad(e);

            // Once for every not postback request.
            if (!IsPostBack && !IsAsync)
            {
                // TryParse leaves versionId at 0 when the query value is missing or is not an
                // integer, and that 0 is what the service is then asked for.
                int.TryParse(Request["versionId"], out versionId);

                ISolutionDeploymentService manageService = GetService<ISolutionDeploymentService>();
                var solution = GetService<IWorkflowDefinitionService>().GetSolution(new Guid(Request["solutionId"]));
                // The whole package comes back as a byte array, which is written to disk unchanged
                // below.
                var versionPackage = manageService.GetDeploymentVersionPackage(versionId, out destinationPath);
                var targetFolder = Server.MapPath("~/Shared Resources");

                // Every first request gets its own folder, named by a new GUID in "N" format (32
                // hex digits, no hyphens). Two restores of the same solution therefore never write
                // to the same zip path.
                var tempFolder = System.IO.Path.Combine(Server.MapPath("~/Templates/VersionManagement/TempVersions"), Guid.NewGuid().ToString("N"));
                System.IO.Directory.CreateDirectory(tempFolder);
                // The zip is named after the solution, so a solution named Orders is written as
                // Orders.zip inside that temporary folder.
                fileName = System.IO.Path.Combine(tempFolder, solution.Name + ".zip");
                System.IO.File.WriteAllBytes(fileName, versionPackage);

                // ViewState carries the path across postbacks. Mapping binding, the validation URL
                // and the import all read it from here.
                this.ViewState["fileName"] = fileName;

                // This must come after the ViewState write, because ImportDefinition reads the
                // path from ViewState.
                ResolveStartPage(ImportDefinition);
            }

            // Runs on postbacks too, so the page-2 buttons are registered with the ScriptManager
            // on every request.
            RegisterControlsOnClient();
        }

        private void RegisterJavascriptVariables()
        {
            StringBuilder script = new StringBuilder();
            script.Append("<script type=\"text/javascript\">\n<!--\n\t");
            script.AppendFormat("var solutionId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["solutionId"], false));
            script.AppendFormat("var versionId = \"{0}\";\n", AntiXss.JavaScriptEncode(this.ViewState["versionId"]?.ToString(), false));
            script.AppendFormat("var importType = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["importType"], false));
            script.AppendFormat("var notAZipFileErrorMesage = \"{0}\";\n", DesignRs.ExNotAZipFile);
            script.AppendFormat("var specifiedFileEmpty = \"{0}\";\n", DesignRs.SpecifiedFileEmpty);
            script.AppendFormat("var noFileChosen = \"{0}\";\n", DesignRs.NoFileChosen);

            script.Append("//-->\n</script>\n");

            ClientScript.RegisterClientScriptBlock(typeof(Page), "RegisterJavascriptVariables", script.ToString());
        }

        private void RegisterControlsOnClient()
        {
            var importButton = WizardForm.WizardPages[2].FindControl<WizardButton>("WizardButtonImport");
            var backButton = WizardForm.WizardPages[2].FindControl<WizardButton>("btnBack");
            var cancelButton = WizardForm.WizardPages[2].FindControl<WizardButton>("btnCancel");

            UIExtensions.RegisterControlOnClient(ScriptManager.GetCurrent(this), importButton);
            UIExtensions.RegisterControlOnClient(ScriptManager.GetCurrent(this), backButton);
            UIExtensions.RegisterControlOnClient(ScriptManager.GetCurrent(this), cancelButton);
        }

        /// <summary>
        /// Builds a fresh definition from the stored zip instead of using the cached
        /// ImportDefinition, attaches the mappings and runs the import. It then always moves on to
        /// page 3, whether the import succeeded or threw. Nothing happens if no zip path is in
        /// ViewState.
        /// </summary>
        protected void WizardButtonImport_OnClick(object sender, EventArgs e)
        {
            previousActivePageIndex = WizardForm.ActivePageIndex;
            var actionStatus = WizardForm.WizardPages[3].FindControl<ActionStatus>("actionStatus");
            var rootMappingWizard = WizardForm.WizardPages[0].FindControl<PlanMappingsWizard>("rootMappingWizard");
            var planMappingsWizard = WizardForm.WizardPages[1].FindControl<PlanMappingsWizard>("planMappingsWizard");

            if (ViewState["fileName"] != null)
            {
                try
                {
                    string destinationPath = Server.MapPath("~/Shared Resources");
                    SolutionImportType type;
                    
                    type = (SolutionImportType)Enum.Parse(typeof(SolutionImportType), Request["importType"], true);

                    string fileName = ViewState["fileName"].ToString();

                    var service = GetService<ISolutionDeploymentService>();
                    var definition = (SolutionImportDefinition)service.CreateImportDefinitions(
                        fileName,
                        destinationPath,
                        type);

                    MemberMappingCollection[] mappings = null;

                    // Mappings are passed only when both wizards hold data. If either DataSource
                    // is null, SetMappings receives null.
                    if (rootMappingWizard.DataSource != null && planMappingsWizard.DataSource != null)
                    {
                        mappings = new MemberMappingCollection[] { rootMappingWizard.DataSource, planMappingsWizard.DataSource };
                    }

                    definition.SetMappings(mappings);

                    // The log path is set before Import runs, so the finally block can still offer
                    // the log when Import throws.
                    actionStatus.ViewLogCommandArgument = definition.LogFile;
                    actionStatus.ElementName = ((ISolutionDeploymentServiceInternal)service).GetSolutionNameFromPackage(fileName);
                    service.Import(definition);

                    SuccessScreen();
                }
                catch (Exception ex)
                {
                    // Unwraps to the innermost exception so the error screen shows its message.
                    // For example, an exception wrapping an IOException displays the IOException's
                    // text.
                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                    }

                    ErrorScreen(ex.Message);
                }
                finally
                {
                    // The View Log link is shown only when a log path was set and that file exists
                    // on disk.
                    System.IO.FileInfo infoFile = string.IsNullOrEmpty(actionStatus.ViewLogCommandArgument) ? null : new System.IO.FileInfo(actionStatus.ViewLogCommandArgument);
                    actionStatus.ShowViewLogLink = infoFile != null && infoFile.Exists;
                }

                // Reached after both success and failure, moving from page 2 to page 3, where
                // SuccessScreen or ErrorScreen has already set the outcome.
                WizardForm.ActivePageIndex++;
            }
        }

        protected void btnBack_OnClick(object sender, EventArgs e)
        {
            // The current index is stored before the change so ActivePageChanged knows which
            // mapping page to save.
            previousActivePageIndex = WizardForm.ActivePageIndex;
            WizardForm.ActivePageIndex--;
        }

        protected void btnNext_OnClick(object sender, EventArgs e)
        {
            // Moves forward only when the page's validators pass. A failed validation leaves both
            // the index and previousActivePageIndex untouched.
            if (IsValid)
            {
                previousActivePageIndex = WizardForm.ActivePageIndex;
                WizardForm.ActivePageIndex++;
            }
        }

        /// <summary>
        /// Runs after the index has changed. It first saves the mapping wizard of the page left,
        /// then binds the wizard of the page entered.
        /// </summary>
        protected void WizardForm_ActivePageChanged(object sender, EventArgs e)
        {
            SaveMappings();
            PlanMappingsWizard mappingsWizard = GetMappingsWizard();

            // To fix an issue with duplicate map groups - when we move from group step to item step we should use the parent group the user selected 
            // previous step.
            if (previousActivePageIndex == 0 && WizardForm.ActivePageIndex == 1)
            {
                PlanMappingsWizard prevMappingsWizard = GetPreviousMappingsWizard();

                if (prevMappingsWizard.DataSource != null)
                {
                    // Only the first root mapping is used. Its target group becomes the parent for
                    // the item mappings shown on page 1. If that target is not a GroupInfo, the
                    // plan wizard's parent is left as it was.
                    MemberMapping mapping = prevMappingsWizard.DataSource.FirstOrDefault();

                    if (mapping != null)
                    {
                        GroupInfo target = mapping.TargetMemberInfo as GroupInfo;

                        if (target != null)
                        {
                            mappingsWizard.ParentGroupId = target.Id;
                            mappingsWizard.ParentGroupPath = target.Path;
                        }
                    }
                }
            }

            if (ViewState["fileName"] != null)
            {
                // Only pages 0 and 1 carry mapping wizards, and binding needs the zip path to
                // build the definition.
                if (WizardForm.ActivePageIndex == 0 || WizardForm.ActivePageIndex == 1)
                {
                    BindMappingWizard(mappingsWizard);
                }
            }
        }

        /// <summary>
        /// Sends the log file named by the clicked button's CommandArgument as a download. If that
        /// file does not exist, nothing is written and the page renders normally.
        /// </summary>
        protected void lbtnDownloadLog_Click(object sender, EventArgs e)
        {
            byte[] buffer;
            string contentType = "application/octet-stream";

            System.IO.FileInfo infoFile = new System.IO.FileInfo(((WizardButton)sender).CommandArgument);

            if (infoFile.Exists)
            {
                buffer = System.IO.File.ReadAllBytes(infoFile.FullName);
                // UrlPathEncode keeps the header intact for names with spaces; for example, import
                // log.txt is sent as import%20log.txt.
                string contentDisposition = string.Format("attachment;filename={0}", HttpUtility.UrlPathEncode(infoFile.Name));

                Response.ClearHeaders();
                Response.ClearContent();
                Response.ContentType = contentType;
                Response.AddHeader("content-disposition", contentDisposition);
                Response.BinaryWrite(buffer);
                // Response.End stops the rest of the page lifecycle, so no page markup is appended
                // after the file bytes.
                Response.End();
            }
        }

        /// <summary>
        /// Reads ViewState["fileName"] with ToString, so it needs the path stored by OnLoad. The
        /// destination is the Shared Resources folder, and importType is parsed ignoring case.
        /// </summary>
        private SolutionImportDefinition GetImportDefinition()
        {
            string destinationPath = Server.MapPath("~/Shared Resources");
            SolutionImportType type;
            
            type = (SolutionImportType)Enum.Parse(typeof(SolutionImportType), Request["importType"], true);

            return (SolutionImportDefinition) GetService<ISolutionDeploymentService>().CreateImportDefinitions(
                        ViewState["fileName"].ToString(),
                        destinationPath,
                        type);
        }

        private void BindMappingWizard(PlanMappingsWizard mappingsWizard)
        {
            if (mappingsWizard != null)
            {
                // The definition is assigned only while the wizard has no data, so mappings saved
                // earlier are kept when the user comes back to the page.
                if (mappingsWizard.DataSource == null)
                {
                    mappingsWizard.Definition = ImportDefinition;
                }

                mappingsWizard.DataBind();
            }
        }

        /// <summary>
        /// Maps the active index to a wizard control ID: 0 gives rootMappingWizard, 1 gives
        /// planMappingsWizard, and any other index gives null.
        /// </summary>
        private PlanMappingsWizard GetMappingsWizard()
        {
            PlanMappingsWizard mappingsWizard = null;

            if (WizardForm.ActivePageIndex == 0)
            {
                mappingsWizard = WizardForm.WizardPages[WizardForm.ActivePageIndex].FindControl<PlanMappingsWizard>("rootMappingWizard");
            }
            else if (WizardForm.ActivePageIndex == 1)
            {
                mappingsWizard = WizardForm.WizardPages[WizardForm.ActivePageIndex].FindControl<PlanMappingsWizard>("planMappingsWizard");
            }

            return mappingsWizard;
        }

        /// <summary>
        /// Same mapping as GetMappingsWizard, applied to the page being left rather than the page
        /// entered.
        /// </summary>
        private PlanMappingsWizard GetPreviousMappingsWizard()
        {
            PlanMappingsWizard planMappings = null;

            if (previousActivePageIndex == 0)
            {
                planMappings = WizardForm.WizardPages[previousActivePageIndex].FindControl<PlanMappingsWizard>("rootMappingWizard");
            }
            else if (previousActivePageIndex == 1)
            {
                planMappings = WizardForm.WizardPages[previousActivePageIndex].FindControl<PlanMappingsWizard>("planMappingsWizard");
            }

            return planMappings;
        }

        /// <summary>
        /// Persists the edits on the page being left before the entered page is bound, so moving
        /// with Back or Next keeps what the user chose.
        /// </summary>
        private void SaveMappings()
        {
            PlanMappingsWizard mappingsWizard = GetPreviousMappingsWizard();

            if (previousActivePageIndex == 0 || previousActivePageIndex == 1)
            {
                if (mappingsWizard != null)
                {
                    mappingsWizard.Save();
                }
            }
        }

        /// <summary>
        /// On success the Back button on page 3 is hidden, so only a failed import leaves a way
        /// back to page 2.
        /// </summary>
        private void SuccessScreen()
        {
            var actionStatus = WizardForm.WizardPages[3].FindControl<ActionStatus>("actionStatus");
            WizardForm.WizardPages[3].Title = "Solution Import - Confirmation";
            actionStatus.DisplaySuccess();
            WizardForm.WizardPages[3].FindControl<Button>("btnBack").Visible = false;
        }

        private void ErrorScreen(string msg)
        {
            var actionStatus = WizardForm.WizardPages[3].FindControl<ActionStatus>("actionStatus");
            WizardForm.WizardPages[3].Title = "Solution Import - Error";
            actionStatus.DisplayFailure(msg);
        }

        /// <summary>
        /// Resets page 3 to its pre-import state by hiding the status control and showing Back
        /// again.
        /// </summary>
        public void ImportScreen()
        {
            var actionStatus = WizardForm.WizardPages[3].FindControl<ActionStatus>("actionStatus");
            actionStatus.Visible = false;
            WizardForm.WizardPages[3].FindControl<Button>("btnBack").Visible = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // On page 2, the Validate button is wired to open the validation page in a centered,
            // resizable 800×600 window.
            if (WizardForm.ActivePageIndex == 2)
            {
                var validateButton = WizardForm.WizardPages[2].FindControl<WizardButton>("btnValidate");

                var options = new OpenWindowOptions(this);

                // The zip path is encrypted before it is URL-encoded.
                // SolutionDeploymentPackageValidation reverses this with Cryptography.Decrypt.
                // Import type and solutionId are passed on as received.
                options.Url = "~/Web/UI/Deployment/SolutionDeploymentPackageValidation.aspx?packagePath=" +
                                    AntiXss.UrlEncode(SelleZo.Sequence.Security.Cryptography.Encrypt(ViewState["fileName"].ToString())) +
                                    "&importType=" +
                                    AntiXss.UrlEncode(Request["importType"]) +
                                    "&solutionId=" +
                                    AntiXss.UrlEncode(Request["solutionId"]);

                options.Width = Unit.Pixel(800);
                options.Height = Unit.Pixel(600);
                options.Center = true;
                options.ShowToolBar = false;
                options.ShowLocation = false;
                options.ShowDirectories = false;
                options.ShowStatusBar = false;
                options.Scrollable = true;
                options.Resizable = true;
                options.CopyHistory = false;
                validateButton.OnClientClick = UIExtensions.GetOpenWindowReference(ScriptManager.GetCurrent(this), options);
            }

            // This code should run once for every not postback request.
            if (!IsPostBack && !IsAsync)
            {
                IWorkflowDefinitionService service = GetService<IWorkflowDefinitionService>();

                Guid solutionId = new Guid(Request["solutionId"]);
                Solution solution = service.GetSolution(solutionId);

                foreach (var page in WizardForm.WizardPages)
                {
                    // Each title acts as a format string with the solution name as {0}. For
                    // example, a title "Restore {0}" for solution Orders becomes "Restore Orders",
                    // and titles without a placeholder stay unchanged.
                    page.Title = string.Format(page.Title, solution.Name);
                }
            }
        }

        /// <summary>
        /// Starts at page 0 when the service reports at least one non-empty mapping collection.
        /// Otherwise it jumps straight to page 2 and hides Back and the labels that refer to it,
        /// since there is no earlier page. For example, mappings [null, empty] lead to page 2.
        /// </summary>
        private void ResolveStartPage(SolutionImportDefinition definition)
        {
            ISolutionDeploymentService service = GetService<ISolutionDeploymentService>();
            MemberMappingCollection[] mappings = service.GetMappings(definition);

            if (mappings != null)
            {
                if (mappings.Any(m => m != null && m.Count > 0))
                {
                    WizardForm.ActivePageIndex = 0;
                    PlanMappingsWizard mappingsWizard =GetMappingsWizard();
                    BindMappingWizard(mappingsWizard);
                    return;
                }
            }

            WizardForm.ActivePageIndex = 2;
            WizardForm.ActivePage.FindControl<WizardButton>("btnBack").Visible = false;
            WizardForm.ActivePage.FindControl<Label>("lblClickBackStart").Style.Add(HtmlTextWriterStyle.Display, "none");
            WizardForm.ActivePage.FindControl<Label>("lblClickBackEnd").Style.Add(HtmlTextWriterStyle.Display, "none");
        }
    }
} 

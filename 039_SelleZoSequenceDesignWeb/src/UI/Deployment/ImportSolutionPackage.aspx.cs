/*
 * Runs a five-page wizard that uploads a solution package zip, optionally collects member
 * mappings, and imports or restores the solution through ISolutionDeploymentService. Page 0 holds
 * the upload, pages 1 and 2 host the root and plan mapping wizards, page 3 confirms and offers
 * validation, and page 4 shows the result. Two values in view state are shared by every step: the
 * uploaded file's server path and a cached flag saying whether the package has mappings. The
 * import type and solution id are read from the request each time. When the package has no
 * mappings, pages 1 and 2 are skipped both going forward and going back.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Linq;
    using System.Text;
    using System.IO;
    using SelleZo.Sequence.Client.Web;
    using SelleZo.Sequence.Deployment.Mappings;
    using SelleZo.Sequence.Deployment.Solutions;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Security;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Rad.Web.UI.AsyncUpload;
    using SelleZo.Sequence.Web.Security;

    public class ImportSolutionPackage : DeploymentPage
    {
        /// <summary>
        /// Which wizard page was active before the current move. It is a plain field, not view
        /// state, so every request starts it at 0. Handlers set it before changing ActivePageIndex
        /// so that WizardForm_ActivePageChanged and SaveMappings know which mapping page was left.
        /// </summary>
        private int previousActivePageIndex;
        /// <summary>
        /// Backing field for ImportDefinition; it lives only for the current request.
        /// </summary>
        private SolutionImportDefinition importDefinition;
        protected UpdatePanel propertiesPanel;
        protected WizardForm WizardForm;

        /// <summary>
        /// Builds the import definition on first use from the file path stored in view state, then
        /// reuses it for the rest of the request.
        /// </summary>
        private SolutionImportDefinition ImportDefinition
        {
            get
            {
                if (this.importDefinition == null)
                {
                    this.importDefinition = this.GetImportDefinition();
                }
                return this.importDefinition;
            }
        }

        /// <summary>
        /// Whether the uploaded package carries any mappings. It is worked out once through
        /// CheckIfHasMappings and then kept in view state across postbacks. OnNextClick sets it
        /// back to null after each upload so a new package is checked again.
        /// </summary>
        private bool HasMappings
        {
            get
            {
                if (this.ViewState["HasMappings"] == null)
                {
                    this.ViewState["HasMappings"] = this.CheckIfHasMappings(this.ImportDefinition);
                }
                return (bool)this.ViewState["HasMappings"];
            }
        }

        /// <summary>
        /// Chooses the access-denied text by import type. The importType value is matched without
        /// regard to case, and Enum.Parse throws if the value is missing or names no member.
        /// </summary>
        protected override string GetPermissionViolationMessage()
        {
            var importType = (SolutionImportType)Enum.Parse(typeof(SolutionImportType), Request["importType"], true);
            switch (importType)
            {
                case SolutionImportType.Import:
                    return "You don't have sufficient permissions to import a solution.";
                case SolutionImportType.RestoreFrom:
                    return "You don't have sufficient permissions to restore a solution.";
                default:
                    break;
            }

            // Any import type other than Import or RestoreFrom gets no message.
            return null;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.RegisterJavascriptVariables();

            // Limits the upload control to a single file with one input, in line with the
            // validator's check for exactly one uploaded file.
            var fileUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
            fileUpload.MaxFileInputsCount = 1;
            fileUpload.InitialFileInputsCount = 1;
            fileUpload.MultipleFileSelection = MultipleFileSelection.Disabled;

            this.RegisterControlsOnClient();
        }

        /// <summary>
        /// Writes a script block that declares global client variables: the request's solution id
        /// and import type, JavaScript-encoded, and three DesignRs texts for a non-zip, empty or
        /// missing file.
        /// </summary>
        private void RegisterJavascriptVariables()
        {
            var script = new StringBuilder();
            script.Append("<script type=\"text/javascript\">\n<!--\n\t");
            script.AppendFormat("var solutionId = \"{0}\";\n\t", Request["solutionId"].JavaScriptEncode(false));
            script.AppendFormat("var importType = \"{0}\";\n", Request["importType"].JavaScriptEncode(false));
            script.AppendFormat("var notAZipFileErrorMesage = \"{0}\";\n", DesignRs.ExNotAZipFile);
            script.AppendFormat("var specifiedFileEmpty = \"{0}\";\n", DesignRs.SpecifiedFileEmpty);
            script.AppendFormat("var noFileChosen = \"{0}\";\n", DesignRs.NoFileChosen);
            script.Append("//-->\n</script>\n");

            // The fixed type and key mean the block is emitted once per page, even if this runs
            // more than once.
            ClientScript.RegisterClientScriptBlock(typeof(Page), "RegisterJavascriptVariables", script.ToString());
        }

        private void RegisterControlsOnClient()
        {
            // Registers the Import, Back and Cancel buttons of the confirmation page (index 3) on
            // every load, whichever page is active.
            var btnImport = WizardForm.WizardPages[3].FindControl<WizardButton>("WizardButtonImport");
            var btnBack = WizardForm.WizardPages[3].FindControl<WizardButton>("btnBack");
            var btnCancel = WizardForm.WizardPages[3].FindControl<WizardButton>("btnCancel");

            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnImport);
            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnBack);
            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnCancel);

        }

        /// <summary>
        /// Page.IsValid being true on the upload page means cvalAttachment_ServerValidate accepted
        /// the file and already moved ActivePageIndex from 0 to 1. This handler records the file
        /// and then either binds the mapping page or jumps ahead.
        /// </summary>
        protected void OnNextClick(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                if (this.previousActivePageIndex == 0)
                {
                    var fileUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                    var customValidatorControl = WizardForm.WizardPages[0].FindControl<CustomValidator>("cvalAttachment");
                    var lblMessage = WizardForm.WizardPages[0].FindControl<Label>("lblMessage");
                    var rootMappingWizard = WizardForm.WizardPages[1].FindControl<PlanMappingsWizard>("rootMappingWizard");
                    var planMappingsWizard = WizardForm.WizardPages[2].FindControl<PlanMappingsWizard>("planMappingsWizard");

                    try
                    {
                        // Builds the uploaded file's server path from the control's target folder
                        // and the file name. An empty upload list throws here and lands in the
                        // catch.
                        var file = fileUpload.UploadedFiles[0];
                        var fileName = Path.Combine(this.Server.MapPath(fileUpload.TargetFolder), file.GetName());

                        // Clears both mapping wizards so mappings from an earlier package are not
                        // carried into this one.
                        rootMappingWizard.ResetDataSource();
                        planMappingsWizard.ResetDataSource();

                        this.ViewState["fileName"] = fileName;
                        // Clearing the cached flag makes the next HasMappings read check the new
                        // file.
                        this.ViewState["HasMappings"] = null;
                    }
                    catch (Exception ex)
                    {
                        // A failure marks the attachment validator invalid, using the exception
                        // text as its message.
                        customValidatorControl.ErrorMessage = ex.Message;
                        customValidatorControl.IsValid = false;
                    }

                    // Example: if GetMappings returns any non-empty collection, the page stays on
                    // index 1 and the root mapping wizard is bound. Otherwise the mapping pages
                    // are skipped and the confirmation page (3) opens directly.
                    if (this.HasMappings)
                    {
                        var mappingsWizard = this.GetMappingsWizard();
                        BindMappingWizard(mappingsWizard);
                    }
                    else
                    {
                        WizardForm.ActivePageIndex = 3;
                    }
                }
                this.previousActivePageIndex = WizardForm.ActivePageIndex;
            }
        }

        /// <summary>
        /// Runs the import from the confirmation page. A fresh definition is built from the stored
        /// file path and import type. Mappings from pages 1 and 2 are attached only if the package
        /// has any, and page 4 then shows success or failure.
        /// </summary>
        protected void WizardButtonImport_OnClick(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                this.previousActivePageIndex = WizardForm.ActivePageIndex;
                var fileUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                var actionStatus = WizardForm.WizardPages[4].FindControl<ActionStatus>("actionStatus");
                var rootMappingWizard = WizardForm.WizardPages[1].FindControl<PlanMappingsWizard>("rootMappingWizard");
                var planMappingsWizard = WizardForm.WizardPages[2].FindControl<PlanMappingsWizard>("planMappingsWizard");

                // Nothing happens without a recorded upload path.
                if (this.ViewState["fileName"] != null)
                {
                    try
                    {
                        var customFormsFolder = Server.MapPath("~/Shared Resources");
                        var importType = (SolutionImportType)Enum.Parse(typeof(SolutionImportType), Request["importType"], true);
                        var fileName = this.ViewState["fileName"].ToString();

                        var service = this.GetService<ISolutionDeploymentService>();

                        var importDefinition = (SolutionImportDefinition)service.CreateImportDefinitions(fileName, customFormsFolder, importType);
                        MemberMappingCollection[] mappings = null;

                        if (this.HasMappings)
                        {
                            // The array holds the root wizard's mappings first and the plan
                            // wizard's second. Without mappings, null is passed to SetMappings.
                            mappings = new[] { rootMappingWizard.DataSource, planMappingsWizard.DataSource };
                        }

                        importDefinition.SetMappings(mappings);
                        // The log path and solution name are set before Import, so the result page
                        // has them even when Import throws.
                        actionStatus.ViewLogCommandArgument = importDefinition.LogFile;
                        actionStatus.ElementName = ((ISolutionDeploymentServiceInternal)service).GetSolutionNameFromPackage(fileName);
                        service.Import(importDefinition);

                        this.SuccessScreen();
                    }
                    catch (Exception exception)
                    {
                        // Walks to the innermost exception so the user sees the underlying cause
                        // rather than a wrapper's text.
                        while (exception.InnerException != null)
                        {
                            exception = exception.InnerException;
                        }

                        this.ErrorScreen(exception.Message);
                    }
                    finally
                    {
                        // Runs after both success and failure. The View Log link appears only when
                        // a log path was set and that file exists on disk.
                        actionStatus.ShowViewLogLink = !string.IsNullOrEmpty(actionStatus.ViewLogCommandArgument)
                            && new FileInfo(actionStatus.ViewLogCommandArgument).Exists;
                    }
                    // Moves to the result page (4) in both the success and error cases.
                    WizardForm.ActivePageIndex++;
                }
            }
        }

        /// <summary>
        /// Steps back one page, except from the confirmation page. Example: on page 3 with
        /// mappings, Back goes to page 2. With none it goes to page 0, because pages 1 and 2 were
        /// skipped going forward.
        /// </summary>
        protected void btnBack_OnClick(object sender, EventArgs e)
        {
            this.previousActivePageIndex = WizardForm.ActivePageIndex;

            switch (this.previousActivePageIndex)
            {
                case 3:
                    if (this.HasMappings)
                    {
                        WizardForm.ActivePageIndex--;
                    }
                    else
                    {
                        WizardForm.ActivePageIndex = 0;
                    }
                    break;
                default:
                    WizardForm.ActivePageIndex--;
                    break;
            }
        }

        /// <summary>
        /// A plain forward move. It records the page being left first, so
        /// WizardForm_ActivePageChanged can save that page's mappings.
        /// </summary>
        protected void btnNext_OnClick(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                this.previousActivePageIndex = WizardForm.ActivePageIndex;
                WizardForm.ActivePageIndex++;
            }
        }

        /// <summary>
        /// On a page change, first saves the mappings on the page just left (1 or 2), then prepares
        /// and binds the mapping page now shown.
        /// </summary>
        protected void WizardForm_ActivePageChanged(object sender, EventArgs e)
        {
            this.SaveMappings();

            var mappingsWizard = this.GetMappingsWizard();

            // Going from root mappings (1) to plan mappings (2), the first root mapping's target
            // is checked. If it is a GroupInfo, its id and path become the plan wizard's parent
            // group. A null data source, an empty list or a non-group target leaves the parent
            // unset.
            if (this.previousActivePageIndex == 1 && WizardForm.ActivePageIndex == 2)
            {
                var rootMappingWizard = GetPreviousMappingsWizard();

                if (rootMappingWizard.DataSource != null)
                {
                    var context = rootMappingWizard.DataSource.FirstOrDefault();
                    if (context != null)
                    {
                        var group = context.TargetMemberInfo as GroupInfo;
                        if (group != null)
                        {
                            mappingsWizard.ParentGroupId = group.Id;
                            mappingsWizard.ParentGroupPath = group.Path;
                        }
                    }

                }
            }

            // Binding needs the uploaded file path, because BindMappingWizard may build a
            // definition from it. Pages other than 1 and 2 are never bound here.
            if (this.ViewState["fileName"] != null)
            {
                if (WizardForm.ActivePageIndex == 1 || WizardForm.ActivePageIndex == 2)
                {
                    this.BindMappingWizard(mappingsWizard);
                }
            }
        }

        /// <summary>
        /// Streams a log file to the browser as a download. The path comes from the clicked
        /// button's CommandArgument. If no file exists there, the click does nothing and the page
        /// renders as usual.
        /// </summary>
        protected void lbtnDownloadLog_Click(object sender, EventArgs e)
        {
            byte[] fileContent;
            var contentType = "application/octet-stream";
            var file = new FileInfo(((WizardButton)sender).CommandArgument);

            if (file.Exists)
            {
                fileContent = File.ReadAllBytes(file.FullName);

                // The file name is URL-path-encoded so spaces and other characters survive inside
                // the header.
                var contentDispositionHeaderValue = string.Format("attachment;filename={0}", HttpUtility.UrlPathEncode(file.Name));

                Response.ClearHeaders();
                Response.ClearContent();
                Response.ContentType = contentType;
                Response.AddHeader("content-disposition", contentDispositionHeaderValue);
                Response.BinaryWrite(fileContent);
                // Response.End stops the rest of the page lifecycle, so only the file bytes are
                // sent.
                Response.End();
            }
        }

        /// <summary>
        /// Asks the service for a new definition on every call, using the stored upload path, the
        /// Shared Resources folder and the request's import type. It throws if no file path is in
        /// view state yet.
        /// </summary>
        private SolutionImportDefinition GetImportDefinition()
        {
            var customFormsFolder = Server.MapPath("~/Shared Resources");
            var importType = (SolutionImportType)Enum.Parse(typeof(SolutionImportType), Request["importType"], true);
            var fileName = this.ViewState["fileName"].ToString();

            var service = this.GetService<ISolutionDeploymentService>();
            return (SolutionImportDefinition)service.CreateImportDefinitions(fileName, customFormsFolder, importType);
        }
        /// <summary>
        /// A wizard with no data source yet is given a fresh definition; one that already holds
        /// mappings keeps them across page moves. A null wizard, as returned for pages other than 1
        /// and 2, is ignored.
        /// </summary>
        private void BindMappingWizard(PlanMappingsWizard mappingsWizard)
        {
            if (mappingsWizard != null)
            {
                if (mappingsWizard.DataSource == null)
                {
                    mappingsWizard.Definition = this.GetImportDefinition();
                }

                mappingsWizard.DataBind();
            }
        }

        /// <summary>
        /// Returns the mapping wizard on the active page: the root wizard for page 1, the plan
        /// wizard for page 2, and null otherwise.
        /// </summary>
        private PlanMappingsWizard GetMappingsWizard()
        {
            PlanMappingsWizard mappingsWizard = null;
            switch (WizardForm.ActivePageIndex)
            {
                case 1:
                    mappingsWizard = WizardForm.WizardPages[WizardForm.ActivePageIndex].FindControl<PlanMappingsWizard>("rootMappingWizard");
                    break;
                case 2:
                    mappingsWizard = WizardForm.WizardPages[WizardForm.ActivePageIndex].FindControl<PlanMappingsWizard>("planMappingsWizard");
                    break;
                default:
                    break;
            }
            return mappingsWizard;
        }

        /// <summary>
        /// Same lookup as GetMappingsWizard, but for the page recorded in previousActivePageIndex.
        /// </summary>
        private PlanMappingsWizard GetPreviousMappingsWizard()
        {
            PlanMappingsWizard mappingsWizard = null;
            switch (this.previousActivePageIndex)
            {
                case 1:
                    mappingsWizard = WizardForm.WizardPages[this.previousActivePageIndex].FindControl<PlanMappingsWizard>("rootMappingWizard");
                    break;
                case 2:
                    mappingsWizard = WizardForm.WizardPages[this.previousActivePageIndex].FindControl<PlanMappingsWizard>("planMappingsWizard");
                    break;
                default:
                    break;
            }
            return mappingsWizard;
        }

        /// <summary>
        /// Saves the mapping wizard of the page being left. Leaving any page other than 1 or 2
        /// saves nothing.
        /// </summary>
        private void SaveMappings()
        {
            var mappingsWizard = GetPreviousMappingsWizard();

            switch (this.previousActivePageIndex)
            {
                case 1:
                case 2:
                    if (mappingsWizard != null)
                    {
                        mappingsWizard.Save();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the success state on page 4 and hides its Back button, so no way back to the
        /// confirmation page is offered after a completed import.
        /// </summary>
        private void SuccessScreen()
        {
            var actionStatus = WizardForm.WizardPages[4].FindControl<ActionStatus>("actionStatus");
            WizardForm.WizardPages[4].Title = "Solution Import - Confirmation";
            actionStatus.DisplaySuccess();
            WizardForm.WizardPages[4].FindControl<Button>("btnBack").Visible = false;
        }

        /// <summary>
        /// Shows the failure text on page 4. Unlike SuccessScreen, it leaves the Back button's
        /// visibility unchanged.
        /// </summary>
        private void ErrorScreen(string msg)
        {
            var actionStatus = WizardForm.WizardPages[4].FindControl<ActionStatus>("actionStatus");
            WizardForm.WizardPages[4].Title = "Solution Import - Error";
            actionStatus.DisplayFailure(msg);
        }

        /// <summary>
        /// Resets page 4 to its pre-import look, with the status hidden and Back shown.
        /// </summary>
        public void ImportScreen()
        {
            WizardForm.WizardPages[4].FindControl<ActionStatus>("actionStatus").Visible = false;
            WizardForm.WizardPages[4].FindControl<Button>("btnBack").Visible = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (WizardForm.ActivePageIndex == 0)
            {
                var fileUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                this.RegisterControlOnClient(fileUpload);
            }

            // On the confirmation page, the Validate button opens a separate validation page in a
            // centred, resizable 800×600 window. The stored package path is encrypted, then
            // URL-encoded into the query string along with the import type. This needs a file path
            // already in view state.
            if (WizardForm.ActivePageIndex == 3)
            {
                var btnValidate = WizardForm.WizardPages[3].FindControl<WizardButton>("btnValidate");

                var options = new OpenWindowOptions(this)
                {
                    Url = string.Format("~/Web/UI/Deployment/SolutionDeploymentPackageValidation.aspx?packagePath={0}&importType={1}",
                                        Cryptography.Encrypt(this.ViewState["fileName"].ToString()).UrlEncode(),
                                        Request["importType"].UrlEncode()),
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

                btnValidate.OnClientClick = ScriptManager.GetCurrent(Page).GetOpenWindowReference(options);
            }
        }

        /// <summary>
        /// Server check for the upload page, and the step that actually advances from page 0. On
        /// any other page it always passes.
        /// </summary>
        protected void cvalAttachment_ServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;
            if (WizardForm.ActivePageIndex == 0)
            {
                var fileupload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                var customValidatorControl = WizardForm.WizardPages[0].FindControl<CustomValidator>("cvalAttachment");

                // Exactly one non-null uploaded file is required; otherwise the NoFileChosen
                // message is shown.
                if (fileupload.UploadedFiles.Count == 1 && fileupload.UploadedFiles[0] != null)
                {
                    try
                    {
                        var file = fileupload.UploadedFiles[0];
                        // The extension check ignores case, so "PACKAGE.ZIP" passes. Any other
                        // extension gives the OnlyZipAllowed message.
                        if (file.FileName.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var fileName = Path.Combine(this.Server.MapPath(fileupload.TargetFolder), file.GetName());
                            var fileSize = Convert.ToInt32(file.ContentLength);

                            // Unlike the other parses of importType on this page, this one is
                            // case-sensitive.
                            var importType = (SolutionImportType)Enum.Parse(typeof(SolutionImportType), Request["importType"]);
                            var solutionId = Guid.Empty;

                            // Without a solutionId in the request, Guid.Empty is passed to the
                            // service. A malformed id throws and is reported through the catch
                            // below.
                            if (Request["solutionId"] != null)
                                solutionId = new Guid(Request["solutionId"]);

                            var service = this.GetService<ISolutionDeploymentService>();

                            // The service decides whether the package fits this import type and
                            // solution. If it does not, the ShouldBeImportedIntoExistingSolution
                            // message is shown.
                            if (service.ValidateImportedPackage(fileName, solutionId, importType))
                            {
                                // An empty file is still rejected after the package check, and the
                                // page index is then not advanced.
                                if (fileSize == 0)
                                {
                                    customValidatorControl.ErrorMessage = DesignRs.SpecifiedFileEmpty;
                                    args.IsValid = false;
                                }
                                else
                                {
                                    // A valid, non-empty package moves the wizard to page 1 here;
                                    // OnNextClick then decides whether to stay there.
                                    WizardForm.ActivePageIndex++;
                                }
                            }
                            else
                            {
                                args.IsValid = false;
                                customValidatorControl.ErrorMessage = DesignRs.ShouldBeImportedIntoExistingSolution;
                            }

                        }
                        else
                        {
                            args.IsValid = false;
                            customValidatorControl.ErrorMessage = DesignRs.OnlyZipAllowed;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the checks or the service becomes the validator's
                        // message.
                        args.IsValid = false;
                        customValidatorControl.ErrorMessage = ex.Message;
                    }
                }
                else
                {
                    args.IsValid = false;
                    customValidatorControl.ErrorMessage = DesignRs.NoFileChosen;
                }
            }
        }

        /// <summary>
        /// True only when the service returns at least one collection that is non-null and not
        /// empty. Example: [null, empty] gives false, while [empty, 2 items] gives true. A null
        /// result also gives false.
        /// </summary>
        private bool CheckIfHasMappings(SolutionImportDefinition definition)
        {
            var service = this.GetService<ISolutionDeploymentService>();
            var mappings = service.GetMappings(definition);
            if (mappings != null)
            {
                var anyMappings = mappings.Any(m => m != null && m.Count > 0);

                if (anyMappings)
                {
                    return true;
                }
            }

            return false;
        }
    }
}

/*
 * Runs a four-page wizard that imports or restores a dashboard suite from an uploaded zip package.
 * On page 0, cvalAttachment_ServerValidate checks for a single .zip that the deployment service
 * accepts. OnNextClick then keeps the package's server path in view state and fills the element
 * tree on page 1, from which a validation window can be opened. The import button on page 2 turns
 * the checked tree nodes into import definition XML, runs the import through
 * IDataStreamDeploymentService and moves to page 3, which SuccessScreen or ErrorScreen fills. The
 * request's importType and dataStreamId parameters drive the messages, client script and service
 * calls throughout.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Deployment.Analytics;
using SelleZo.Sequence.Deployment.ComponentModel;
using SelleZo.Sequence.Design.Repository;
using SelleZo.Sequence.Design.Web.UI.WebControls;

using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public class ImportDataStreamPackage : DataStreamDeploymentPage
    {
        /// <summary>
        /// Not stored in view state, so it starts at zero on each request. OnNextClick reads it to
        /// decide whether to process the upload.
        /// </summary>
        private int previousActivePageIndex;

        protected UpdatePanel propertiesPanel;
        protected WizardForm WizardForm;

        private DataStreamImportDefinition importDefinition;
        /// <summary>
        /// Built on first read through GetImportDefinition and cached in the field for the rest of
        /// the request.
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

        protected override string GetPermissionViolationMessage()
        {
            // Parses importType ignoring case. Import and RestoreFrom each get their own message;
            // any other value returns null. A missing or unknown importType makes Enum.Parse
            // throw.
            switch ((DataStreamImportType)Enum.Parse(typeof(DataStreamImportType), Request["importType"], true))
            {
                case DataStreamImportType.Import:
                    return "You don't have sufficient permissions to import a dashboard suite.";
                case DataStreamImportType.RestoreFrom:
                    return "You don't have sufficient permissions to restore a dashboard suite.";
                default:                    
                    return null;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

			RegisterJavascriptVariables();

			// Limits the upload to one file input with multiple selection turned off. This matches
			// the later code, which only reads UploadedFiles[0].
			RadAsyncUpload rau = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
			rau.MaxFileInputsCount = 1;
			rau.InitialFileInputsCount = 1;
			rau.MultipleFileSelection = SelleZo.Rad.Web.UI.AsyncUpload.MultipleFileSelection.Disabled;
			RegisterControlsOnClient();
		}

        /// <summary>
        /// Writes the query values and resource strings that the client script reads into global
        /// JavaScript variables. The query values go through JavaScriptEncode; the resource strings
        /// are inserted as they are. Registering under a fixed key with the Page type means the
        /// block is emitted once per page.
        /// </summary>
        private void RegisterJavascriptVariables()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("<script type=\"text/javascript\">\n<!--\n\t");
            stringBuilder.AppendFormat("var dataStreamId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["dataStreamId"], false));
            stringBuilder.AppendFormat("var importType = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["importType"], false));
            stringBuilder.AppendFormat("var notAZipFileErrorMesage = \"{0}\";\n", DesignRs.ExNotAZipFile);
            stringBuilder.AppendFormat("var specifiedFileEmpty = \"{0}\";\n", DesignRs.SpecifiedFileEmpty);
            stringBuilder.AppendFormat("var noFileChosen = \"{0}\";\n", DesignRs.NoFileChosen);
            stringBuilder.Append("//-->\n</script>\n");

            Page.ClientScript.RegisterClientScriptBlock(typeof(Page),
                "RegisterJavascriptVariables",
                stringBuilder.ToString());
        }

		private void RegisterControlsOnClient()
		{
			// The import, back and cancel buttons live on page 2. Registering them with the script
			// manager on the client makes them available to client script.
			WizardButton wizardButtonImport = WizardForm.WizardPages[2].FindControl<WizardButton>("WizardButtonImport");
			WizardButton wizardButtonBack = WizardForm.WizardPages[2].FindControl<WizardButton>("btnBack");
			WizardButton wizardButtonCancel = WizardForm.WizardPages[2].FindControl<WizardButton>("btnCancel");
			
			ScriptManager.GetCurrent(this).RegisterControlOnClient(wizardButtonImport);
			ScriptManager.GetCurrent(this).RegisterControlOnClient(wizardButtonBack);
			ScriptManager.GetCurrent(this).RegisterControlOnClient(wizardButtonCancel);
		}

        protected void OnNextClick(object sender, EventArgs e)
        {
            if (this.IsValid)
            {
                // The upload is processed only when the recorded previous page is 0.
                if (previousActivePageIndex == 0)
                {
                    RadAsyncUpload rauPackageUploadControl = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                    CustomValidator cvalAttachment = WizardForm.WizardPages[0].FindControl<CustomValidator>("cvalAttachment");
                    Label lblMessage = WizardForm.WizardPages[0].FindControl<Label>("lblMessage");
                    DataStreamObjectsTreeCtrl importElementsTree = WizardForm.WizardPages[1].FindControl<DataStreamObjectsTreeCtrl>("importElementsTree");

                    try
                    {
                        // The saved path is the upload control's target folder mapped to disk,
                        // combined with the uploaded file's name.
                        UploadedFile uploadedFile = rauPackageUploadControl.UploadedFiles[0];
                        string savedPath = Path.Combine(this.Server.MapPath(rauPackageUploadControl.TargetFolder), uploadedFile.GetName());

                        // Stored for later postbacks: the import handler, the validation window
                        // URL in OnPreRender and GetImportDefinition all read this key.
                        this.ViewState["fileName"] = savedPath;
                        importElementsTree.BindTreeView(savedPath);
                    }
                    catch (Exception ex)
                    {
                        // A failure while reading the upload or binding the tree is reported
                        // through the attachment validator. The page still moves to 1 below.
                        cvalAttachment.ErrorMessage = ex.Message;
                        cvalAttachment.IsValid = false;
                    }

                    WizardForm.ActivePageIndex = 1;
                }

                // Records the page the wizard is now on.
                previousActivePageIndex = WizardForm.ActivePageIndex;
            }
        }

        protected void WizardButtonImport_OnClick(object sender, EventArgs e)
        {
            if (this.IsValid)
            {
                previousActivePageIndex = WizardForm.ActivePageIndex;

                RadAsyncUpload rauPackageUploadControl = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                DataStreamObjectsTreeCtrl importElementsTree = WizardForm.WizardPages[1].FindControl<DataStreamObjectsTreeCtrl>("importElementsTree");
                ActionStatus actionStatus = WizardForm.WizardPages[3].FindControl<ActionStatus>("actionStatus");
                
                // Does nothing unless at least one tree node is checked and a package path was
                // stored on an earlier postback.
                if (importElementsTree.CheckedNodes.Count > 0 && this.ViewState["fileName"] != null)
                {
                    try
                    {
                        // The repository path passed to the service is the application's "Shared
                        // Resources" folder, mapped to disk.
                        string repositoryPath = this.Server.MapPath("~/Shared Resources");

                        DataStreamImportType dataStreamImportType = (DataStreamImportType)Enum.Parse(typeof(DataStreamImportType), Request["importType"], true);

                        XmlDocument importDefinitionXmlDocument = importElementsTree.GetImportXml();
                        string path = this.ViewState["fileName"].ToString();

                        var deploymentService = this.GetService<IDataStreamDeploymentService>();
                        // The service builds the definition from the tree's XML, the package path,
                        // the repository path and the parsed import type. The cast requires the
                        // result to be a DataStreamImportDefinition.
                        DataStreamImportDefinition importDefinition = (DataStreamImportDefinition)deploymentService.CreateImportDefinitions(importDefinitionXmlDocument.OuterXml,
                                                                                                                                             path,
                                                                                                                                             repositoryPath,
                                                                                                                                             dataStreamImportType);

                        // The log path is set before Import runs, so the finally block can offer
                        // the log even when the import throws.
                        actionStatus.ViewLogCommandArgument = importDefinition.LogFile;
                        // This cast, like the one after Import, requires the service to also
                        // implement IDataStreamDeploymentServiceInternal.
                        actionStatus.ElementName = ((IDataStreamDeploymentServiceInternal)deploymentService).GetDataStreamNameFromPackage(path);

                        deploymentService.Import(importDefinition);
                        SuccessScreen(((IDataStreamDeploymentServiceInternal)deploymentService).ImportedDataStreamId);
                    }
                    catch (Exception ex)
                    {
                        // Report message from inner exceptions
                        while (ex.InnerException != null)
                        {
                            ex = ex.InnerException;
                        }
                        ErrorScreen(ex.Message);
                    }
                    finally
                    {
                        // The view-log link is shown only when a log path was set and that file
                        // exists on disk, whether the import succeeded or failed.
                        FileInfo logFile = string.IsNullOrEmpty(actionStatus.ViewLogCommandArgument) ? null : new FileInfo(actionStatus.ViewLogCommandArgument);
                        actionStatus.ShowViewLogLink = logFile != null && logFile.Exists;
                    }

                    // Moves from page 2 to the result page in both the success and the error case.
                    WizardForm.ActivePageIndex++;
                }
            }
        }

		/// <summary>
		/// Back performs no validity check, so it works even when the current page has invalid
		/// input.
		/// </summary>
		protected void btnBack_OnClick(object sender, EventArgs e)
		{			
			previousActivePageIndex = WizardForm.ActivePageIndex;
			WizardForm.ActivePageIndex--;
		}

		protected void btnNext_OnClick(object sender, EventArgs e)
		{
			if (this.IsValid)
			{	
				previousActivePageIndex = WizardForm.ActivePageIndex;
				WizardForm.ActivePageIndex++;
			}
		}
		
		protected void lbtnDownloadLog_Click(object sender, EventArgs e)
		{
			// The sender's CommandArgument carries the log file path, the same value placed in
			// ViewLogCommandArgument.
			var lbtnViewLog = (WizardButton)sender;
			byte[] contents;
			string contentType = "application/octet-stream";
			var logFile = new FileInfo(lbtnViewLog.CommandArgument);

			// When the file is missing, nothing is written and the page renders normally.
			if (logFile.Exists)
			{
				contents = File.ReadAllBytes(logFile.FullName);
				string contentDispositionFileName = string.Format("attachment;filename={0}", System.Web.HttpUtility.UrlPathEncode(logFile.Name));
				// Headers and content are cleared first, so that only the file bytes reach the
				// client, sent as an attachment with a URL-encoded file name. Response.End then
				// stops the rest of the page processing.
				Response.ClearHeaders();
				Response.ClearContent();
				Response.ContentType = contentType;
				Response.AddHeader("content-disposition", contentDispositionFileName);
				Response.BinaryWrite(contents);
				Response.End();
			}
		}

        /// <summary>
        /// Repeats the definition steps of the import handler without running the import.
        /// ViewState["fileName"] must already be set, or the ToString call throws.
        /// </summary>
        private DataStreamImportDefinition GetImportDefinition()
        {
            DataStreamObjectsTreeCtrl importElementsTree = WizardForm.WizardPages[1].FindControl<DataStreamObjectsTreeCtrl>("importElementsTree");
            string repositoryPath = this.Server.MapPath("~/Shared Resources");

            DataStreamImportType dataStreamImportType = (DataStreamImportType)Enum.Parse(typeof(DataStreamImportType), Request["importType"], true);

            XmlDocument importDefinitionXmlDocument = importElementsTree.GetImportXml();

            var deploymentService = this.GetService<IDataStreamDeploymentService>();
            return (DataStreamImportDefinition)deploymentService.CreateImportDefinitions(importDefinitionXmlDocument.OuterXml,
                                                                                         ViewState["fileName"].ToString(),
                                                                                         repositoryPath,
                                                                                         dataStreamImportType);
        }

        /// <summary>
        /// The Finish button calls the client function onImportingDashboardSuiteCompleted. The open
        /// button opens the analytics page for the new data stream id in an 800x600 window and
        /// returns false, so it causes no postback.
        /// </summary>
        private void SuccessScreen(Guid dataStreamId)
        {
            ActionStatus actionStatus = WizardForm.WizardPages[3].FindControl<ActionStatus>("actionStatus");
            WizardForm.WizardPages[3].Title = "Dashboard Suite Import - Confirmation";
            Button btnOpenDashboardSuite = WizardForm.WizardPages[3].FindControl<Button>("btnOpenDashboardSuite");
            Button wizardButtonFinish = WizardForm.WizardPages[3].FindControl<Button>("WizardButtonFinish");
            wizardButtonFinish.OnClientClick = "onImportingDashboardSuiteCompleted();";

            btnOpenDashboardSuite.Width = Unit.Pixel(160);
            btnOpenDashboardSuite.OnClientClick = string.Format("openWizardWindow('{0}Web/UI/Analytics/Default.aspx?dataStreamId={1}', 800, 600); return false;", this.ResolveUrl("~"), dataStreamId);

            actionStatus.DisplaySuccess();
            WizardForm.WizardPages[3].FindControl<Button>("btnBack").Visible = false;
            // The open button is hidden when the service returned an empty id.
            btnOpenDashboardSuite.Visible = dataStreamId != Guid.Empty;
        }

        /// <summary>
        /// Sets the error title, shows the failure message and hides the open button. Unlike
        /// SuccessScreen, it leaves the Back button's visibility as it is.
        /// </summary>
        private void ErrorScreen(string msg)
        {
            ActionStatus actionStatus = WizardForm.WizardPages[3].FindControl<ActionStatus>("actionStatus");
            WizardForm.WizardPages[3].Title = "Dashboard Suite Import - Error";
            actionStatus.DisplayFailure(msg);
            Button btnOpenDashboardSuite = WizardForm.WizardPages[3].FindControl<Button>("btnOpenDashboardSuite");
            btnOpenDashboardSuite.Visible = false;
        }

        /// <summary>
        /// Hides the status control on page 3 and shows its Back button.
        /// </summary>
        public void ImportScreen()
        {
            ActionStatus actionStatus = WizardForm.WizardPages[3].FindControl<ActionStatus>("actionStatus");
            actionStatus.Visible = false;
            WizardForm.WizardPages[3].FindControl<Button>("btnBack").Visible = true;
        }

        protected override void OnPreRender(EventArgs e) 
        {
            base.OnPreRender(e);

            // On page 0 the upload control is registered on the client.
            if (WizardForm.ActivePageIndex == 0)
            {
                var uploadForm = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                this.RegisterControlOnClient(uploadForm);
            }

            // On page 1 the validate button is made to open the validation page in a popup window.
            // The package path is encrypted and then URL-encoded, so the server path does not
            // appear in plain text. This requires ViewState["fileName"] to be set before page 1
            // renders.
            if (WizardForm.ActivePageIndex == 1)
            {
                WizardButton _wizButton = WizardForm.WizardPages[1].FindControl<WizardButton>("btnValidate");
                OpenWindowOptions _openWindowOptions = new OpenWindowOptions(this);
                _openWindowOptions.Url = String.Format("~/Web/UI/Deployment/DataStreamDeploymentPackageValidation.aspx?packagePath={0}&importType={1}", 
                    AntiXss.UrlEncode(Cryptography.Encrypt(ViewState["fileName"].ToString())),
                    AntiXss.UrlEncode(Request["importType"]));
                    
                _openWindowOptions.Width = System.Web.UI.WebControls.Unit.Pixel(800);
                _openWindowOptions.Height = System.Web.UI.WebControls.Unit.Pixel(600);
                _openWindowOptions.Center = true;
                _openWindowOptions.ShowToolBar = false;
                _openWindowOptions.ShowLocation = false;
                _openWindowOptions.ShowDirectories = false;
                _openWindowOptions.ShowStatusBar = false;
                _openWindowOptions.Scrollable = true;
                _openWindowOptions.Resizable = true;
                _openWindowOptions.CopyHistory = false;
                _wizButton.OnClientClick = ScriptManager.GetCurrent(this).GetOpenWindowReference(_openWindowOptions);
            }
        }

        protected void cvalAttachment_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // Starts as valid, and only page 0 is checked, so the validator passes on every other
            // page.
            args.IsValid = true;

            if (WizardForm.ActivePageIndex == 0)
            {
                RadAsyncUpload rauPackageUploadControl = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                CustomValidator cvalAttachment = WizardForm.WizardPages[0].FindControl<CustomValidator>("cvalAttachment");

                // Requires exactly one non-null uploaded file; otherwise the no-file message is
                // shown.
                if (rauPackageUploadControl.UploadedFiles.Count==1 && rauPackageUploadControl.UploadedFiles[0] != null)
                {
                    try
                    {
                        UploadedFile uploadedFile = rauPackageUploadControl.UploadedFiles[0];
                        // The .zip extension is compared ignoring case. Any other extension gets
                        // the zip-only message.
                        if (uploadedFile.FileName.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
                        {
                            string savedPath = Path.Combine(
                                this.Server.MapPath(rauPackageUploadControl.TargetFolder),
                                uploadedFile.GetName());
                            
                            int fileLength = Convert.ToInt32(uploadedFile.ContentLength);
                            // Unlike the other handlers, importType is parsed here with
                            // case-sensitive matching.
                            DataStreamImportType dataStreamImportType = (DataStreamImportType)Enum.Parse(typeof(DataStreamImportType), Request["importType"]);
                            Guid dataStreamId = Guid.Empty;
                            // With no dataStreamId in the request, the service receives
                            // Guid.Empty. A malformed id makes the Guid constructor throw, and the
                            // catch below reports that message.
                            if (Request["dataStreamId"] != null)
	                        {
                                dataStreamId = new Guid(Request["dataStreamId"]);
	                        }

                            // The service decides whether the package can be imported for this id
                            // and import type. A rejected package gets the
                            // should-be-imported-into-existing message.
                            if (this.GetService<IDataStreamDeploymentService>().ValidateImportedPackage(savedPath, dataStreamId, dataStreamImportType))
                            {                                
                                // A zero-length upload is marked invalid with the empty-file
                                // message.
                                if (fileLength == 0)
                                {
                                    cvalAttachment.ErrorMessage = DesignRs.SpecifiedFileEmpty;
                                    args.IsValid = false;
                                }
                                
                                WizardForm.ActivePageIndex++;                               
                            }
                            else
                            {
                                args.IsValid = false;
                                cvalAttachment.ErrorMessage = DesignRs.ShouldBeImportedIntoExistingDataStream;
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
    }
}

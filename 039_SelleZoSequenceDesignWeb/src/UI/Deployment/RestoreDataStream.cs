/*
 * Runs a wizard that imports or restores a data stream from an uploaded zip package. On page 0 the
 * single upload is checked by cvalAttachment_ServerValidate for a zip extension, acceptance by the
 * deployment service and a non-zero size. OnNextClick then stores the package path in ViewState
 * and loads the package tree on page 1. From page 1, OnPreRender wires a separate validation
 * window from that stored path. The import button on page 2 builds an import definition from the
 * tree's XML, runs the import and reports success or the innermost error on page 3. The importType
 * and dataStreamId query values drive the permission message, the validation rules and the page
 * titles.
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
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Extensions;
using Cryptography = SelleZo.Sequence.Security.Cryptography;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	/// <summary>
	/// Gère l'interface de rsauvegarde du flux de données
	/// </summary>
	public class RestoreDataStream : DataStreamDeploymentPage
	{
        /// <summary>
        /// A plain instance field, so it starts at 0 on every request unless a handler earlier in
        /// the same request sets it.
        /// </summary>
        private int previousActivePageIndex;
        /// <summary>
        /// Cache behind ImportDefinition, so the definition is built at most once per page
        /// instance.
        /// </summary>
        private DataStreamImportDefinition importDefinition = null;

        protected UpdatePanel propertiesPanel;
		protected WizardForm WizardForm;

        private DataStreamImportDefinition ImportDefinition
        {
            get
            {
                if (importDefinition == null)
                {
                    // Building the definition needs the tree's import XML and the file path in
                    // ViewState["fileName"].
                    importDefinition = GetImportDefinition();
                }

                return importDefinition;
            }
        }

        protected override string GetPermissionViolationMessage()
        {
            // The importType query value is parsed ignoring case. A missing or unknown name makes
            // Enum.Parse throw, and enum values other than Import and RestoreFrom give a null
            // message.
            var importType =
                (DataStreamImportType) Enum.Parse(typeof (DataStreamImportType), Request["importType"], true);
            switch (importType)
            {
                case DataStreamImportType.Import:
                    return "You don't have sufficient permissions to import a dashboard suite.";
                case DataStreamImportType.RestoreFrom:
                    return "You don't have sufficient permissions to restore a dashboard suite.";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Triggered when the page loads.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

            // Client scripts read the page's query values and messages from these globals.
            RegisterJavascriptVariables();            
            RadAsyncUpload rauPackageUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");

            // These settings limit the control to one file, which matches the Count == 1 check in
            // cvalAttachment_ServerValidate.
            rauPackageUpload.MaxFileInputsCount = 1;
            rauPackageUpload.InitialFileInputsCount = 1;
            rauPackageUpload.MultipleFileSelection = Rad.Web.UI.AsyncUpload.MultipleFileSelection.Disabled;

            RegisterControlsOnClient();
		}

        private void RegisterJavascriptVariables()
        {
            StringBuilder jsBuilder = new StringBuilder();

            jsBuilder.Append("<script type=\"text/javascript\">\n<!--\n\t");
            // The query values are encoded and written between the double quotes that the format
            // strings supply.
            jsBuilder.AppendFormat("var dataStreamId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["dataStreamId"], false));
            jsBuilder.AppendFormat("var importType = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["importType"], false));
            jsBuilder.AppendFormat("var notAZipFileErrorMesage = \"{0}\";\n", DesignRs.ExNotAZipFile);
            jsBuilder.AppendFormat("var specifiedFileEmpty = \"{0}\";\n", DesignRs.SpecifiedFileEmpty);
            jsBuilder.AppendFormat("var noFileChosen = \"{0}\";\n", DesignRs.NoFileChosen);
            jsBuilder.Append("//-->\n</script>\n");

            // Registered under the Page type with a fixed key, so the block is emitted only once
            // per request.
            ClientScript.RegisterClientScriptBlock(typeof(Page), "RegisterJavascriptVariables", jsBuilder.ToString());
        }

        private void RegisterControlsOnClient()
        {
            // The import, back and cancel buttons live on page 2 and are registered with the
            // script manager on every load.
            WizardButton wizardButtonImport = WizardForm.WizardPages[2].FindControl<WizardButton>("WizardButtonImport");
            WizardButton btnBack = WizardForm.WizardPages[2].FindControl<WizardButton>("btnBack");
            WizardButton btnCancel = WizardForm.WizardPages[2].FindControl<WizardButton>("btnCancel");

            ScriptManager.GetCurrent(this).RegisterControlOnClient(wizardButtonImport);
            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnBack);
            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnCancel);            
        }

        protected void OnNextClick(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                // Runs the package step only when no other handler in this request has already
                // recorded a different page.
                if (previousActivePageIndex == 0)
                {
                    RadAsyncUpload rauPackageUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                    CustomValidator cvalAttachment = WizardForm.WizardPages[0].FindControl<CustomValidator>("cvalAttachment");
                    DataStreamObjectsTreeCtrl importElementsTree = WizardForm.WizardPages[1].FindControl<DataStreamObjectsTreeCtrl>("importElementsTree");
                    Label lblMessage = WizardForm.WizardPages[0].FindControl<Label>("lblMessage");                    

                    try
                    {
                        // Indexing UploadedFiles[0] throws when nothing was uploaded, and the
                        // catch below reports that through the validator.
                        UploadedFile uploadedFile = rauPackageUpload.UploadedFiles[0];
                        string fileName = Path.Combine(Server.MapPath(rauPackageUpload.TargetFolder), uploadedFile.GetName());
                        // The full server path is kept in ViewState so that later postbacks (the
                        // validation window URL, the import, ImportDefinition) can find the
                        // package.
                        ViewState["fileName"] = fileName;
                        importElementsTree.BindTreeView(fileName);
                        
                    }
                    catch (Exception ex)
                    {
                        // Shows the exception text through the attachment validator instead of
                        // letting the error escape the page.
                        cvalAttachment.ErrorMessage = ex.Message;
                        cvalAttachment.IsValid = false;
                    }

                    // The index is assigned directly rather than incremented, so the wizard lands
                    // on page 1 even if the validator already advanced it during this postback.
                    WizardForm.ActivePageIndex = 1;
                }

                previousActivePageIndex = WizardForm.ActivePageIndex;
            }
		}

		/// <summary>
		/// Runs the import with the importType the query string gives, then moves to the result
		/// page. Nothing happens if no file was uploaded earlier.
		/// </summary>
		protected void WizardButtonImport_OnClick(object sender, EventArgs e)
		{
            if (Page.IsValid)
            {
                previousActivePageIndex = WizardForm.ActivePageIndex;
                RadAsyncUpload rauPackageUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                DataStreamObjectsTreeCtrl importElementsTree = WizardForm.WizardPages[1].FindControl<DataStreamObjectsTreeCtrl>("importElementsTree");
                ActionStatus actionStatus = WizardForm.WizardPages[3].FindControl<ActionStatus>("actionStatus");

                // Only a path stored by OnNextClick lets the import run.
                if (ViewState["fileName"] != null)
                {
                    try
                    {
                        string filesPath = Server.MapPath("~/Shared Resources");
                        // Built from the import XML and stored path, as in GetImportDefinition but
                        // without using its cache.
                        DataStreamImportType importType = (DataStreamImportType)Enum.Parse(typeof(DataStreamImportType), Request["importType"], true);
                        XmlDocument result = importElementsTree.GetImportXml();
                        string fileName = ViewState["fileName"].ToString();

                        var service = GetService<IDataStreamDeploymentService>();
                        DataStreamImportDefinition definition =
                            (DataStreamImportDefinition)service.CreateImportDefinitions(result.OuterXml, fileName, filesPath, importType);
                        // Stored before the import runs, so the log link can still be offered when
                        // the import throws.
                        actionStatus.ViewLogCommandArgument = definition.LogFile;
                        // The name comes from the package file and is shown by the status control.
                        actionStatus.ElementName = ((IDataStreamDeploymentServiceInternal)service).GetDataStreamNameFromPackage(fileName);                        
                        service.Import(definition);
                        // Read after Import returns; SuccessScreen hides the open button when this
                        // is Guid.Empty.
                        Guid dataStreamId = ((IDataStreamDeploymentServiceInternal)service).ImportedDataStreamId;
                        
                        SuccessScreen(dataStreamId);                        
                    }
                    catch (Exception ex)
                    {
                        Exception fatalError = ex;

                        // Walks to the innermost exception; for example, a wrapper around a
                        // wrapper around an IO error shows only the IO error's message.
                        while (fatalError.InnerException != null)
                        {
                            fatalError = fatalError.InnerException;
                        }

                        ErrorScreen(fatalError.Message);
                    }
                    finally
                    {
                        // Runs in both outcomes. The link shows only when a log path is set and
                        // that file exists; if the definition was never built, the argument keeps
                        // its earlier value.
                        actionStatus.ShowViewLogLink = !string.IsNullOrEmpty(actionStatus.ViewLogCommandArgument)
                            && new FileInfo(actionStatus.ViewLogCommandArgument).Exists;
                    }

                    // The import button sits on page 2, so this moves to page 3, where
                    // SuccessScreen or ErrorScreen has already filled the status.
                    WizardForm.ActivePageIndex++;
                }
            }
		}

        protected void btnBack_OnClick(object sender, EventArgs e)
        {
            previousActivePageIndex = WizardForm.ActivePageIndex;
            // Back steps one page without validation, recording the page it left.
            WizardForm.ActivePageIndex--;
        }
        
        protected void btnNext_OnClick(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                previousActivePageIndex = WizardForm.ActivePageIndex;
                // Advances only when all validators on the page passed.
                WizardForm.ActivePageIndex++;
            }
        }

        protected void lbtnDownloadLog_Click(object sender, EventArgs e)
        {
            byte[] fileContent;
            string contentType = "application/octet-stream";            
            // The log path travels as the clicked button's command argument; a missing file leaves
            // the response untouched.
            FileInfo file = new FileInfo(((WizardButton)sender).CommandArgument);

            if (file.Exists)
            {
                fileContent = File.ReadAllBytes(file.FullName);
                // URL-path encoding keeps spaces and special characters in the file name valid
                // inside the header.
                string headerValue = string.Format("attachment;filename={0}", HttpUtility.UrlPathEncode(file.Name));

                Response.ClearHeaders();
                Response.ClearContent();
                Response.ContentType = contentType;
                Response.AddHeader("content-disposition", headerValue);
                Response.BinaryWrite(fileContent);
                // Response.End stops the rest of the page from running, so only the file bytes are
                // sent.
                Response.End();
            }
        }

        private DataStreamImportDefinition GetImportDefinition()
        {
            DataStreamObjectsTreeCtrl importElementsTree = WizardForm.WizardPages[1].FindControl<DataStreamObjectsTreeCtrl>("importElementsTree");
            string filesPath = Server.MapPath("~/Shared Resources");
            // Parsed ignoring case, as in GetPermissionViolationMessage.
            DataStreamImportType importType = (DataStreamImportType) Enum.Parse(typeof(DataStreamImportType), Request["importType"], true);
            XmlDocument result = importElementsTree.GetImportXml();

            var service = GetService<IDataStreamDeploymentService>();
            // Reading ViewState["fileName"] with ToString requires OnNextClick to have stored the
            // package path first.
            return (DataStreamImportDefinition)service.CreateImportDefinitions(result.OuterXml, ViewState["fileName"].ToString(), filesPath, importType);
        }

        private void SuccessScreen(Guid dataStreamId)
        {
            ActionStatus actionStatus = WizardForm.WizardPages[3].FindControl<ActionStatus>("actionStatus");
            WizardForm.WizardPages[3].Title = "Dashboard Suite Import - Confirmation";
            Button btnOpenDataStream = WizardForm.WizardPages[3].FindControl<Button>("btnOpenDashboardSuite");

            btnOpenDataStream.Width = 160;
            // The client click opens the analytics page for the imported stream, with the
            // application root taken from ResolveUrl("~").
            btnOpenDataStream.OnClientClick = string.Format("openWizardWindow('{0}Web/UI/Analytics/Default.aspx?dataStreamId={1}', 800, 600); return false;", ResolveUrl("~"), dataStreamId);

            actionStatus.DisplaySuccess();
            WizardForm.WizardPages[3].FindControl<Button>("btnBack").Visible = false;            
            // An empty id means no stream id came back, so there is nothing to open.
            btnOpenDataStream.Visible = !(dataStreamId == Guid.Empty);
        }

        private void ErrorScreen(string msg)
        {
            var actionStatus = WizardForm.WizardPages[3].FindControl<ActionStatus>("actionStatus");
            WizardForm.WizardPages[3].Title = "Dashboard Suite Import - Error";
            actionStatus.DisplayFailure(msg);
            // On failure there is no stream to open, so the button is hidden.
            WizardForm.WizardPages[3].FindControl<Button>("btnOpenDashboardSuite").Visible = false;
        }

        /// <summary>
        /// Restores the form to its 'For import' state.
        /// </summary>
        public void ImportScreen()
        {
            // This touches the controls on page 2 and leaves page 3's status untouched.
            WizardForm.WizardPages[2].FindControl<ActionStatus>("actionStatus").Visible = false;
            WizardForm.WizardPages[2].FindControl<Button>("btnBack").Visible = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Only pages 0 and 1 need extra client wiring before rendering.
            switch (WizardForm.ActivePageIndex)
            {
                case 0:
                    {
                        RadAsyncUpload rauPackageUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                        this.RegisterControlOnClient(rauPackageUpload);
                        break;
                    }
                case 1:
                    {
                        WizardButton btnValidate = WizardForm.WizardPages[1].FindControl<WizardButton>("btnValidate");
                        OpenWindowOptions openWindowOptions = new OpenWindowOptions(this);
                        
                        // The package path is encrypted before being URL-encoded into the query
                        // string, so the validation window receives it only in encrypted form.
                        // ViewState["fileName"] must already exist whenever page 1 renders.
                        openWindowOptions.Url = string.Format("~/Web/UI/Deployment/DataStreamDeploymentPackageValidation.aspx?packagePath={0}&importType={1}&dataStreamId={2}",
                            AntiXss.UrlEncode(Cryptography.Encrypt((this.ViewState["fileName"]).ToString())),
                            AntiXss.UrlEncode(Request["importType"]),
                            AntiXss.UrlEncode(Request["dataStreamId"]));
                        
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

                        btnValidate.OnClientClick = ScriptManager.GetCurrent(Page).GetOpenWindowReference(openWindowOptions);
                        break;
                    }
            }
            
            
            // Titles are filled only on the first, non-async request. Each title is used as a
            // format string, so "Restore {0}" with a stream named Sales becomes "Restore Sales". A
            // missing or malformed dataStreamId makes the Guid constructor throw.
            if (!Page.IsPostBack && !Page.IsAsync)
            {
                IDataStreamDefinitionService service = GetService<IDataStreamDefinitionService>();                
                Guid dataStreamId = new Guid(Page.Request["dataStreamId"]);                
                global::SelleZo.Sequence.DataStreams.DataStream dataStream = service.GetDataStream(dataStreamId);

                foreach (WizardPage page in WizardForm.WizardPages)
                {
                    page.Title = string.Format(page.Title, dataStream.Name);
                }
            }
        }

        protected void cvalAttachment_ServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;

            // Checks run only on page 0; on any other page the validator always passes.
            if (WizardForm.ActivePageIndex == 0)
            {
                RadAsyncUpload rauPackageUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
                CustomValidator cvalAttachment = WizardForm.WizardPages[0].FindControl<CustomValidator>("cvalAttachment");
                
                if (rauPackageUpload.UploadedFiles.Count == 1 && rauPackageUpload.UploadedFiles[0] != null)
                {
                    try
                    {
                        UploadedFile uploadedFile = rauPackageUpload.UploadedFiles[0];

                        if (uploadedFile.FileName.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
                        {
                            string fileName = Path.Combine(Server.MapPath(rauPackageUpload.TargetFolder), uploadedFile.GetName());
                            // A length above int.MaxValue makes Convert.ToInt32 throw, and the
                            // catch below reports that as the validator message.
                            int fileSize = Convert.ToInt32(uploadedFile.ContentLength);
                            // Unlike the other parses on this page, this one is case-sensitive, so
                            // importType must match the enum name's casing here.
                            DataStreamImportType importType = (DataStreamImportType)Enum.Parse(typeof(DataStreamImportType), Request["importType"]);
                            Guid dataStreamId = Guid.Empty;

                            if (Request["dataStreamId"] != null)
                            {
                                dataStreamId = new Guid(Request["dataStreamId"]);
                            }

                            // The service check runs before the size check, so an empty package
                            // the service rejects gets the package message, not the empty-file
                            // message.
                            if (GetService<IDataStreamDeploymentService>().ValidateImportedPackage(fileName, dataStreamId, importType))
                            {
                                if (fileSize == 0)
                                {
                                    cvalAttachment.ErrorMessage = DesignRs.SpecifiedFileEmpty;
                                    args.IsValid = false;
                                }
                                else
                                {
                                    // A passing upload moves the wizard forward here; OnNextClick
                                    // later sets page 1 explicitly.
                                    WizardForm.ActivePageIndex++;
                                }
                            }
                            else
                            {
                                // The rejection message depends on the mode: a restore reports
                                // that the package has no data stream, and any other mode asks for
                                // import into an existing one.
                                if (importType == DataStreamImportType.RestoreFrom)
                                {
                                    args.IsValid = false;
                                    cvalAttachment.ErrorMessage = DesignRs.PackageDoesNotContainDataStream;
                                }
                                else
                                {
                                    args.IsValid = false;
                                    cvalAttachment.ErrorMessage = DesignRs.ShouldBeImportedIntoExistingDataStream;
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
                        args.IsValid = false;
                        cvalAttachment.ErrorMessage = ex.Message;
                    }
                }
                else
                {
                    args.IsValid = false;
                    // Reached when the upload list does not hold exactly one non-null file.
                    cvalAttachment.ErrorMessage = DesignRs.NoFileChosen;
                }
            }
        }
	}
}

/*
 * Drives a two-page wizard that packages a data stream into a new deployment version. Page 0 takes
 * a version name and comments, which are checked for file-name characters and for uniqueness.
 * btnExport then runs ExportDetalis, which builds an export definition, exports the data and
 * stores it as a version, before the wizard moves to page 1, where SuccessScreen or ErrorScreen
 * fills the ActionStatus control. The data stream id is read from the dataStreamId request value
 * at each step, and the new version's id is kept in ViewState so OnPreRender can pass it to the
 * version management window that Finish opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.IO;
using SelleZo.Sequence.DesignableComponents.WebUI.Calendars;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Deployment.Analytics;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.DataStreams;


namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public class CreateDataStreamPackage : DataStreamDeploymentPage
    {
        protected System.Web.UI.UpdatePanel propertiesPanel;
        protected WebControls.ValidationSummary PageValidationSummary;
        protected WizardForm WizardForm;
        protected WizardTemplatedPage wizardTemplatedPage;


        protected override string GetPermissionViolationMessage()
        {
            return "You don't have sufficient permissions to create a new package of a dashboard suite.";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            RegisterJavascriptVariables();            
            // Sends the exception message to the client as the async postback error text, so
            // failures in partial postbacks show the server's message.
            ScriptManager.GetCurrent(Page).AsyncPostBackError += new EventHandler<System.Web.UI.AsyncPostBackErrorEventArgs>(pageScriptManager_AsyncPostBackError);
        }

        private void pageScriptManager_AsyncPostBackError(object sender, System.Web.UI.AsyncPostBackErrorEventArgs e)
        {
            ScriptManager.GetCurrent(Page).AsyncPostBackErrorMessage = e.Exception.Message;
        }

        protected void btnExport_OnClick(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                try
                {
                    ExportDetalis();
                    SuccessScreen();
                }
                catch (Exception exception)
                {
                    // Unwraps to the innermost exception so the error screen shows the root
                    // cause's message rather than a wrapper's.
                    while (exception.InnerException != null) {
                        exception = exception.InnerException;
                    }
                    ErrorScreen(exception.Message);
                }

                // Advances to page 1 whether the export succeeded or failed, since both outcomes
                // are shown there; an invalid name leaves the wizard on page 0.
                WizardForm.ActivePageIndex++;
            }
        }

        protected void btnBack_OnClick(object sender, EventArgs e)
        {
            // Returns from the status page to page 0; btnBack is only visible after ErrorScreen.
            WizardForm.ActivePageIndex--;
        }


        protected void lbtnDownloadLog_Click(object sender, EventArgs e)
        {
            byte[] bytes;

            string contentType = "application/octet-stream";

            // The clicked button's CommandArgument holds a file path; if no file exists there,
            // nothing is written and the page renders normally.
            FileInfo file = new FileInfo(((WizardButton)sender).CommandArgument);

            if (file.Exists)
            {                
                bytes = File.ReadAllBytes(file.FullName);
                string contentDisposition = string.Format("attachment;filename={0}", HttpUtility.UrlPathEncode(file.Name));
                // Headers and content are cleared so the response holds only the file bytes, and
                // Response.End stops the rest of the page life cycle.
                Response.ClearHeaders();
                Response.ClearContent();
                Response.ContentType = contentType;
                Response.AddHeader("content-disposition", contentDisposition);
                Response.BinaryWrite(bytes);
                Response.End();
            }
        }

        protected void ExportDetalis()
        {
            // A missing or malformed dataStreamId makes the Guid constructor throw, which
            // btnExport_OnClick catches and reports on the error screen.
            Guid id = new Guid(Request["dataStreamId"]);

            IDataStreamDefinitionService ds = GetService<IDataStreamDefinitionService>();

            global::SelleZo.Sequence.DataStreams.DataStream dataStream = ds.GetDataStream(id);
            TextBox txtName = WizardForm.WizardPages[0].FindControl<TextBox>("txtName");
            TextBox txtComments = WizardForm.WizardPages[0].FindControl<TextBox>("txtComments");

            ActionStatus actionStatus = WizardForm.WizardPages[1].FindControl<ActionStatus>("actionStatus");
            
            // The version record is built before the export, stamped with the engine's current
            // time and the current user's id and display name; it is only stored if Export
            // succeeds.
            DataStreamDeploymentVersion version = new DataStreamDeploymentVersion(txtName.Text, id, dataStream.Name, txtComments.Text,
                                                                string.Empty, Engine.GetEngineTime(), CurrentUser.UserId, CurrentUser.CurrentUserInfo.DisplayName);

            // For a version named 1.0 the package becomes WF_<dataStreamId>_Ver_1.0.zip, so the
            // version name becomes part of a file name, and ValidateVersionName rejects characters
            // file names cannot hold.
            string packageName = string.Format("WF_{0}_Ver_{1}.zip", Request["dataStreamId"], txtName.Text);
            string execFolderPath = Server.MapPath("~/Shared Resources");

            IDataStreamDeploymentService dasbhoardSuiteDepService = GetService<IDataStreamDeploymentService>();
            DataStreamExportDefinition exportDef = (DataStreamExportDefinition)dasbhoardSuiteDepService.CreateExportDefinitions(packageName, execFolderPath, id);
            // The log path is recorded before exporting so the view-log link can point at it even
            // when Export throws.
            actionStatus.ViewLogCommandArgument = exportDef.LogFile;
            actionStatus.ElementName = dataStream.Name;
            try
            {
                byte[] exportData = dasbhoardSuiteDepService.Export(exportDef);
                dasbhoardSuiteDepService.AddDeploymentVersion(version, exportData, packageName);
                // Kept in ViewState so OnPreRender, on this and later postbacks, can add versionId
                // to the version management URL.
                ViewState["versionId"] = version.Id;
            }
            finally
            {
                // Runs on success and on failure alike: the view-log link is shown only if the log
                // file was actually written, and any exception still propagates to
                // btnExport_OnClick.
                FileInfo logFileInfo = new FileInfo(actionStatus.ViewLogCommandArgument);
                actionStatus.ShowViewLogLink = logFileInfo.Exists;
            }

        }

        /// <summary>
        /// Fails the name if it holds any character from Path.GetInvalidFileNameChars or a
        /// semicolon; for example "v1/2" and "v1;2" are both rejected, while "v1.2" passes.
        /// </summary>
        protected void ValidateVersionName(object source, ServerValidateEventArgs args)
        {
            IEnumerable<Char> invalidPathChars = Path.GetInvalidFileNameChars();
            args.IsValid = true;
            foreach (var charVal in invalidPathChars)
            {
                if (args.Value.Contains(charVal))
                {
                    args.IsValid = false;
                    break;
                }
            }

            // Avoid character ; in names, that cause problems in datastreams
            if (args.Value.Contains(';'))
            {
                args.IsValid = false;
            }

        }

        private void RegisterJavascriptVariables()
        {
            // The script block declaring the client-side dataStreamId variable is emitted only on
            // the first request, with the value JavaScript-encoded before it goes inside the
            // string literal.
            if (!IsPostBack)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
                sb.AppendFormat("var dataStreamId = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["dataStreamId"], false));
                sb.Append("//-->\n</script>\n");

                ScriptManager.RegisterClientScriptBlock(
                this,
                GetType(),
                "RegisterJavascriptVariables",
                sb.ToString(),
                false);

            }

            WizardButton btnContinue = WizardForm.WizardPages[0].FindControl<WizardButton>("btnExport");
            WizardButton btnCancel = WizardForm.WizardPages[0].FindControl<WizardButton>("WizardButtonCancel");

            ScriptManager.GetCurrent(Page).RegisterControlOnClient(btnContinue);
            ScriptManager.GetCurrent(Page).RegisterControlOnClient(btnCancel);
        }

        private void SuccessScreen()
        {
            ActionStatus actionStatus = WizardForm.WizardPages[1].FindControl<ActionStatus>("actionStatus");

            // Success hides btnBack, so the user can only finish from here; ErrorScreen shows it
            // again so the name can be changed and the export retried.
            WizardForm.WizardPages[1].Title = "Dashboard Suite Export - Confirmation";
            actionStatus.DisplaySuccess();
            WizardForm.WizardPages[1].FindControl<Button>("btnBack").Visible = false;
        }

        private void ErrorScreen(string msg)
        {
            ActionStatus actionStatus = WizardForm.WizardPages[1].FindControl<ActionStatus>("actionStatus");

            WizardForm.WizardPages[1].Title = "Dashboard Suite Export - Error";
            actionStatus.DisplayFailure(msg);
            WizardForm.WizardPages[1].FindControl<Button>("btnBack").Visible = true;
            
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);

            WizardButton btnFinish = WizardForm.WizardPages[1].FindControl<WizardButton>("WizardButtonFinish");
            // The dataStreamId is parsed on every render, so this throws whenever it is missing or
            // not a GUID.
            Guid id = new Guid(Request["dataStreamId"]);
            OpenWindowOptions options = new OpenWindowOptions(this);
            options.Url = string.Format("~/Web/UI/Deployment/DataStreamVersionManagement.aspx?dataStreamId={0}", 
                                            AntiXss.UrlEncode(Request["dataStreamId"]));
            options.Width = System.Web.UI.WebControls.Unit.Pixel(810);
            options.Height = System.Web.UI.WebControls.Unit.Pixel(600);
            options.Center = true;
            options.ShowToolBar = false;
            options.ShowLocation = false;
            options.ShowDirectories = false;
            options.ShowStatusBar = false;
            options.Scrollable = true;
            options.Resizable = true;
            options.CopyHistory = false;
            options.CancelPostBack = true;
            options.Name = "datastreamversionmanagement";

            // After a successful export the URL gains &versionId=<id>, so the window opened by
            // Finish receives the new version; before that it carries only the data stream id.
            if (ViewState["versionId"] != null)
            {
                options.Url += "&versionId=" + ViewState["versionId"];
            }

            // When the request carries a datastreamversionmanagement value, Finish calls the
            // client function rebindVersions instead of opening a new version management window.
            if (Request["datastreamversionmanagement"] != null)
            {
                btnFinish.OnClientClick = "return rebindVersions()";
            }
            else
            {
                btnFinish.OnClientClick = "return openVersionsManagment()";
            }

            // Page titles are used as format strings, and their {0} is filled with the data stream
            // name only on the first full request.
            if (!IsPostBack && !IsAsync)
            {
                global::SelleZo.Sequence.DataStreams.DataStream dataStream = GetService<IDataStreamDefinitionService>().GetDataStream(id);
                
                foreach (WizardPage page in WizardForm.WizardPages)
                {
                    page.Title = string.Format(page.Title, dataStream.Name);
                }
            }

        }

        protected void valUniqueName_ServerValidate(object source, ServerValidateEventArgs args)
        {
            IDataStreamDeploymentService dashboardSuiteDepService = GetService<IDataStreamDeploymentService>();
            Guid id = new Guid(Request["dataStreamId"]);

            // The name is valid only when the deployment service finds no existing version with
            // that name for this data stream.
            DataStreamDeploymentVersion existing = dashboardSuiteDepService.GetDeploymentVersion(args.Value, id);

            args.IsValid = existing == null;           
        }        
    }
}

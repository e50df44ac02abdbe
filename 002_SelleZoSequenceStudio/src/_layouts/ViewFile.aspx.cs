/*
 * Streams a stored attachment to the browser as a download. The query string picks one of three
 * sources: a messaging attachment, a social question's attachment on a workflow instance, or a
 * workflow activity attachment. The activity attachment also needs a valid signed URL unless its
 * access mode is DownStream. The chosen source's content type, file name and bytes are sent with
 * an attachment disposition, and any failure is logged instead of reported to the client.
 */
using System;
using System.IO;
using System.Linq;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.Signing;
using SelleZo.Sequence.SocialFeatures;
using SelleZo.Sequence.Web;


namespace SelleZo.Sequence.Studio._layouts
{
    public class ViewFile : AdministrationSecuredPage
    {
        /// <summary>
        /// This page is used by the runtime pages to download downstream attachments.
        /// The parent design implementation checks security on the upstream file path location.
        /// In this runtime implementation there is no way to effectively confirm user
        /// security on downstream attachments (since there is no way to install/configure through designer).
        /// One use case is iframe external designers, which have a shared GUID between the main page and the iframe.
        /// file system security is the only barrier at this point. Ideas for a stronger design would be:
        /// A) Store orignial file path of Upstream control as a file metadata property.
        ///    When request is for a downstream file, check user security on original upstream location.
        /// B) Allow admin to configure which packages/activties are allowed to share attachments with which packages/activties.
        ///    Or create/configure Attachment fields type - only those specific fields would allow downstream usage.
        ///    This point is significantly more desginer intrusive but would also allow better control for non-iframe composite scenarios.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            BinaryWriter binWriter = null;

            MemoryStream ms = null;

            StreamReader sr = null;

            try
            {
                // A branch that finds nothing leaves these empty, and writing the null content
                // later throws into the catch.
                string contentType = string.Empty;
                byte[] content = null;
                string fileName = string.Empty;

                //Messaging attachments.
                if (!string.IsNullOrEmpty(Request.QueryString["messageAttachmentInstanceId"]) && !string.IsNullOrEmpty(Request.QueryString["messageInstanceId"]))
                {
                    // Both IDs must parse, so a non-numeric instance ID or a malformed GUID throws
                    // and is only logged.
                    long messageInstanceId = long.Parse(Request.QueryString["messageInstanceId"]);
                    Guid messageAttachmentInstanceId = new Guid(Request.QueryString["messageAttachmentInstanceId"]);

                    MessageInstance messageInstance = WorkflowEngineHttpModule.Engine.GetService<IMessagingService>().GetMessageInstance(messageInstanceId);
                    if (messageInstance != null)
                    {
                        MessageAttachmentInstance messageAttachmentInstance = messageInstance.Attachments[messageAttachmentInstanceId];
                        contentType = messageAttachmentInstance.ContentType;
                        fileName = messageAttachmentInstance.FileName;
                        content = messageAttachmentInstance.Content;
                    }
                }
                //Social question attachments.
                else if (!string.IsNullOrEmpty(Request.QueryString["questionId"]) && !string.IsNullOrEmpty(Request.QueryString["workflowInstanceId"]))
                {
                    long workflowInstanceId = long.Parse(Request.QueryString["workflowInstanceId"]);
                    WorkflowInstance instance = WorkflowEngineHttpModule.Engine.GetService<IWorkflowExecutionService>().GetWorkflowInstance(workflowInstanceId);
                    SocialFeaturesExecutor executor = new SocialFeaturesExecutor(instance);


                    int questionId = int.Parse(Request.QueryString["questionId"]);
                    // Takes the first row whose Id equals questionId. Rows that are not IDataRow
                    // are skipped by OfType.
                    var question = executor.QuestionsAndAnswersView
                            .OfType<IDataRow>()
                            .Where(q => q.Field<int>("Id") == questionId)
                            .FirstOrDefault();

                    if (question != null)
                    {
                        Guid attachmentId = question.Field<Guid>("AttachmentId");
                        // An empty AttachmentId marks a question without an attachment, which
                        // leaves content null.
                        if (attachmentId != Guid.Empty)
                        {
                            AttachmentInfo attachment = AttachmentsManager.GetAttachment(WorkflowEngineHttpModule.Engine, attachmentId);
                            contentType = attachment.ContentType;
                            fileName = attachment.FileName;
                            content = attachment.Content;
                        }
                    }
                }
                //Workflow attachments.
                else
                {
                    // This branch is the fallback for any other query, so fileid and
                    // activityInstanceId are required. A missing fileid makes the Guid constructor
                    // throw.
                    Guid fileId = new Guid(Request.QueryString["fileid"]);
                    long activityInstanceId = long.Parse(Request.QueryString["activityInstanceId"]);
                    ActivityInstance instance = Global.Engine.GetService<IWorkflowExecutionService>().GetActivityInstance(activityInstanceId);
                    AttachmentInfo attachment = AttachmentsManager.GetAttachment(Global.Engine, fileId, instance);

                    //Downstream access is not performed by design save.
                    if (attachment.AccessMode != AttachmentAccessMode.DownStream)
                    {
                        // Throws unless the request URL carries a valid signature, so nothing is
                        // written even though the attachment was already loaded.
                        ValidateFileRequest();
                    }

                    contentType = attachment.ContentType;
                    fileName = attachment.FileName;
                    content = attachment.Content;
                }

                Response.ContentType = contentType;

                // The name is URL-path encoded, so Q1 report.pdf is sent as Q1%20report.pdf.
                string contentDisp = String.Format("attachment;filename={0}", Server.UrlPathEncode(fileName));
                Response.AddHeader("content-disposition", contentDisp);

                binWriter = new BinaryWriter(Response.OutputStream);
                // The bytes go out in one call. Closing the writer in the finally block also
                // closes the response stream beneath it.
                binWriter.Write(content);
            }
            catch (Exception ex)
            {

                // The error is logged to the event log and not rethrown, so the client sees an
                // empty or partial response rather than an error page.
                DiagnosticUtility.EventLog.LogError("ViewFile.aspx, " + ex.Message, ex);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }

                if (ms != null)
                {
                    ms.Close();
                }

                if (binWriter != null)
                {
                    binWriter.Close();
                }
            }
        }

        private void ValidateFileRequest()
        {
            // A key is created on every call, and SignedUri evaluates the current request URL
            // against it.
            SignedUriKey key = SignedUriKey.Create();
            var uri = new SignedUri(Page.Request.Url, key);
            // Every status other than Valid throws, so any unlisted status is rejected as well.
            switch (uri.Status)
            {
                case SignedUriStatus.Valid:
                    break;

                default:
                    throw new Exception("Invalid file request");
            }
        }
    }
}

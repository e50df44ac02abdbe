/*
 * Hosts DynamicMethodMessageAttachmentEditor in a modal dialog and turns its events into dialog
 * results. Cancel closes the dialog without a value, finish returns the attachment index with the
 * protected data source, and runtime requests are answered with the page's workflow and activity.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    using System;
    using System.Web;
    using System.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.Expressions;
    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Dynamic;

    public class MessageAttachmentDataSourceWizard : ActivityPage
    {
        protected DynamicMethodMessageAttachmentEditor DsEditor;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            DsEditor.FinishButtonClick += OnDsEditorFinishButtonClick;
            DsEditor.CancelButtonClick += OnDsEditorCancelButtonClick;
            DsEditor.RetrieveRuntime += OnEditorRetrieveRuntime;
        }

        private void OnEditorRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            e.RuntimeArguments = new object[]
                { 
                    this.Workflow, 
                    this.Activity
                };
        }

        /// <summary>
        /// Writes a bare page whose script closes the dialog and ends the response, so nothing else
        /// is rendered and no return value is set.
        /// </summary>
        private void OnDsEditorCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        private void OnDsEditorFinishButtonClick(object sender, EventArgs e)
        {
            if (!this.Page.IsValid)
            {
                return;
            }

            DynamicMethodMessageAttachmentEditor ds = this.DsEditor;

            // The return value has the form index,payload. The index is the request's index query
            // value echoed back, and the payload is the Base64 string from GetSerializeObject;
            // MessageAttachments splits the value at the first comma.
            this.ClientScript.RegisterClientScriptBlock(typeof(Page), "close",
                                                string.Format(
                                                    "window.returnValue = \"{0},{1}\"; top.closeDialog(window);",
                                                    HttpUtility.JavaScriptStringEncode(Request["index"]),
                                                    ds.GetSerializeObject()), true);
        }
    }
}

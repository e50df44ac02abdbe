/*
 * Sets up a preview page for one message property of an activity instance. During pre-render it
 * titles the wizard page after the requested property. It also exposes the property name and the
 * workflow, activity and instance ids to client script as global variables.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	/// <summary>
	/// Summary description for MessagePreview.
	/// </summary>
	public class MessagePreview : ActivityInstancePreviewBasePage
	{
		protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
		protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage MessagePrivewPage;

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			// Any value other than Subject, Body or Hyperlink leaves the page title unchanged.
			switch (Request["propertyName"])
			{
				case "Subject":
					this.MessagePrivewPage.Title = "Subject - Preview";
					break;
				case "Body" :
					this.MessagePrivewPage.Title = "Message - Preview";
					break;
				case "Hyperlink" :
					this.MessagePrivewPage.Title = "Hyperlink - Preview";
					break;
			}
			
			StringBuilder sb = new StringBuilder();
			sb.Append("<script language=\"javascript\">\n<!--\n");
			// propertyName comes straight from the request, so it is JavaScript-encoded before
			// being placed in the string. The id values are formatted from typed properties.
			sb.AppendFormat("var propertyName = \"{0}\";\n	", AntiXss.JavaScriptEncode(Request["propertyName"], false));
			sb.AppendFormat("var workflowId = \"{0}\";\n	", this.WorkflowId);
			sb.AppendFormat("var activityId = \"{0}\";\n", this.ActivityId);
			// With no activity instance the null-conditional yields null, which string formatting
			// writes as an empty string.
			sb.AppendFormat("var activityInstanceId = \"{0}\";\n", this.ActivityInstance?.Id);
			sb.AppendFormat("var workflowInstanceId = \"{0}\";\n", this.WorkflowInstanceId);
			sb.Append("//-->\n</script>\n");
			Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "Vars", sb.ToString());
		}
	}
}

/*
 * Edits the text of a label field in the form designer. Page_Load shows the current label twice:
 * as rendered HTML in an editor area and as encoded source in a text area. btnNext_Click takes the
 * posted text, makes links open in a new window and stores it through a field edit context. It
 * then passes the field's design-mode HTML to FinishJob on the client.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	/// <summary>
	/// Summary description for SequenceLabel.
	/// </summary>
	public class SequenceLabel : FormFieldPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm myform;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdTitle;
		protected System.Web.UI.HtmlControls.HtmlTextArea txtLabel;
		protected System.Web.UI.WebControls.Button btnNext;
		protected System.Web.UI.HtmlControls.HtmlGenericControl HtmlEditor;
		
		private Guid fieldId;
		private LabelField labelField;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			btnNext.Attributes.Add("onclick","return btnNext_onclick();");
			string controlName = Request.QueryString["newName"];
			// A missing or malformed fieldId makes the Guid constructor throw here.
			fieldId = new Guid(Request.QueryString["fieldId"]);
			labelField = (LabelField)this.FormDesigner.Field;

			tdTitle.InnerHtml = "Set "+ HttpUtility.HtmlEncode(controlName) + @"label" ;
			HtmlEditor.Style["align"] = this.FormDesigner.UICulture.TextInfo.IsRightToLeft?"right":"left";
			// The editor area gets the text unencoded so it renders as HTML. The text area gets it
			// encoded so the markup shows as editable source.
			HtmlEditor.InnerHtml = labelField.Text;
			txtLabel.InnerHtml = HttpUtility.HtmlEncode(labelField.Text);
			
		}
		protected void btnNext_Click(object sender, System.EventArgs e)
		{
			// The value passed to DisplayFieldDesignMode is the negation of the culture's
			// IsRightToLeft.
			bool isRightToLeft = !this.FormDesigner.UICulture.TextInfo.IsRightToLeft;
			string newValue = Page.Request.Form["txtLabel"];
			// Only the exact forms "<A " and "<a " are matched; for example, "<a href=x>" becomes
			// "<a target=_blank href=x>".
			newValue = newValue.Replace(@"<A ", @"<A target=_blank ");
			newValue = newValue.Replace(@"<a ", @"<a target=_blank ");
			try
			{
				using(IFormFieldEditContext formEditor = this.FormDesigner.RequestFieldEditContext())
				{
					LabelField field = (LabelField)((LabelField)formEditor.Field);
					field.Text = newValue;
					formEditor.Validate();
					formEditor.SubmitChanges();
					string designMode = field.DisplayFieldDesignMode(this.FormDesigner.Form.IsMultiple, isRightToLeft);
					// Line breaks are removed before the HTML is encoded into a single JavaScript
					// string argument.
					designMode = designMode.Replace("\r\n", "");
					Page.ClientScript.RegisterStartupScript(typeof(Page), "job", @"<script type=""text/javascript"">
<!--
	var newName = '"+AntiXss.JavaScriptEncode(field.Name, false)+@"';
	FinishJob(""" + AntiXss.JavaScriptEncode(designMode, true) + @""");
//-->
</script>
");
				}
			}
			catch(Exception ex)
			{
				// When anything in the try fails, the message is shown through the UI service
				// instead, and no FinishJob script is registered.
				GetService<SelleZo.Sequence.Design.Web.IUIService>().ShowError(ex.Message);
			}
		}
	}
}

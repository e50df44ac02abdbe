/*
 * Expression-wizard page that sets the master page's workflow id, starting expression and title
 * from the request, and on Next hands the built expression back to the opening dialog.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Administration;
 
namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	public class CustomMsgExpression : AdministrationSecuredPage
	{
        private ExpressionWizardMaster masterPage;
        
		protected void Page_Load(object sender, EventArgs e)
        {
            masterPage = (ExpressionWizardMaster) Page.Master;
            
			masterPage.WorkflowId = new Guid(Request.QueryString["workflowid"]);
			masterPage.ConstValue = Request["exp"];
			// The Next handler is attached on every load, because postback events are raised after
			// Page_Load.
			masterPage.btnNext.Click += new System.EventHandler(btnNext_Click);

			// Each src code picks a title; any other value leaves the master's title unchanged.
			if (Request.QueryString["src"] == "D")
			{
				masterPage.TopTitleText = "Customize Message Due Date";
			}
			if (Request.QueryString["src"] == "S")
			{
				masterPage.TopTitleText = "Customize Message Subject";
			}
			if (Request.QueryString["src"] == "M")
			{
				masterPage.TopTitleText = "Customize Message Body";
			}
			if (Request.QueryString["src"] == "H")
			{
				masterPage.TopTitleText = "Customize Message Hyperlink";
			}
			if (Request.QueryString["src"] == "SpActivity")
			{
				masterPage.TopTitleText = "Advanced Stored Procedure Parameters";
			}            
		}

		private void btnNext_Click(object sender, EventArgs e) 
		{
			if (masterPage.Validate()) 
			{
				// Backslashes are escaped first so the escapes added after them are not doubled,
				// CRLF is handled before a lone CR or LF, and < becomes \x3c so a </script> in the
				// text cannot end the script block.
				ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "next", " if (checkValidity()) {parent.returnValue='" + masterPage.Expression.ToString().Replace("\\", "\\\\").Replace("\r\n", "\\r\\n").Replace("\r", "\\r").Replace("\n", "\\n").Replace("'", "\\'").Replace("<", "\\x3c") + "'; top.closeDialog(window);}", true);
			}
		}
	}
}

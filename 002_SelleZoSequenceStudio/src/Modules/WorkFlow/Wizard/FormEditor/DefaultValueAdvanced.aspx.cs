/*
 * Lets a user edit a form input field's default value as a workflow expression inside a dialog.
 * Every load emits script that exposes the field name and a wizard query string to client code,
 * and wires Next to a client handler. The first load seeds the expression builder from the
 * ConstValue query value. The builder gets runtime parameters from the retrieve handler. Validate
 * toggles the success label and Next, and Next saves the expression through an edit context, then
 * reloads the opener and closes the dialog.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class DefaultValueAdvanced : FormFieldPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.HtmlControls.HtmlTableCell topTitle;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdOldExpression;
        protected System.Web.UI.WebControls.Label lblSuccess;
        protected System.Web.UI.WebControls.Button btnValidate;
        protected System.Web.UI.WebControls.Button next;
        protected SelleZo.Sequence.Design.Web.UI.Expressions.WorkflowExpressionBuilder workflowExpressionBuilder;
        protected System.Web.UI.HtmlControls.HtmlInputText lastActivityId;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            string strFieldName = Request.QueryString["fieldName"];
            // Doubled equals signs are collapsed before seeding the builder, e.g. "a==b" becomes
            // "a=b".
            string strConstValue = Request.QueryString["ConstValue"].Replace("==", "=");
            string qs = "WizardPath=" + Request.QueryString["WizardPath"] + "&Flag=" + Request.QueryString["Flag"];
            StringBuilder sb = new StringBuilder();
            sb.Append("<script type=\"text/javascript\">\n<!--\n\t");
            // Both values are JavaScript-string-encoded, so quotes or backslashes in the query
            // values cannot end the emitted string literals.
            sb.AppendFormat("var fieldName = \"{0}\";\n\tvar QS =\"{1}\";\n", HttpUtility.JavaScriptStringEncode(strFieldName), HttpUtility.JavaScriptStringEncode(qs));		 
            sb.Append("//-->\n</script>\n");

            Page.ClientScript.RegisterStartupScript(typeof(Page), "setVariables", sb.ToString());
            // The postback for Next goes ahead only when the client handler does not return false.
            next.Attributes.Add("onclick", "return btnNext_onclick()");

            var field = (InputField)this.FormDesigner.Field;

            // Seeding only on the first request keeps the user's edits in the builder across
            // postbacks, while hdOldExpression holds the starting text.
            if (!IsPostBack)
            {
                this.topTitle.InnerHtml = "Default Value Setting for Field: " + field.Name + " - Advanced";
                this.workflowExpressionBuilder.Expression = strConstValue;
                this.hdOldExpression.Value = this.workflowExpressionBuilder.Expression;
                this.workflowExpressionBuilder.ExpressionFormat = SqExpressionFormat.String;
            }
        }

        protected void OnWorkflowExpressionBuilderRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            e.RuntimeArguments = FormDesigner.GetExpressionParameters();
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {

        }

        protected void next_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Validate runs before SubmitChanges, so an invalid default value throws into the
				// catch below and is shown as an error rather than saved.
				using (IFormFieldEditContext context = this.FormDesigner.RequestFieldEditContext())
				{
					InputField inputField = (InputField)context.Field;
					inputField.DefaultValue = (SqExpression)this.workflowExpressionBuilder.Expression;
					context.Validate();
					context.SubmitChanges();
				}

                // Registered only after a successful submit: the opener is reloaded to show the
                // new default, then this dialog closes.
                Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "update", "<script type=\"text/javascript\">\n<!--\n\ttop.getOpener(window).navigate(top.getOpener(window).document.URLUnencoded);\n\ttop.closeDialog(window);\n//-->\n</script>\n");
			}
			catch(Exception ex)
			{
				GetService<IUIService>().ShowError(ex.Message);
			}
		}

      	protected void btnValidate_Click(object sender, System.EventArgs e)
		{
			// Next stays disabled until a validation pass succeeds.
			lblSuccess.Visible = Page.IsValid;
			next.Enabled = Page.IsValid;
		}
    }
}

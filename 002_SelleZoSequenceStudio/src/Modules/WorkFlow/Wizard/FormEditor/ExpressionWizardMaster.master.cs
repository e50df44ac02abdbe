/*
 * Master page that hosts a WorkflowExpressionBuilder for the expression wizard steps. The content
 * page sets TopTitleText and ConstValue; on first load Page_Load pushes them into the title cell
 * and the builder, records the starting expression in hdOldExpression, and picks the string or
 * object format from the request. The builder's retrieve-runtime event receives the workflow named
 * in the workflowid query parameter. The validate button enables the next button only while the
 * page validators pass.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web.Utility;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class ExpressionWizardMaster : System.Web.UI.MasterPage
    {
        protected HtmlTitle title;
        protected ContentPlaceHolder ContentPlaceHolder1;
        protected HtmlForm form1;
        protected HtmlTableCell topTitle;
        protected SelleZo.Sequence.Design.Web.UI.Expressions.WorkflowExpressionBuilder WorkflowExpressionBuilder;
        protected HtmlInputHidden hdOldExpression;
        protected ValidationSummary Validationsummary1;
        protected Label lblSuccess;
        protected System.Web.UI.WebControls.Button btnValidate;
        protected System.Web.UI.WebControls.Button next;

        public Guid WorkflowId
        { 
            get; 
            set; 
        }

        public string TopTitleText
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Read only in the first-load branch of Page_Load, so it must be assigned before this
        /// master's Load runs.
        /// </summary>
        public string ConstValue
        { 
            get; 
            set; 
        }

        public System.Web.UI.WebControls.Button btnNext
        {
            get
            {
                return this.next;
            }
            set
            {
                this.next = value;
            }
        }

        /// <summary>
        /// Gives content pages the builder's current expression through an explicit cast to
        /// SqExpression.
        /// </summary>
        public SqExpression Expression
        {
            get
            {
                return (SqExpression)this.WorkflowExpressionBuilder.Expression;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                this.topTitle.InnerHtml = this.TopTitleText;
                this.WorkflowExpressionBuilder.Expression = this.ConstValue;
                this.hdOldExpression.Value = this.WorkflowExpressionBuilder.Expression;
                // Request[...] searches the query string, form, cookies and server variables. Any
                // value other than "string", including none, selects the object format.
                if (this.Request["format"] == "string")
                {
                    this.WorkflowExpressionBuilder.ExpressionFormat = SqExpressionFormat.String;
                }
                else
                {
                    this.WorkflowExpressionBuilder.ExpressionFormat = SqExpressionFormat.Object;
                }
            }
        }

        protected void OnWorkflowExpressionBuilderRetrieveRuntime(object sender,
            SelleZo.Sequence.Design.Web.UI.Expressions.RetrieveExpressionArgumentsEventArgs e)
        {
            
            // Runtime arguments are only supplied when the content page is an AdministrationPage;
            // otherwise e is left unchanged.
            var page = this.Page as SelleZo.Sequence.Design.Web.UI.Administration.AdministrationPage;

            if (page != null)
            {
                Workflow workflow = null;
                // Requires a workflowid query parameter in Guid form; the Guid constructor throws
                // when it is missing or malformed.
                Guid workflowId = new Guid(this.Request.QueryString["workflowid"]);

                workflow = page.DesignService.GetWorkflow(workflowId);
             
                if (workflow != null)
                {
                    e.RuntimeArguments = new object[] { workflow };
                }
            }
        }

        protected void btnValidate_Click(object sender, EventArgs e)
        {
            if (Validate())
            {
                this.btnNext.Enabled = true;
            }
            else
            {
                this.btnNext.Enabled = false;
            }
        }

        /// <summary>
        /// lblSuccess visibility mirrors the result, so the success label hides again after a
        /// failed check.
        /// </summary>
        public bool Validate()
        {
            if (Page.IsValid)
            {
                this.lblSuccess.Visible = true;
                return true;
            }
            else
            {
                this.lblSuccess.Visible = false;
                return false;
            }
        }
    }
}

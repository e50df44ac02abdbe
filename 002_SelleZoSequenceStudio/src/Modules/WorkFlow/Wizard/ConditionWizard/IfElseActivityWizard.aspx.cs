/*
 * Hosts the business-rule wizard that edits an if/else activity's condition. Page_Load hooks the
 * wizard's data-binding, finish and close events on every request. Data binding loads the
 * activity's current condition into the wizard. Finish writes the wizard's expression back through
 * a workflow edit context. Close outputs a script that refreshes the opener's frames and closes
 * the dialog. A businessRuleName query value on the first request opens the wizard on that rule at
 * step index 1.
 */
using System;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.BasePages;


namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard
{

    public partial class IfElseActivityWizard : ActivityPage<IfElseActivity>
    {
        #region Properties

        /// <summary>
        /// Null when the query string has no businessRuleName.
        /// </summary>
        protected string InitialBusinessRuleName
        {
            get { return Request.QueryString["businessRuleName"]; }
        }

        #endregion

        #region Control Methods

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }

        #endregion

        #region Page Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            // Handlers are attached on every request, postbacks included, because event
            // subscriptions do not survive between requests.
            this.BreWizard.WorkflowId = this.Workflow.Id;
            this.BreWizard.DataBinding += this.OnBreWizardDataBinding;
            this.BreWizard.FinishButtonClick += this.OnBreWizardFinishButtonClick;
            this.BreWizard.CloseButtonClick += this.OnBreWizardCloseButtonClick;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Only the first request jumps to the named rule, so later postbacks keep the step the
            // user is on.
            if (!Page.IsPostBack && !string.IsNullOrEmpty(InitialBusinessRuleName))
            {
                BreWizard.ActiveBusinessRuleName = InitialBusinessRuleName;
                BreWizard.StartStepIndex = 1;
            }

            base.OnPreRender(e);
        }

        #endregion

        #region Wizard Handlers

        private void OnBreWizardFinishButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The condition is set on the edit context's root element, not on this.Activity.
                // It is stored only when SubmitChanges runs, and disposing the context ends the
                // edit.
                using (WorkflowEditContext context = Global.Engine.GetServiceWithCheck<IWorkflowDesignService>().RequestEditContext(this.Activity))
                {
                    IfElseActivity ifElseActivity = (IfElseActivity)context.RootWorkflowElement;
                    ifElseActivity.Condition = BreWizard.Expression;
                    context.SubmitChanges();
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only access failures are shown to the user; any other exception leaves this
                // handler unhandled.
                ShowError( ex.Message);
            }

        }

        private void OnBreWizardCloseButtonClick(object sender, EventArgs e)
        {
            // Outputs a page whose script reloads the opener's explorer and diagram frames and
            // points its properties frame at this workflow. Any script error goes to
            // window.status, and the dialog is then closed.
            Response.Write(
                "\r\n" +
                "<html>\r\n" +
                "<head>\r\n" +
                "<script type=\"text/javascript\">\r\n" +
                "<!--\r\n" +
                "try\r\n" +
                "{        \r\n" +
                "\t\twindow.opener.top.frames[\"frmExplorer\"].location.reload();\r\n" +
                "\t\twindow.opener.top.frames[\"frmDiagram\"].location.reload();        \r\n" +
                "        window.opener.top.frames[\"frmProperties\"].location = \"../../../../Web/UI/WorkflowPropertiesGrid.aspx?workflowId=" + WorkflowId + "\"" +
                ";}\r\n" +
                "catch(e){ window.status=e;}\r\n" +
                "top.closeDialog(window);\r\n" +
                "//-->\r\n" +
                "</script>\r\n" +
                "</head>\r\n" +
                "<body></body>\r\n" +
                "</html>\r\n");
            // Ends the response so that nothing of the normal page follows the script.
            Response.End();
        }

        private void OnBreWizardDataBinding(object sender, EventArgs e)
        {
            // The as cast gives the wizard null when the condition is not a
            // BusinessRuleExpression.
            this.BreWizard.Expression = Activity.Condition as BusinessRuleExpression;
        }

        protected void OnBreWizardRetrieveExpressionArguments(object sender, EventArgs e)
        {
            // The wizard receives a single argument: the activity whose condition is being edited.
            this.BreWizard.ExpressionArguments = new object[] { Activity };
        }

        #endregion

    }
}

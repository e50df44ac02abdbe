/*
 * Edits a standalone business-rule condition in a dialog and passes the result back to the opener
 * instead of saving it to a workflow. The condition lives in view state. On first read it is a
 * clone of the object passed in the dialog options from the query string, or a new empty
 * expression. Finishing the wizard stores the expression, serializes it with BinaryFormatter to a
 * Base64 string and marks it as saved. Closing outputs a script that sets window.returnValue with
 * that string, but only if it was saved, and then closes the dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Studio.Properties;
using SelleZo.Sequence.Validation;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Web.Security;


namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard
{
    public partial class MsgConditionWizard : Studio.BasePages.ActivityPage<Activity>
    {
        protected string InitialBusinessRuleName
        {
            get { return Request.QueryString["businessRuleName"]; }
        }

        /// <summary>
        /// Defaults to false and is kept in view state, so the close postback knows whether Finish
        /// ran earlier.
        /// </summary>
        private bool ConditionSaved
        {
            get { return ViewState.Get<bool>("ConditionSaved", false); }
            set { ViewState.Set("ConditionSaved", value); }
        }

        /// <summary>
        /// Holds the Base64 form of the condition that the close script returns to the opener.
        /// </summary>
        protected string ConditionSerializable
        {
            get
            {
                return ViewState.Get<string>("ConditionSerializable");
            }
            set
            {
                ViewState.Set("ConditionSerializable", value);
            }
        }
    
        /// <summary>
        /// Every read goes through EnsureCondition first, so the first read fills view state from
        /// the dialog options.
        /// </summary>
        protected BusinessRuleExpression Condition
        {
            get
            {
                this.EnsureCondition();
                return ViewState.Get<BusinessRuleExpression>("Condition");
            }
            set
            {
                ViewState.Set("Condition", value);
            }
        }

        #region Page Handlers

                protected void Page_Load(object sender, EventArgs e)
        {
            this.BreWizard.WorkflowId = this.Workflow.Id;
            // Handlers are attached on every request, because subscriptions do not carry over
            // between postbacks.
            this.BreWizard.DataBinding += this.OnBreWizardDataBinding;
            this.BreWizard.FinishButtonClick += this.OnBreWizardFinishButtonClick;
            this.BreWizard.CloseButtonClick += this.OnBreWizardCloseButtonClick;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Only the first request opens the wizard on the named rule at step index 1.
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
            // The wizard's expression replaces Condition, and the serializer then reads that same
            // value back through the getter.
            this.Condition = this.BreWizard.Expression;
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, this.Condition);
                stream.Flush();
                stream.Position = 0;
                // Base64 turns the binary form into a string that can be kept in view state and
                // embedded in the JavaScript return value.
                this.ConditionSerializable = Convert.ToBase64String(stream.ToArray());
            }

            this.ConditionSaved = true;
        }
        
        private void EnsureCondition()
        {
            // Reads view state directly instead of the Condition property, because that property's
            // getter calls this method.
            if (this.ViewState.Get<BusinessRuleExpression>("Condition") == null)
            {
                ShowModalDialogOptions options = new ShowModalDialogOptions(this, Request.Url.Query);

                BusinessRuleExpression expression = null;

                if (options.Object != null)
                {
                    // A clone of the passed object is stored, so the wizard's edits stay in this
                    // page's copy.
                    expression = (options.Object as BusinessRuleExpression).Clone(true) as BusinessRuleExpression;
                }
                else
                {
                    expression = new BusinessRuleExpression();
                }

                this.ViewState.Set("Condition", expression);
            }
        }

        private void OnBreWizardCloseButtonClick(object sender, EventArgs e)
        {
            // The returnValue object carries EventName "BusinessRuleExpressionChanged" and the
            // JavaScript-encoded Base64 string. If nothing was saved, the script only closes the
            // dialog.
            Response.Write(
                "\r\n" +
                "<html>\r\n" +
                "<head>\r\n" +
                "<script type=\"text/javascript\">\r\n" +
                "<!--\r\n" +
                (this.ConditionSaved ? "window.returnValue = { " +
                "EventName: \"BusinessRuleExpressionChanged\", " +
                "Expression: \"" + AntiXss.JavaScriptEncode(this.ConditionSerializable, false) + "\" }" : string.Empty) + "\r\n" +
                "top.closeDialog(window);\r\n" +
                "//-->\r\n" +
                "</script>\r\n" +
                "</head>\r\n" +
                "<body></body>\r\n" +
                "</html>\r\n");

            try
            {
                // Response.End stops the request once the script is written, and the
                // ThreadAbortException it raises is caught here.
                Response.End();
            }
            catch (ThreadAbortException)
            {
            }
        }

        private void OnBreWizardDataBinding(object sender, EventArgs e)
        {
            // Binding hands the wizard the view-state condition, which is created on first use.
            this.BreWizard.Expression = Condition;
        }

        protected void OnBreWizardRetrieveExpressionArguments(object sender, EventArgs e)
        {
            //If Activity is null it means its a condition class on the workflow
            if (Activity != null)
            {
                this.BreWizard.ExpressionArguments = new object[] { Activity };
            }
            else
            {
                this.BreWizard.ExpressionArguments = new object[] { Workflow };
            }
        }

        #endregion

    }
}

/*
 * Runs a modal dialog page where the user builds an expression against a workflow, one of its
 * activities and an entity query, then hands the result back to the page that opened it. Settings
 * come from a WorkflowExpressionWizardOptions built from the request's query string, and several
 * stages rebuild it: load, runtime retrieval, prerender and render. On the first request the data
 * model is deserialized from the options' extra data, and the ActivityId, ValidateOnClose and
 * SurroundWithBraces values are copied into view state so post-backs can read them. The expression
 * builder asks for its runtime arguments through an event, and the page answers with the lazily
 * loaded workflow, the activity and the query parameters. OK and Cancel end the response with a
 * small script that closes the dialog; OK also sets window.returnValue.
 */
using System;
using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Runtime;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Design.Web.Modal;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    /// <summary>
    /// Summary description for DataModelWorkflowExpressionWizard.
    /// </summary>
    public class DataModelWorkflowExpressionWizard : DataModelBasePage
    {
        #region Constants

        /// <summary>
        /// Query string key whose value WorkflowId parses into the id of the workflow being edited.
        /// </summary>
        public const string WorkflowIdKey = "workflowId";

        #endregion

        /// <summary>
        /// Cache behind the Workflow property, filled on its first access during a request.
        /// </summary>
        private Workflow workflow;
        /// <summary>
        /// Cache behind EntityQuery; it stays null while no query name is given or no query matches
        /// it.
        /// </summary>
        private EntityQueryBuilder entityQuery;
        
        #region Wizard Controls

        protected WizardForm WizardForm;
        protected WizardTemplatedPage WorkflowExpressionBuilder;

        /// <summary>
        /// Looks up the builder on the wizard's current active page on every access.
        /// EnsureChildControls runs first so that WizardForm and its templated page exist before
        /// FindControl is called. The cast requires the active page to be a WizardTemplatedPage.
        /// </summary>
        protected WorkflowExpressionBuilder ExpressionBuilder
        {
            get
            {
                EnsureChildControls();
                WizardTemplatedPage currentPage = (WizardTemplatedPage)WizardForm.ActivePage;
                return currentPage.FindControl<WorkflowExpressionBuilder>("ExpressionBuilder");
            }
        }

        /// <summary>
        /// Looks up the validator on the active page in the same way as ExpressionBuilder.
        /// </summary>
        protected ExpressionTextBoxValidator ExpressionValidator
        {
            get
            {
                EnsureChildControls();
                WizardTemplatedPage currentPage = (WizardTemplatedPage)WizardForm.ActivePage;
                return currentPage.FindControl<ExpressionTextBoxValidator>("ExpressionValidator");
            }
        }

        #endregion

        #region State management

        /// <summary>
        /// Set only on the first request, from the options, and only when they give a non-empty id;
        /// post-backs read it back from view state.
        /// </summary>
        protected Guid ActivityId
        {
            get { return ViewState.Get<Guid>("ActivityId"); }
            set { ViewState.Set("ActivityId", value); }
        }

        protected string InputProvider
        {
            get { return ViewState.Get<string>("InputProvider"); }
            set { ViewState.Set("InputProvider", value); }
        }

        /// <summary>
        /// Copied from the options on the first request in OnPreRender. OnOkButtonClick reads it to
        /// keep the dialog open while the page is invalid.
        /// </summary>
        private bool ValidateOnClose
        {
            get { return ViewState.Get<bool>("ValidateOnClose"); }
            set { ViewState.Set("ValidateOnClose", value); }
        }

        /// <summary>
        /// Set only when the builder's format is String and the options ask for braces;
        /// OnOkButtonClick then wraps the expression.
        /// </summary>
        private bool SurroundWithBraces
        {
            get { return ViewState.Get<bool>("SurroundWithBraces"); }
            set { ViewState.Set("SurroundWithBraces", value); }
        }

        #endregion

        /// <summary>
        /// Parsed again from the query string on each access. Callers treat Guid.Empty as meaning
        /// there is no workflow.
        /// </summary>
        private Guid WorkflowId
        {
            get
            {
                Guid parentId = Guid.Empty;
                GuidUtil.TryParse(Request.QueryString[WorkflowIdKey], out parentId);
                return parentId;
            }
        }

        /// <summary>
        /// Gets the current SequenceWorkflow being edited by the wizard.
        /// </summary>
        private Workflow Workflow
        {
            get
            {
                // Loaded through the design service once, then reused from the field for the rest
                // of the request.
                if (workflow == null)
                {
                    IWorkflowDesignService workflowDesignService = Engine.GetService<IWorkflowDesignService>();
                    workflow = workflowDesignService.GetWorkflow(WorkflowId);
                }
                return workflow;
            }
        }

        #region Entity model

        /// <summary>
        /// Gets the EntityModelBuilder object.
        /// </summary>
        protected EntityModelBuilder EntityModel
        {
            get
            {
                return EntityModelFactory.Builder;
            }
        }

        /// <summary>
        /// Gets the EntityQueryBuilder object.
        /// </summary>
        protected EntityQueryBuilder EntityQuery
        {
            get
            {
                if (entityQuery == null)
                {
                    // A missing "q" parameter gives null and an empty one gives string.Empty;
                    // both mean there is no query.
                    if (string.IsNullOrEmpty(QueryName))
                    {
                        return null;
                    }
                    
                    // Only the local container is searched. A null result is not cached, so the
                    // next access repeats the lookup.
                    entityQuery = EntityModel.Container.GetQuery(QueryName);
                }
                return entityQuery;
            }
        }
        
        /// <summary>
        /// Gets the query name for the selected query.
        /// </summary>
        private string QueryName 
        { 
            get
            {
                // Raw "q" value from the query string, or null when the parameter is absent.
                return Request.QueryString["q"]; 
            }
        }

        #endregion

        /// <summary>
        /// Creates the child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The base call comes first so the wizard controls exist before handlers are attached.
            // The handlers are attached on every request because event subscriptions are not kept
            // across post-backs.
            base.CreateChildControls();
            WizardForm.CancelButtonClick += new EventHandler(OnCancelButtonClick);
            WizardForm.OkButtonClick += new EventHandler(OnOkButtonClick);
            // Subscribes to the builder on the currently active page, which is the same instance
            // that ExpressionBuilder returns later in the request.
            ExpressionBuilder.RetrieveRuntime += OnExpressionBuilderRetrieveRuntime;
        }

        /// <summary>
        /// Raises the <see cref="E:Load" /> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // DataModel is deserialized from the options only on the first request; this method
            // does not rebuild it on post-back.
            if ( !IsPostBack )
            { 
                var options = new WorkflowExpressionWizardOptions(this, Request.Url.Query);
                string dataModelString = options.ExtraData["DataModel"];
                this.DataModel = Utils.DataModelDeserializer(dataModelString);
            }
            // Assigned before base.OnLoad runs so the base page sees it during its own load.
            AutoPostBackControl = ExpressionBuilder;
            base.OnLoad(e);
        }
        
        /// <summary>
        /// Called when [expression builder retrieve runtime].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RetrieveExpressionArgumentsEventArgs"/> instance containing the event data.</param>
        private void OnExpressionBuilderRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            WorkflowExpressionBuilder builder = ExpressionBuilder;

            // On the first request, stores the activity id in view state and passes the
            // tree-display options to the builder.
            if (!IsPostBack)
            {
                WorkflowExpressionWizardOptions options = new WorkflowExpressionWizardOptions(this, Request.Url.Query);

                Guid activityId = options.ActivityId;
                
                // An empty id leaves ActivityId with whatever it already holds.
                if (activityId != Guid.Empty)
                {
                    ActivityId = activityId;
                }
                
                builder.AllowComplexTypeSelection = options.AllowComplexTypeSelection;
                builder.ShowCurrentActivityInTree = options.ShowCurrentActivityInTree;
            }
            
            // Arguments are added in this order: workflow, activity, then entity parameters, each
            // only when available. For example, a workflow id, no activity and q=Orders give
            // [workflow, parameter dictionary].
            ArrayList runtimeArguments = new ArrayList();

            if (WorkflowId != Guid.Empty)
            {
                Workflow workflow = this.Workflow;
                runtimeArguments.Add(workflow);

                if (ActivityId != Guid.Empty)
                {
                    // The activity is looked up in the workflow loaded just above, so an activity
                    // id is used only together with a workflow id.
                    runtimeArguments.Add(workflow.GetActivity(ActivityId));
                }
            }

            // EntityQuery is null when no query name was supplied; no query parameters are added then.
            if (this.EntityQuery != null)
            {
                var entityParameters = new EntityParameterBuilderDictionary(this.EntityQuery.Parameters, QueryName);
                runtimeArguments.Add(entityParameters);
            }

            e.RuntimeArguments = runtimeArguments.ToArray();
        }

        /// <summary>
        /// Raises the <see cref="System.Web.UI.Control.PreRender" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // The builder is initialized from the options only on the first request, and the flags
            // are copied into view state for later post-backs.
            if (!IsPostBack)
            {
                WorkflowExpressionBuilder expressionBuilder = ExpressionBuilder;
                var options = new WorkflowExpressionWizardOptions(this, Request.Url.Query);
                expressionBuilder.InitializeFromOptions(options);
            
                // Braces only apply to String-format expressions; other formats ignore the option.
                if (expressionBuilder.ExpressionFormat == SqExpressionFormat.String && options.SurroundWithBraces)
                {
                    SurroundWithBraces = true;
                }
            
                if (options.ValidateOnClose)
                {
                    ValidateOnClose = true;
                }
            }

            // Registers the text box for client script on every request, including post-backs.
            this.RegisterControlOnClient("ExpressionTextBox", ExpressionBuilder.GetExpressionTextBox());
            base.OnPreRender(e);
        }

        /// <summary>
        /// Render this control to the output parameter specified.
        /// </summary>
        /// <param name="writer">The HTML writer to write out to </param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Titles are taken from the query string on each render. An empty option leaves the
            // existing title in place.
            var options = new WorkflowExpressionWizardOptions(this, Request.Url.Query);

            if (!string.IsNullOrEmpty(options.PageTitle))
            {
                Title = options.PageTitle;
            }

            if (!string.IsNullOrEmpty(options.WizardTitle))
            {
                WizardForm.ActivePage.Title = options.WizardTitle;
            }

            if (!string.IsNullOrEmpty(options.WizardDescription))
            {
                WizardForm.ActivePage.Description = options.WizardDescription;
            }

            base.Render(writer);
        }

        /// <summary>
        /// Called when validate button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void OnValidateButtonClick(object sender, EventArgs e)
        {
            // Page.IsValid reflects every validator on the page. The message appears only when a
            // UI service is available.
            if (Page.IsValid)
            {
                IUIService uiService = GetService<IUIService>();

                if (uiService != null)
                {
                    uiService.ShowMessage("The expression was validated successfully.");
                }
            }
        }

        /// <summary>
        /// Called when OK button was clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnOkButtonClick(object sender,EventArgs e)
        {
            // When ValidateOnClose is false, an invalid expression is still returned.
            if(ValidateOnClose && !Page.IsValid)
                return;
            var builder = ExpressionBuilder;
            string expression = builder.Expression;
            if (!string.IsNullOrEmpty(expression) && SurroundWithBraces)
            {
                // Trims the expression and pads it with single spaces, so "  a + b " becomes "{ a
                // + b }". An empty expression stays unwrapped.
                expression = '{' + " "+ expression.Trim() + " " + '}';
            }

            // Writes a minimal page whose script passes the expression back to the opener through
            // window.returnValue. JsUtil encloses it as a JavaScript string value.
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");
            Response.Write(JsUtil.EncloseJsValueString(expression));
            Response.Write(";\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Ends the request here so the wizard page itself is not rendered after the closing
            // script.
            Response.End();
        }
        
        /// <summary>
        /// Handles the OnCancelButtonClicked event of the host control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            // The same closing script as OK, but it sets no return value, so the opener receives
            // nothing.
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }
    }
}

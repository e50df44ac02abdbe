/*
 * Runs the design-time dialog page that hosts an expression builder and returns the built
 * expression to the window that opened it. Settings arrive in the request query string and are
 * read through WorkflowExpressionWizardOptions; on the first request the ids and input provider
 * are copied into view state, where later postbacks read them. OnInit picks or loads the builder
 * control, CreateChildControls stores the options and wires the OK, Cancel and runtime-argument
 * events, and OnLoad sets up the builder from the options once. OK writes the expression into
 * window.returnValue and closes the dialog; Cancel only closes it.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using SelleZo.Sequence.Design.Expressions;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Forms;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Web.Utility;
    using System;
    using System.Collections;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using SelleZo.Design;

    /// <summary>
    /// Represents the ASP.NET dialog form used to assist in
    /// building expressions at design-time.
    /// </summary>
    public class WorkflowExpressionWizard : ComponentPage<object>
    {
        private PlaceHolder expressionBuilderPlaceHolder;
        /// <summary>
        /// The builder in use, either one declared in the active wizard page or one OnInit loads
        /// into the place holder; every later handler reads it.
        /// </summary>
        private WorkflowExpressionBuilderBase expressionBuilder;
        private WorkflowExpressionWizardOptions wizardOptions;
        /// <summary>
        /// OnInit and ExpressionValidator cast WizardForm.ActivePage to WizardTemplatedPage without
        /// a check, so the active page must be of that type or an InvalidCastException follows.
        /// </summary>
        protected WizardForm WizardForm;
        protected WizardTemplatedPage WorkflowExpressionBuilder;

        protected PlaceHolder ExpressionBuilderPlaceHolder
        {
            get { return expressionBuilderPlaceHolder; }
        }

        protected WorkflowExpressionBuilderBase ExpressionBuilder
        {
            get { return expressionBuilder; }
        }

        /// <summary>
        /// Looks up the control with the id ExpressionValidator inside the active wizard page,
        /// after making sure child controls exist.
        /// </summary>
        protected ExpressionTextBoxValidator ExpressionValidator
        {
            get
            {
                this.EnsureChildControls();
                WizardTemplatedPage page = (WizardTemplatedPage)WizardForm.ActivePage;
                return page.FindControl<ExpressionTextBoxValidator>("ExpressionValidator");
            }
        }

        /// <summary>
        /// The ids, the input provider and the two flags below live in view state: they are set on
        /// the first request and read on later postbacks, for example by the runtime-argument
        /// handler.
        /// </summary>
        protected Guid ActivityId
        {
            get { return this.ViewState.Get<Guid>("ActivityId"); }
            set { this.ViewState.Set("ActivityId", value); }
        }

        protected Guid FormId
        {
            get { return this.ViewState.Get<Guid>("FormId"); }
            set { this.ViewState.Set("FormId", value); }
        }

        protected Guid WorkflowId
        {
            get { return this.ViewState.Get<Guid>("WorkflowId"); }
            set { this.ViewState.Set("WorkflowId", value); }
        }

        protected string InputProvider
        {
            get { return this.ViewState.Get<string>("InputProvider"); }
            set { this.ViewState.Set("InputProvider", value); }
        }

        private bool ValidateOnClose
        {
            get { return this.ViewState.Get<bool>("ValidateOnClose"); }
            set { this.ViewState.Set("ValidateOnClose", value); }
        }

        private bool SurroundWithBraces
        {
            get { return this.ViewState.Get<bool>("SurroundWithBraces"); }
            set { this.ViewState.Set("SurroundWithBraces", value); }
        }

        /// <summary>
        /// Parsed lazily from the request's query string on first access and cached in a field, so
        /// the cache lasts only for the current request.
        /// </summary>
        private WorkflowExpressionWizardOptions WizardOptions
        {
            get
            {
                if (wizardOptions == null)
                {
                    wizardOptions = new WorkflowExpressionWizardOptions(this, Request.Url.Query);
                }
                return wizardOptions;
            }
        }

        /// <summary>
        /// Overridden with an empty body and without calling the base method, so no component is
        /// set up here.
        /// </summary>
        protected override void EnsureComponent()
        {
        }

        /// <summary>
        /// The builder is chosen in OnInit, before view state and postback data are processed, so a
        /// dynamically loaded builder is already in the control tree when that data is applied.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            WizardTemplatedPage page = (WizardTemplatedPage)WizardForm.ActivePage;
            bool useCodeExpressionEditor = false;

            // A builder declared in the active page takes priority; a builder is loaded from a
            // user control file only when the page has none.
            this.expressionBuilder = page.FindControl<WorkflowExpressionBuilder>("ExpressionBuilder");
            if (this.expressionBuilder == null)
            {
                expressionBuilderPlaceHolder = page.FindControl<PlaceHolder>("ExpressionBuilderPlaceHolder");
                // The query option decides the editor only on the first request; on postbacks the
                // hidden field decides it. Example: a first request with uce=1 loads the code
                // editor and writes 1 to the hidden field, and the next postback reads 1 back and
                // loads the same control.
                if (!IsPostBack)
                {
                    useCodeExpressionEditor = WizardOptions.UseCodeExpressionEditor;
                }
                else
                {
                    useCodeExpressionEditor = Request.Form["ExpressionBuilderType"] == "1";
                }
                expressionBuilder = CreateWorkflowExpressionBuilder(useCodeExpressionEditor);
                expressionBuilderPlaceHolder.Controls.Add(expressionBuilder);
            }
            // Registered on every request; when the builder comes from the page itself,
            // useCodeExpressionEditor stays false and 0 is written.
            ClientScript.RegisterHiddenField("ExpressionBuilderType", useCodeExpressionEditor ? "1" : "0");
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            if (!this.IsPostBack)
            {
                WorkflowExpressionWizardOptions wizardOptions = WizardOptions;
                var expressionBuilder = ExpressionBuilder;

                // Empty ids are skipped, so nothing is stored under that key; the runtime-argument
                // handler and GetWorkflow test the stored ids against Guid.Empty.
                Guid workflowId = wizardOptions.WorkflowId;
                if (workflowId != Guid.Empty)
                {
                    WorkflowId = workflowId;
                }

                Guid activityId = wizardOptions.ActivityId;
                if (activityId != Guid.Empty)
                {
                    ActivityId = activityId;
                }

                Guid formId = wizardOptions.FormId;
                if (formId != Guid.Empty)
                {
                    FormId = formId;
                }

                InputProvider = wizardOptions.InputProvider;                
            }

            // Handlers are wired on every request, postbacks included, because event subscriptions
            // do not carry over between requests.
            this.WizardForm.CancelButtonClick += new EventHandler(this.OnCancelButtonClick);
            this.WizardForm.OkButtonClick += new EventHandler(this.OnOkButtonClick);
            // Through RetrieveRuntime the builder asks this page for its runtime arguments, which
            // OnExpressionBuilderRetrieveRuntime supplies.
            this.ExpressionBuilder.RetrieveRuntime += new EventHandler<RetrieveExpressionArgumentsEventArgs>(this.OnExpressionBuilderRetrieveRuntime);
        }

        protected override bool HostRequired
        {
            get { return false; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.AutoPostBackControl = this.ExpressionBuilder;

            var expressionBuilder = this.ExpressionBuilder;
            if (!IsPostBack)
            {
                WorkflowExpressionWizardOptions wizardOptions = WizardOptions;

                // The builder is set up from the options only on the first request; on postbacks
                // this step is skipped.
                expressionBuilder.InitializeFromOptions(wizardOptions);

                // Both flags are written only when true; otherwise their keys are left untouched.
                if (wizardOptions.ValidateOnClose)
                {
                    ValidateOnClose = true;
                }

                // Braces apply only to the String expression format, and only when the swb option
                // is set.
                if (expressionBuilder.ExpressionFormat == SqExpressionFormat.String && wizardOptions.SurroundWithBraces)
                {
                    SurroundWithBraces = true;
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Defines the client function OnClearButtonClick, which runs the builder's clear
            // script and returns false; registering with the Page type and a fixed key places the
            // block on the page once.
            ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "ClearButtonClick", "function OnClearButtonClick() {" + expressionBuilder.ClearExpressionTextBoxClientScript + ";return false;}", true);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Builds a new options object from the query rather than using the cached
            // WizardOptions; the titles and description are applied only when non-empty, so other
            // values stay as they are.
            var wizardOptions = new WorkflowExpressionWizardOptions(this, Request.Url.Query);
            if (!string.IsNullOrEmpty(wizardOptions.PageTitle))
            {
                this.Title = wizardOptions.PageTitle;
            }
            if (!string.IsNullOrEmpty(wizardOptions.WizardTitle))
            {
                WizardForm.ActivePage.Title = wizardOptions.WizardTitle;
            }
            if (!string.IsNullOrEmpty(wizardOptions.WizardDescription))
            {
                WizardForm.ActivePage.Description = wizardOptions.WizardDescription;
            }
            base.Render(writer);
        }


        /// <summary>
        /// Shows a success message through IUIService only when page validation passed; when no
        /// such service is available, nothing is shown.
        /// </summary>
        protected void OnValidateButtonClick(object sender, EventArgs e)
        {
            if (this.Page.IsValid)
            {
                IUIService service = this.GetService<IUIService>();
                if (service != null)
                {
                    service.ShowMessage("The expression was validated successfully.");
                }
            }
        }
       
        /// <summary>
        /// Wraps the base resolution service so that a null parent yields a new empty object
        /// instead of a lookup; BaseQuery and calls with a parent pass through to the inner
        /// service.
        /// </summary>
        protected override IComponentResolutionService CreateComponentResolutionService()
        {
            return new WorkflowExpressionWizardComponentResolutionService(base.CreateComponentResolutionService());
        }

        /// <summary>
        /// Fills the argument list in a fixed order: the workflow, then the activity and the form
        /// when their ids are set, then the provider input. Without a workflow, the activity and
        /// form are skipped, but provider input can still be added. Example: a stored workflow id
        /// and form id, with no activity id and no provider, give [workflow, form].
        /// </summary>
        private void OnExpressionBuilderRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            var expressionBuilder = ExpressionBuilder;

            Workflow workflow = GetWorkflow();
            ArrayList args = new ArrayList();
            if (workflow != null)
            {
                args.Add(workflow);
                if (ActivityId != Guid.Empty)
                {
                    args.Add(workflow.GetActivity(ActivityId));
                }
                if (FormId != Guid.Empty)
                {
                    args.Add(workflow.GetForm(FormId));
                }
            }

            string inputProvider = InputProvider;

            if (!string.IsNullOrEmpty(inputProvider))
            {
                // Type.GetType returns null for a name it cannot resolve, and that case is
                // skipped; a resolved type is used only if it is a concrete class implementing
                // IRuntimeExpressionInputProvider, and Activator.CreateInstance then needs a
                // public parameterless constructor.
                Type providerType = Type.GetType(inputProvider);
                if (providerType != null
                    && providerType.IsClass
                    && !providerType.IsAbstract
                    && typeof(IRuntimeExpressionInputProvider).IsAssignableFrom(providerType))
                {
                    IRuntimeExpressionInputProvider provider = (IRuntimeExpressionInputProvider)Activator.CreateInstance(providerType);
                    args.Add(provider.GetInput());
                }
            }

            e.RuntimeArguments = args.ToArray();
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            // When validation on close was requested, an invalid page makes the handler return, so
            // the dialog renders again instead of closing.
            if (ValidateOnClose && !this.Page.IsValid)
                return;

            string expression = expressionBuilder.Expression;

            // Example: in String format with swb=1, the text " a + b " becomes "{ a + b }"; an
            // empty expression is returned as it is.
            if (!string.IsNullOrEmpty(expression) && SurroundWithBraces)
            {
                expression = "{ " + expression.Trim() + " }";
            }

            // Replaces the page output with a small script page: the expression, encoded as a
            // JavaScript string, goes into window.returnValue; closeDialog on the top window is
            // used when it exists, and window.close otherwise. Response.End stops the rest of the
            // page from rendering.
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");
            Response.Write(JsUtil.EncloseJsValueString(expression));
            Response.Write(";\n");
            Response.Write("if (top.window.closeDialog) top.closeDialog(window); else window.close();\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("if (top.window.closeDialog) top.closeDialog(window); else window.close();\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        /// <summary>
        /// Returns null when no workflow id was stored; otherwise it gets the design service
        /// through GetServiceWithCheck and asks it for the workflow.
        /// </summary>
        protected Workflow GetWorkflow()
        {
            if (WorkflowId != Guid.Empty)
            {
                return Engine.GetServiceWithCheck<IWorkflowDesignService>().GetWorkflow(WorkflowId);
            }
            return null;
        }

        /// <summary>
        /// Loads one of two user controls by path and gives it the id ExpressionBuilder, the same
        /// id OnInit searches for on the page.
        /// </summary>
        private WorkflowExpressionBuilderBase CreateWorkflowExpressionBuilder(bool useCodeExpressionEditor)
        {
            String controlName = useCodeExpressionEditor ? "~/Web/UI/Expressions/WorkflowCodeExpressionBuilder.ascx" : "~/Web/UI/Expressions/WorkflowExpressionBuilder.ascx";
            WorkflowExpressionBuilderBase builder = (WorkflowExpressionBuilderBase)LoadControl(controlName);
            builder.ID = "ExpressionBuilder";
            return builder;
        }

        // Nested Types

        private class WorkflowExpressionWizardComponentResolutionService : IComponentResolutionService
        {
            // Fields
            private IComponentResolutionService innerComponentResolutionService;

            // Methods
            public WorkflowExpressionWizardComponentResolutionService(IComponentResolutionService innerComponentResolutionService)
            {
                this.innerComponentResolutionService = innerComponentResolutionService;
            }

            // Properties
            public string BaseQuery
            {
                get
                {
                    return this.innerComponentResolutionService.BaseQuery;
                }
            }

            // Methods
            public object GetComponent(IComponentDesignerHost host, object parent)
            {
                // A null parent never reaches the inner service; a new plain object is returned in
                // its place.
                if (parent != null)
                {
                    return this.innerComponentResolutionService.GetComponent(host, parent);
                }
                return new object();
            }
        }
    }
}

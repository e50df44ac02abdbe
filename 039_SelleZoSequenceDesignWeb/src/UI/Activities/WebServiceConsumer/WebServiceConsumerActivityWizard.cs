/*
 * Edits which web service consumer definition and method a WebServiceConsumerActivity calls. A
 * list on page 1 picks the definition, and a method binding editor on page 2 holds the service,
 * signature, bindings, credentials and one-way flag. On the first request OnPreRender copies the
 * activity's MethodDefinition into both controls, and SaveTo copies them back. When the editor
 * asks for a factory, the selected definition is compiled. A definition hash kept in view state
 * detects a change of definition, and stale bindings are then invalidated.
 */
namespace SelleZo.Sequence.Design.Web.UI.Activities.WebServiceConsumer
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using SelleZo.Rad.Web.UI;

    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Linq;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Dynamic;
    using SelleZo.Sequence.Design.Web.UI.Web.Services;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Web.Services;

    using MethodBindingEditor = SelleZo.Sequence.Design.Web.UI.Dynamic.MethodBindingEditor;

    using WorkflowExpressionWizardOptions = SelleZo.Sequence.Design.Web.UI.Expressions.WorkflowExpressionWizardOptions;

    public class WebServiceConsumerActivityWizard : ActivityWizardView
    {
        private const int UseExistingWebServicePageIndex = 1;
        private const int MethodBindingPageIndex = 2;

        /// <summary>
        /// Per-instance guard so the handlers are attached once; the flag is not persisted, so
        /// attaching happens again on each request.
        /// </summary>
        private bool eventsAttached;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage ActivityDetailsPage;
        protected WizardTemplatedPage UseExistingWebServicePage;
        protected WizardTemplatedPage MethodBindingPage;

        /// <summary>
        /// The first read attaches the handlers, so anything that reads Wizard, including Render
        /// below, hooks up the editor's factory and runtime requests.
        /// </summary>
        public override WizardForm Wizard
        {
            get
            {
                if (!this.eventsAttached)
                {
                    this.AttachEvents();
                }

                return this.WizardForm;
            }
        }

        /// <summary>
        /// Details open on the method binding page.
        /// </summary>
        protected override int DefaultDetailsPageIndex
        {
            get { return WebServiceConsumerActivityWizard.MethodBindingPageIndex; }
        }

        private WebServiceConsumerActivity Activity
        {
            get { return (WebServiceConsumerActivity)Host.WorkflowElement; }
        }

        private WsConsumersList WsConsumersList
        {
            get { return this.WizardForm.WizardPages[WebServiceConsumerActivityWizard.UseExistingWebServicePageIndex].FindControl<WsConsumersList>("WsConsumersList"); }
        }

        private MethodBindingEditor MethodBinding
        {
            get { return this.WizardForm.WizardPages[WebServiceConsumerActivityWizard.MethodBindingPageIndex].FindControl<MethodBindingEditor>("MethodBinding"); }
        }

        private WebServiceConsumerDefinition SelectedDefinition
        {
            get { return this.WsConsumersList.SelectedDefinition; }
        }

        /// <summary>
        /// Hash of the definition last compiled, kept in view state so it survives postbacks; empty
        /// until the first factory request.
        /// </summary>
        private string DefinitionHash
        {
            get { return this.ViewState.Get<string>("DefinitionHash"); }
            set { this.ViewState.Set("DefinitionHash", value); }
        }

        /// <summary>
        /// Base data is saved first. With no definition selected the method is left untouched;
        /// otherwise every editor value replaces the stored one, and the factory name comes from
        /// the definition.
        /// </summary>
        public override void SaveTo(Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            WebServiceConsumerDefinition definition = SelectedDefinition;

            if (definition != null)
            {
                var editor = MethodBinding;
                MethodDefinition method = ((WebServiceConsumerActivity)workflowElement).Method;
                method.FactoryName = definition.Name;
                method.TypeName = editor.ServiceName;
                method.Signature = editor.Signature;
                method.Bindings = editor.BindingsXml;
                method.CredentialType = editor.CredentialType;
                method.CredentialName = editor.CredentialName;
                method.AuthenticationType = editor.AuthenticationType;
                method.IsOneWay = editor.IsOneWay;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Loads the stored method into the controls only on the first request; postbacks leave
            // the controls as they are.
            if (!Page.IsPostBack)
            {
                MethodDefinition method = Activity.Method;

                WsConsumersList.SelectedDefinitionName = method.FactoryName;

                var editor = MethodBinding;
                editor.ServiceName = method.TypeName;
                editor.Signature = method.Signature;
                editor.BindingsXml = method.Bindings;
                editor.CredentialType = method.CredentialType;
                editor.CredentialName = method.CredentialName;
                editor.AuthenticationType = method.AuthenticationType;
                editor.IsOneWay = method.IsOneWay;
            }

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // On the binding page the title names the selected definition.
            if (Wizard.ActivePageIndex == WebServiceConsumerActivityWizard.MethodBindingPageIndex)
            {
                WebServiceConsumerDefinition definition = SelectedDefinition;
                if (definition != null)
                {
                    Wizard.ActivePage.Title = string.Format("Web Service Consumer \"{0}\" Request Bindings", definition.Name);
                }
            }

            base.Render(writer);
        }

        private void AttachEvents()
        {
            WizardForm.Command += this.OnWizardFormCommand;
            MethodBinding.RetrieveFactory += this.OnMethodBindingRetrieveFactory;
            MethodBinding.RetrieveRuntime += this.OnMethodBindingRetrieveRuntime;
            this.eventsAttached = true;
        }

        private void OnWizardFormCommand(object sender, WizardFormCommandEventArgs e)
        {
        }

        /// <summary>
        /// A stored hash that differs from the selected definition's hash means the definition
        /// changed, so the editor's bindings are invalidated; an empty stored hash, as on the first
        /// request, skips this. For example, stored A with current B invalidates and then stores B,
        /// while stored A with current A keeps the bindings. A compile failure is traced and its
        /// message shown, and the editor's Factory is then not set.
        /// </summary>
        private void OnMethodBindingRetrieveFactory(object sender, EventArgs e)
        {
            WebServiceConsumerDefinition definition = SelectedDefinition;
            if (definition != null)
            {
                string definitionHash = DefinitionHash;
                if (!string.IsNullOrEmpty(definitionHash) && definition.HashString != definitionHash)
                {
                    MethodBinding.Invalidate();
                }

                DefinitionHash = definition.HashString;

                try
                {
                    var factory = PreCompiledWebServiceFactory.Compile(this, "WebServiceConsumerProvider", definition);
                    MethodBinding.Factory = factory;
                }
                catch (Exception ex)
                {
                    DiagnosticUtility.Designtime.TraceErrorData(ex);
                    Host.GetService<IUIService>().ShowError(ex.Message);
                }
            }
        }

        private void OnMethodBindingRetrieveRuntime(object sender, SelleZo.Sequence.Design.Web.UI.Expressions.RetrieveExpressionArgumentsEventArgs e)
        {
            // Expressions in the bindings resolve against the activity being edited.
            e.RuntimeArguments = new object[] { Host.WorkflowElement };
        }
    }
}

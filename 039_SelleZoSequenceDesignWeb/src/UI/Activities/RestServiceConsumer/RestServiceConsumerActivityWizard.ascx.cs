/*
 * Wizard for a REST service consumer activity, in which the user picks an existing consumer
 * definition on page 1 and binds the request on page 2, the default details page. The Wizard
 * getter wires the method-binding editor's factory and runtime events once per request, before
 * returning the form. On the first, non-postback render, the activity's method settings fill the
 * list and the editor, and SaveTo copies the editor's values back onto the method. When the editor
 * asks for a factory, the selected definition is compiled, and a change in its hash since the last
 * compile invalidates the bindings.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Design.Web.UI.Activities.RestServiceConsumer;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.ServiceModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.ServiceModel;


    namespace SelleZo.Sequence.Design.Web.UI.Activities.RestServiceConsumer
{
    public partial class RestServiceConsumerActivityWizard : ActivityWizardView, IServiceConsumerDefinitionEditor
    {
        /// <summary>
        /// Fixed positions in WizardForm.WizardPages; the page lookups and DefaultDetailsPageIndex
        /// depend on them, so reordering the pages in the .ascx needs matching changes here.
        /// </summary>
        private static int UseExistingRestServicePageIndex = 1;
        private static int MethodBindingPageIndex = 2;


        /// <summary>
        /// A plain field, not in ViewState, so it starts false on each request and the events are
        /// attached again on that request's first Wizard access.
        /// </summary>
        private bool eventsAttached;


        /// <summary>
        /// Hash of the definition last compiled, kept in ViewState across postbacks so a later
        /// request can tell whether the selected definition changed.
        /// </summary>
        private string DefinitionHash
        {
            get { return this.ViewState.Get<string>("DefinitionHash"); }
            set { this.ViewState.Set("DefinitionHash", value); }
        }



        public override WizardForm Wizard
        {
            get
            {
                // Attaching lazily here means the MethodBinding control must already exist in page
                // 2 the first time the base class asks for the form.
                if (eventsAttached == false)
                    AttachEvents();

                return WizardForm;
            }
        }


        protected override int DefaultDetailsPageIndex
        {
            get { return MethodBindingPageIndex; }
        }


        private RestServiceConsumerActivity Activity
        {
            get { return (RestServiceConsumerActivity)Host.WorkflowElement; }
        }


        private RestConsumersList ConsumersList
        {
            // Found by ID inside page 1 on each access rather than cached.
            get { return WizardForm.WizardPages[UseExistingRestServicePageIndex].FindControl<RestConsumersList>("ConsumersList"); }
        }


        private MethodBindingEditor MethodBinding
        {
            get { return WizardForm.WizardPages[MethodBindingPageIndex].FindControl<MethodBindingEditor>("MethodBinding"); }
        }


        /// <summary>
        /// May be null; Render and OnMethodBindingRetrieveFactory test for that before using it.
        /// </summary>
        private ServiceConsumerDefinition Definition
        {
            get { return ConsumersList.SelectedDefinition; }
        }



        /// <summary>
        /// Copies the chosen consumer definition and the request bindings into the activity's
        /// method, including the authentication type loaded in OnPreRender.
        /// </summary>
        public override void SaveTo(Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            ServiceConsumerDefinition definition = this.Definition;
            MethodBindingEditor methodBinding = this.MethodBinding;

            // The cast requires a RestServiceConsumerActivity, and the base SaveTo has already run
            // before the method fields are overwritten.
            MethodDefinition method = ((RestServiceConsumerActivity)workflowElement).Method;
            method.FactoryName = definition.Name;
            method.TypeName = methodBinding.ServiceName;
            method.Signature = methodBinding.Signature;
            method.Bindings = methodBinding.BindingsXml;
            method.CredentialType = methodBinding.CredentialType;
            method.CredentialName = methodBinding.CredentialName;
            method.AuthenticationType = methodBinding.AuthenticationType;
            method.IsOneWay = methodBinding.IsOneWay;
        }


        protected override void OnInit(EventArgs e)
        {
            // Makes this control available through the host as the source of the selected consumer
            // definition.
            Host.AddService(typeof(IServiceConsumerDefinitionEditor), this);

            base.OnInit(e);
        }


        protected override void OnPreRender(EventArgs e)
        {

            // Filling only on the first request keeps postbacks from overwriting the user's
            // choices in the list and editor; it happens before base.OnPreRender.
            if (Page.IsPostBack == false)
            {
                MethodDefinition method = this.Activity.Method;

                ConsumersList.SelectedDefinitionName = method.FactoryName;

                MethodBindingEditor mb = MethodBinding;
                mb.ServiceName = method.TypeName;
                mb.Signature = method.Signature;
                mb.BindingsXml = method.Bindings;
                mb.CredentialType = method.CredentialType;
                mb.CredentialName = method.CredentialName;
                mb.AuthenticationType = method.AuthenticationType;
                mb.IsOneWay = method.IsOneWay;
            }


            base.OnPreRender(e);
        }


        protected override void Render(HtmlTextWriter writer)
        {
            // The title is set at render time, so it follows this request's selection, e.g. a
            // definition named Orders gives REST Service Consumer "Orders" Request Bindings.
            if (WizardForm.ActivePageIndex == MethodBindingPageIndex)
            {
                ServiceConsumerDefinition definition = this.Definition;
                if (definition != null)
                {
                    WizardForm.ActivePage.Title = string.Format("REST Service Consumer \"{0}\" Request Bindings",
                        definition.Name);
                }
            }

            base.Render(writer);
        }


        private void OnMethodBindingRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            // The workflow element is handed over as the only runtime argument for the editor's
            // expressions.
            e.RuntimeArguments = new object[] { this.Host.WorkflowElement };
        }


        private void OnMethodBindingRetrieveFactory(object sender, EventArgs e)
        {
            ServiceConsumerDefinition definition = this.Definition;

            if (definition != null)
            {
                string hash = this.DefinitionHash;
                // An empty stored hash means no earlier compile, so the first call never
                // invalidates; e.g. stored A and current B invalidates the bindings, and B is then
                // stored.
                if (string.IsNullOrEmpty(hash) == false && definition.HashString != hash)
                {
                    MethodBinding.Invalidate();
                }
                DefinitionHash = definition.HashString;

                try
                {
                    // If Compile throws, Factory keeps its previous value, and the error is traced
                    // and shown through IUIService.
                    MethodBinding.Factory =
                        PreCompiledServiceFactory.Compile(this, "RestWcfServiceConsumerProvider", definition);
                }
                catch (Exception ex)
                {
                    DiagnosticUtility.Designtime.TraceErrorData(ex);
                    Host.GetService<IUIService>().ShowError(ex.Message);
                }
            }
        }


        /// <summary>
        /// The handlers are added with +=, so repeated calls would attach them twice;
        /// eventsAttached limits this to one call per request.
        /// </summary>
        private void AttachEvents()
        {
            MethodBinding.RetrieveFactory += new EventHandler(OnMethodBindingRetrieveFactory);
            MethodBinding.RetrieveRuntime += new EventHandler<RetrieveExpressionArgumentsEventArgs>(OnMethodBindingRetrieveRuntime);
            eventsAttached = true;
        }


        #region IServiceConsumerDefinitionEditor Members

        ServiceConsumerDefinition IServiceConsumerDefinitionEditor.SelectedDefinition
        {
            get { return this.Definition; }
        }

        #endregion
    }
}

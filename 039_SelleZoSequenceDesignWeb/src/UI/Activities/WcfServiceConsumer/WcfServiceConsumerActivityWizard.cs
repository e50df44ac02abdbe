/*
 * Wizard view that lets a user pick a WCF service consumer definition from a list on page 1 and
 * bind one of its methods on page 2, then writes the result into the activity's MethodDefinition.
 * On the first request OnPreRender copies the stored method into the list and the binding editor,
 * and SaveTo copies them back. The binding editor asks for a compiled service factory and for
 * runtime arguments through two events, which are wired the first time Wizard is read. A
 * view-state hash of the last compiled definition lets the editor be invalidated when the
 * definition changes between requests.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Designers;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.ServiceModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.ServiceModel;

namespace SelleZo.Sequence.Design.Web.UI.Activities.WcfServiceConsumer
{
    public class WcfServiceConsumerActivityWizard : ActivityWizardView, IServiceConsumerDefinitionEditor
    {
        /// <summary>
        /// Page indexes must match the order of pages in the wizard's user control, because
        /// ConsumersList and MethodBinding find their controls by these positions.
        /// </summary>
        const int UseExistingServicePageIndex = 1;

        const int MethodBindingPageIndex = 2;

        /// <summary>
        /// This is a plain field, not view state, so each new control instance on a request
        /// attaches the handlers again on its first read of Wizard.
        /// </summary>
        bool eventsAttached = false;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage ActivityDetailsPage;
        protected WizardTemplatedPage UseExistingWcfServicePage;
        protected WizardTemplatedPage MethodBindingPage;

        public override WizardForm Wizard
        {
            get
            {
                // The first read attaches the binding editor handlers, and later reads on the same
                // instance skip this step.
                if (false == this.eventsAttached)
                {
                    this.AttachEvents();
                }

                return this.WizardForm;
            }
        }

        protected override int DefaultDetailsPageIndex
        {
            get
            {
                return MethodBindingPageIndex;
            }
        }

        private WcfServiceConsumerActivity Activity
        {
            get
            {
                return (WcfServiceConsumerActivity)this.Host.WorkflowElement;
            }
        }

        private WcfConsumersList ConsumersList
        {
            get
            {
                // The control is found by ID inside the page at UseExistingServicePageIndex, so
                // renaming it in the markup breaks this lookup.
                return this.WizardForm.WizardPages[UseExistingServicePageIndex].FindControl<WcfConsumersList>("ConsumersList");
            }
        }

        private MethodBindingEditor MethodBinding
        {
            get
            {
                return this.WizardForm.WizardPages[MethodBindingPageIndex].FindControl<MethodBindingEditor>("MethodBinding");
            }
        }

        internal ServiceConsumerDefinition SelectedDefinition
        {
            get
            {
                return this.ConsumersList.SelectedDefinition;
            }
        }

        string DefinitionHash
        {
            get
            {
                // Holds the HashString of the definition used for the last factory compile, kept
                // across postbacks in view state.
                return this.ViewState.Get<string>("DefinitionHash");
            }

            set
            {
                this.ViewState.Set<string>("DefinitionHash", value);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Registers this wizard with the host so other controls can read the selected
            // definition through IServiceConsumerDefinitionEditor.
            this.Host.AddService(typeof(IServiceConsumerDefinitionEditor), this);
        }

        public override void SaveTo(Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            ServiceConsumerDefinition definition = this.SelectedDefinition;
            // Without a selected definition only the base fields are saved, and the existing
            // method settings are left unchanged.
            if (null != definition)
            {
                MethodBindingEditor editor = this.MethodBinding;
                WcfServiceConsumerActivity service = (WcfServiceConsumerActivity)workflowElement;

                MethodDefinition method = service.Method;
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
            // This runs only on the first request, so on postbacks the list and editor keep what
            // the user entered instead of being overwritten from the stored activity.
            if (false == this.Page.IsPostBack)
            {
                var method = this.Activity.Method;
                this.ConsumersList.SelectedDefinitionName = method.FactoryName;

                var editor = this.MethodBinding;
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
            // The binding page title names the selected consumer and is set just before rendering,
            // so it reflects the selection made during this request.
            if (this.Wizard.ActivePageIndex == MethodBindingPageIndex)
            {
                ServiceConsumerDefinition definition = this.SelectedDefinition;
                if (null != definition)
                {
                    this.Wizard.ActivePage.Title = string.Format("WCF Consumer \"{0}\" Request Bindings", definition.Name);
                }
            }

            base.Render(writer);
        }

        private void AttachEvents()
        {
            this.MethodBinding.RetrieveFactory += this.OnMethodBindingRetrieveFactory;
            this.MethodBinding.RetrieveRuntime += this.OnMethodBindingRetrieveRuntime;

            eventsAttached = true;
        }

        void OnMethodBindingRetrieveFactory(object sender, EventArgs e)
        {
            ServiceConsumerDefinition definition = this.SelectedDefinition;
            if (null != definition)
            {
                var oldHash = this.DefinitionHash;
                // For example, a stored hash "A" with a newly selected definition hashed "B"
                // invalidates the editor, while an empty stored hash on the first compile does
                // not.
                if (false == string.IsNullOrEmpty(oldHash) && definition.HashString != oldHash)
                {
                    this.MethodBinding.Invalidate();
                }

                this.DefinitionHash = definition.HashString;

                // A failed compile is traced and shown to the user, and the editor's Factory stays
                // as it was.
                try
                {
                    this.MethodBinding.Factory = PreCompiledServiceFactory.Compile(this, "WcfServiceConsumerProvider", definition);
                }
                catch (Exception ex)
                {
                    DiagnosticUtility.Designtime.TraceErrorData(ex);
                    this.Host.GetService<IUIService>().ShowError(ex.Message);
                }
            }
        }

        void OnMethodBindingRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            // The edited workflow element is given to the binding editor as its only runtime
            // argument.
            e.RuntimeArguments = new object[] { this.Host.WorkflowElement };
        }

        /// <summary>
        /// This explicit implementation exposes the internal SelectedDefinition to code that
        /// obtains this wizard as a host service.
        /// </summary>
        ServiceConsumerDefinition IServiceConsumerDefinitionEditor.SelectedDefinition
        {
            get
            {
                return this.SelectedDefinition;
            }
        }
    }
}

/*
 * Edits an RFC consumer activity in a wizard where the user picks an SAP consumer definition on
 * one page and binds its method on another. On the first request, OnPreRender copies the
 * activity's stored method definition into the consumers list and the binding editor. SaveTo
 * copies the editor's values back into the activity, but only when a consumer is selected. The
 * binding editor gets its factory and runtime arguments through two events that the Wizard getter
 * attaches lazily. A hash of the consumer, kept in view state, lets a later postback detect a
 * changed selection.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.SAPConnector.Activities;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Activities.RfcConsumer
{
    public class RfcConsumerActivityWizard : ActivityWizardView
    {
        /// <summary>
        /// These are positions in WizardForm.WizardPages. The consumers list and the binding editor
        /// are looked up on these pages by index, so the values must match the wizard's page order.
        /// </summary>
        private const int UseExistingServicePageIndex = 1;
        private const int MethodBindingPageIndex = 2;

        /// <summary>
        /// A plain field that is not kept in view state, so the handlers are attached once per
        /// control instance, which means once per request.
        /// </summary>
        private bool eventsAttached;

        #region Wizard UI

        protected WizardForm WizardForm;
        protected WizardTemplatedPage ActivityDetailsPage;
        protected WizardTemplatedPage UseExistingSAPConsumerPage;
        protected WizardTemplatedPage MethodBindingPage;

        public override WizardForm Wizard
        {
            get
            {
                // Whoever first reads Wizard triggers the wiring, so MethodBinding must already be
                // findable at that point.
                if (!this.eventsAttached)
                {
                    this.AttachEvents();
                }

                return this.WizardForm;
            }
        }

        #endregion

        protected override int DefaultDetailsPageIndex
        {
            get
            {
                return MethodBindingPageIndex;
            }
        }

        private RfcConsumerActivity Activity
        {
            get
            {
                return (RfcConsumerActivity)this.Host.WorkflowElement;
            }
        }

        private SAPConsumersList ConsumersList
        {
            get
            {
                return this.WizardForm.WizardPages[UseExistingServicePageIndex].FindControl<SAPConsumersList>("ConsumersList");
            }
        }

        private MethodBindingEditor MethodBinding
        {
            get
            {
                return this.WizardForm.WizardPages[MethodBindingPageIndex].FindControl<MethodBindingEditor>("MethodBinding");
            }
        }

        internal SAPConsumerDefinition SelectedDefinition
        {
            get
            {
                return this.ConsumersList.SelectedDefinition;
            }
        }

        /// <summary>
        /// Holds the hash of the consumer definition that was last used to build the factory. It
        /// lives in view state so it survives postbacks and can be compared with the current
        /// selection.
        /// </summary>
        private string DefinitionHash
        {
            get
            {
                return this.ViewState.Get<string>("DefinitionHash");
            }
            set
            {
                this.ViewState.Set<string>("DefinitionHash", value);
            }
        }

        /// <summary>
        /// With no consumer selected, only the base save runs and the method definition keeps its
        /// earlier values. FactoryName takes the consumer's name, and every other field comes from
        /// the binding editor.
        /// </summary>
        public override void SaveTo(Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            SAPConsumerDefinition consumer = this.SelectedDefinition;
            if (consumer != null)
            {
                MethodBindingEditor bindingsEditor = this.MethodBinding;
                MethodDefinition definition = ((RfcConsumerActivity)workflowElement).Method;

                definition.FactoryName = consumer.Name;
                definition.TypeName = bindingsEditor.ServiceName;
                definition.Signature = bindingsEditor.Signature;
                definition.Bindings = bindingsEditor.BindingsXml;
                definition.CredentialType = bindingsEditor.CredentialType;
                definition.CredentialName = bindingsEditor.CredentialName;
                definition.AuthenticationType = bindingsEditor.AuthenticationType;
                definition.IsOneWay = bindingsEditor.IsOneWay;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The stored definition is pushed into the controls only on the first request. On
            // postbacks the controls keep the user's edits, which SaveTo later reads back.
            if (!Page.IsPostBack)
            {
                MethodDefinition definition = this.Activity.Method;

                this.ConsumersList.SelectedDefinitionName = definition.FactoryName;

                MethodBindingEditor bindingsEditor = this.MethodBinding;
                bindingsEditor.ServiceName = definition.TypeName;
                bindingsEditor.Signature = definition.Signature;
                bindingsEditor.BindingsXml = definition.Bindings;
                bindingsEditor.CredentialType = definition.CredentialType;
                bindingsEditor.CredentialName = definition.CredentialName;
                bindingsEditor.AuthenticationType = definition.AuthenticationType;
                bindingsEditor.IsOneWay = definition.IsOneWay;
            }

            // On the binding page the title names the consumer; for example, a consumer named
            // Orders gives: SAP Consumer "Orders" Request Bindings.
            if (this.Wizard.ActivePageIndex == MethodBindingPageIndex)
            {
                SAPConsumerDefinition consumer = this.SelectedDefinition;
                if (consumer != null)
                {
                    this.Wizard.ActivePage.Title = string.Format("SAP Consumer \"{0}\" Request Bindings", consumer.Name);
                }
            }

            base.OnPreRender(e);
        }

        #region Event handlers

        private void AttachEvents()
        {
            this.MethodBinding.RetrieveFactory += new EventHandler(OnMethodBindingRetrieveFactory);
            this.MethodBinding.RetrieveRuntime += new EventHandler<RetrieveExpressionArgumentsEventArgs>(OnMethodBindingRetrieveRuntime);

            this.eventsAttached = true;
        }

        private void OnMethodBindingRetrieveFactory(object sender, EventArgs e)
        {
            // Without a selection no factory is built, and the editor keeps whatever Factory it
            // already had.
            var consumer = this.SelectedDefinition;
            if (consumer == null)
            {
                // no consumer selected
                return;
            }

            var providerName = "SAPConsumerFactoryProvider";
            
            var definitionHashString = this.DefinitionHash;
            // An empty stored hash means no factory was built before, so nothing is invalidated.
            // Only a non-empty hash that differs, as after picking another consumer, discards the
            // current bindings before the new factory is assigned.
            if (!String.IsNullOrEmpty(definitionHashString) && consumer.HashString != definitionHashString)
            {
                this.MethodBinding.Invalidate();
            }

            this.DefinitionHash = consumer.HashString;

            // A compile failure is traced and shown to the user instead of propagating, and
            // Factory is left unchanged.
            try
            {
                this.MethodBinding.Factory = PreCompiledSAPConsumerFactory.Compile(this, providerName, consumer);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Designtime.TraceErrorData(ex);
                this.Host.GetService<IUIService>().ShowError(ex.Message);
            }
        }

        private void OnMethodBindingRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            // The expression runtime receives the workflow element being edited as its only
            // argument.
            e.RuntimeArguments = new object[] { this.Host.WorkflowElement };
        }

        #endregion
    }
}

/*
 * Shared logic for web service listener wizards. Subclasses supply the page positions and the list
 * and binding-editor controls. This class loads the activity's method into those controls on the
 * first request, saves it back in SaveTo, and answers the binding editor's requests for a factory
 * and runtime arguments. The factory is compiled from the selected listener definition, and a hash
 * kept in view state shows whether the definition changed since the last compile.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Designers;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.Web.Services;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Meta.Security;
using SelleZo.Sequence.Web.Services;

namespace SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener
{
    public abstract class WebServiceListenerActivityWizardBase : ActivityWizardView
    {
        /// <summary>
        /// Subclasses return positions in their own wizard form, and MethodBindingPageIndex also
        /// becomes the default details page.
        /// </summary>
        protected abstract int UseExistingWebServicePageIndex { get; }

        protected abstract int MethodBindingPageIndex { get; }

        protected abstract WsListenersList WsListenersList { get; }

        protected abstract MethodBindingEditor MethodBinding { get; }

        protected WebServiceListenerActivity Activity
        {
            get
            {
                return (WebServiceListenerActivity)this.Host.WorkflowElement;
            }
        }

        protected override int DefaultDetailsPageIndex
        {
            get
            {
                return this.MethodBindingPageIndex;
            }
        }

        protected WebServiceListenerDefinition SelectedDefinition
        {
            get
            {
                // SaveTo and the factory handler do nothing when this returns null.
                return this.WsListenersList.SelectedDefinition;
            }
        }

        string DefinitionHash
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
        /// Only the factory name, type name, signature and bindings are saved; any other method
        /// settings stay as they were.
        /// </summary>
        public override void SaveTo(Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            WebServiceListenerDefinition definition = this.SelectedDefinition;
            if (null != definition)
            {
                MethodBindingEditor editor = this.MethodBinding;
                WebServiceListenerActivity listener = (WebServiceListenerActivity)workflowElement;

                MethodDefinition method = listener.Method;
                method.FactoryName = definition.Name;
                method.TypeName = editor.ServiceName;
                method.Signature = editor.Signature;
                method.Bindings = editor.BindingsXml;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Handlers are attached after the base creates its child controls, so the binding
            // editor the subclass looks up already exists.
            this.AttachEvents();
        }

        protected override void OnPreRender(EventArgs e)
        {
            // This runs only on the first request, so postbacks keep what the user has changed in
            // the list and editor.
            if (false == this.Page.IsPostBack)
            {
                var method = this.Activity.Method;
                this.WsListenersList.SelectedDefinitionName = method.FactoryName;
                this.MethodBinding.ServiceName = method.TypeName;
                this.MethodBinding.Signature = method.Signature;
                this.MethodBinding.BindingsXml = method.Bindings;
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Virtual so a subclass can add handlers; an override should call this to keep the factory
        /// and runtime handlers.
        /// </summary>
        protected virtual void AttachEvents()
        {
            this.MethodBinding.RetrieveFactory += this.OnMethodBindingRetrieveFactory;
            this.MethodBinding.RetrieveRuntime += this.OnMethodBindingRetrieveRuntime;
        }

        void OnMethodBindingRetrieveFactory(object sender, EventArgs e)
        {
            WebServiceListenerDefinition definition = this.SelectedDefinition;
            if (null != definition)
            {
                var oldHash = this.DefinitionHash;
                // A changed definition invalidates earlier bindings: a stored hash "A" with a
                // selected hash "B" triggers Invalidate, while an empty stored hash does not.
                if (false == string.IsNullOrEmpty(oldHash) && definition.HashString != oldHash)
                {
                    this.MethodBinding.Invalidate();
                }

                this.DefinitionHash = definition.HashString;

                // Compile failures are traced and shown instead of propagating, and the editor
                // keeps its previous Factory.
                try
                {
                    this.MethodBinding.Factory = PreCompiledWebServiceFactory.Compile(this, "WebServiceListenerProvider", definition);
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
            // Gives the binding editor the edited workflow element as its only runtime argument.
            e.RuntimeArguments = new object[] { this.Host.WorkflowElement };
        }
    }
}

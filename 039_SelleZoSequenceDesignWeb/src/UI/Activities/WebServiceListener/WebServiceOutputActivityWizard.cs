/*
 * Wizard for the web service output activity, which is tied to a chosen web service input activity
 * in the same workflow. A drop-down on the binding page lists the workflow's input activities, and
 * the selected ID is kept in view state. The binding editor takes its service name, signature and
 * factory from that input activity's method. OnPreRender fills the controls on the first request,
 * the drop-down handler reloads them when the selection changes, and SaveTo writes the reference
 * and method back, refusing to save without a resolvable input activity. Handlers are wired on the
 * first read of Wizard.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Designers;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener
{
    public class WebServiceOutputActivityWizard : ActivityWizardView
    {
        /// <summary>
        /// The binding page also holds the input activity drop-down, and both controls are found by
        /// ID at this position.
        /// </summary>
        const int MethodBindingPageIndex = 1;

        /// <summary>
        /// This is an instance field, so each new control instance attaches its handlers once, on
        /// its first read of Wizard.
        /// </summary>
        bool eventsAttached = false;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage ActivityDetailsPage;
        protected WizardTemplatedPage MethodBindingPage;
        protected UpdateProgress UpdateProgress1;

        public override WizardForm Wizard
        {
            get
            {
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

        private WebServiceOutputActivity Activity
        {
            get
            {
                return (WebServiceOutputActivity)this.Host.WorkflowElement;
            }
        }

        private Guid InputActivityId
        {
            get
            {
                // Kept in view state so the chosen input activity survives postbacks.
                return this.ViewState.Get<Guid>("InputActivityId");
            }
            set
            {
                this.ViewState.Set<Guid>("InputActivityId", value);
            }
        }

        private WebServiceInputActivity InputActivity
        {
            get
            {
                // Guid.Empty means no input is chosen; an ID that belongs to another activity type
                // also yields null because of the as cast.
                if (this.InputActivityId != Guid.Empty)
                {
                    return this.Activity.Workflow.GetActivity(this.InputActivityId) as WebServiceInputActivity;
                }
                else
                {
                    return null;
                }
            }
        }

        private MethodBindingEditor MethodBinding
        {
            get
            {
                return this.WizardForm.WizardPages[MethodBindingPageIndex].FindControl<MethodBindingEditor>("MethodBinding");
            }
        }

        private DropDownList InputActivityDropDownList
        {
            get
            {
                return this.WizardForm.WizardPages[MethodBindingPageIndex].FindControl<DropDownList>("InputActivityDropDownList");
            }
        }

        public override void SaveTo(Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            WebServiceOutputActivity outputActivity = (WebServiceOutputActivity)workflowElement;
            // The reference is built from the stored ID, so that ID must resolve to an input
            // activity first.
            Guid inputActivityId = this.InputActivityId;

            if (null == this.InputActivity)
            {
                // Saving with no chosen or no resolvable input activity fails here, so no
                // reference to a missing input is stored.
                throw new InvalidOperationException("Input Activity was not found.");
            }

            outputActivity.InputActivity = new ActivityReference(inputActivityId);

            MethodBindingEditor editor = this.MethodBinding;
            MethodDefinition outputMethod = outputActivity.Method;
            // Provider and factory names come from the input activity, while type name, signature
            // and bindings come from the editor, which was filled from that input.
            outputMethod.ProviderName = this.InputActivity.Method.ProviderName;
            outputMethod.FactoryName = this.InputActivity.Method.FactoryName;
            outputMethod.TypeName = editor.ServiceName;
            outputMethod.Signature = editor.Signature;
            outputMethod.Bindings = editor.BindingsXml;
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (false == this.Page.IsPostBack)
            {
                this.PopulateInputActivityDropDownList();

                WebServiceOutputActivity activity = this.Activity;
                // Restores the saved reference into view state and selects it in the drop-down.
                if (null != activity.InputActivity)
                {
                    this.InputActivityId = activity.InputActivity.ToId;
                    this.InputActivityDropDownList.TrySetSelectedValue(this.InputActivityId.ToString());
                }

                WebServiceInputActivity inputactivity = this.InputActivity;

                if (null == inputactivity)
                {
                    // An error is shown only when a non-empty reference was stored, so a new
                    // activity with no input selected stays silent.
                    if (null != activity.InputActivity && activity.InputActivity.ToId != Guid.Empty)
                    {
                        this.GetService<IUIService>().ShowError("Input Activity was not found.");
                    }
                }
                else
                {
                    MethodDefinition parentMethod = inputactivity.Method;

                    MethodBindingEditor editor = this.MethodBinding;

                    // Service name and signature always come from the current input activity, not
                    // from the output's stored method.
                    editor.ServiceName = parentMethod.TypeName;
                    editor.Signature = parentMethod.Signature;

                    // Check if signature is valid
                    if (this.IsInputActivityMethodSignatureValid(parentMethod))
                    {
                        // Populate bindings
                        MethodDefinition method = activity.Method;
                        if (null != method)
                        {
                            // When the stored signature differs from the input's, the stored
                            // bindings are not loaded and the user is told they were reset.
                            if (false == string.IsNullOrEmpty(method.Signature) && method.Signature != parentMethod.Signature)
                            {
                                this.GetService<IUIService>().ShowError("The current bindings definition was reset because the Input Activity configuration was changed.");
                            }
                            else
                            {
                                // For example, a stored signature "S1" with the input now at "S2"
                                // shows the error and leaves the bindings unloaded, while an empty
                                // stored signature, or a stored "S2", loads the stored bindings.
                                editor.BindingsXml = method.Bindings;
                            }
                        }
                    }
                }
            }

            base.OnPreRender(e);
        }

        private void PopulateInputActivityDropDownList()
        {
            DropDownList ddl = this.InputActivityDropDownList;
            ddl.Items.Clear();
            // The empty first item lets the user select no input activity, and the handler maps it
            // to Guid.Empty.
            ddl.Items.Add(new ListItem());

            // Items are sorted by name, and only web service input activities are listed, each
            // valued by its ID string so the handler can parse it back into a Guid.
            foreach (Activity item in from a in this.Activity.Workflow.Activities orderby a.Name ascending select a)
            {
                if (item is WebServiceInputActivity)
                {
                    ddl.Items.Add(new ListItem(item.Name, item.Id.ToString()));
                }
            }
        }

        private void AttachEvents()
        {
            // All three handlers are wired together, the first time Wizard is read.
            this.InputActivityDropDownList.SelectedIndexChanged += this.OnInputActivityDropDownListSelectedIndexChanged;

            this.MethodBinding.RetrieveFactory += this.OnMethodBindingRetrieveFactory;
            this.MethodBinding.RetrieveRuntime += this.OnMethodBindingRetrieveRuntime;

            this.eventsAttached = true;
        }

        private void OnInputActivityDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList inputActivityDropDown = (DropDownList)sender;
            if (false == string.IsNullOrEmpty(inputActivityDropDown.SelectedValue))
            {
                // The value is an activity ID string written by PopulateInputActivityDropDownList.
                this.InputActivityId = new Guid(inputActivityDropDown.SelectedValue);
            }
            else
            { 
                this.InputActivityId = Guid.Empty;
            }

            // Previous bindings are discarded whenever the selection changes, even when it changes
            // back to empty.
            this.MethodBinding.Invalidate();

            WebServiceInputActivity inputActivity = this.InputActivity;

            if (null != inputActivity)
            {
                MethodDefinition parentMethod = inputActivity.Method;

                // Check if signature is valid
                this.IsInputActivityMethodSignatureValid(parentMethod);

                // The validity check above only reports an error; the editor is still filled from
                // the input's method, including its bindings, whatever the check returns.
                MethodBindingEditor editor = this.MethodBinding;
                editor.ServiceName = parentMethod.TypeName;
                editor.Signature = parentMethod.Signature;
                editor.BindingsXml = parentMethod.Bindings;
            }
        }

        private bool IsInputActivityMethodSignatureValid(MethodDefinition inputActivityMethod)
        {
            // An input activity with no signature counts as not fully configured, so the user sees
            // an error and false is returned.
            if (string.IsNullOrEmpty(inputActivityMethod.Signature))
            {
                this.GetService<IUIService>().ShowError("The Activity represented by the Input Activity property has not been configured completely.\n Please complete the configuration of the Activity to continue.");
                return false;
            }
            return true;
        }

        void OnMethodBindingRetrieveFactory(object sender, EventArgs e)
        {
            try
            {
                WebServiceInputActivity inputActivity = this.InputActivity;
                // Reuses the input activity's factory instead of compiling one, and only when the
                // input has a factory name.
                if (null != inputActivity && false == string.IsNullOrEmpty(inputActivity.Method.FactoryName))
                {
                    this.MethodBinding.Factory = inputActivity.Method.Factory;
                }
            }
            catch (Exception ex)
            {
                // Errors, including any raised while getting the factory, are traced and shown
                // instead of propagating.
                DiagnosticUtility.Designtime.TraceErrorData(ex);
                this.Host.GetService<IUIService>().ShowError(ex.Message);
            }
        }

        void OnMethodBindingRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            // The edited output activity is the binding editor's only runtime argument.
            e.RuntimeArguments = new object[] { this.Host.WorkflowElement };
        }
    }
}

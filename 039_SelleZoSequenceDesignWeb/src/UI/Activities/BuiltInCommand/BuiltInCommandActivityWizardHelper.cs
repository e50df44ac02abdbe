/*
 * Holds the logic of the built-in command wizard, working through IBuiltInCommandActivityWizard
 * and a command service fetched from the wizard on first use. InitializeData fills the selector
 * from the service. When the activity already has a method signature, it also preselects that
 * command's category, command and binding settings. RegisterWithControls makes this object the
 * selector's editor, so category and command changes call back here. It also hooks the Next button
 * and the binding editor's runtime and factory requests. SaveTo copies the chosen definition and
 * the binding editor's values into the activity's Method.
 */
using SelleZo.Sequence.BuiltInCommands;
using SelleZo.Sequence.BuiltInCommands.Activities;
using SelleZo.Sequence.Design.Web.UI.Activities.BuiltInCommand;
using SelleZo.Sequence.Design.Web.UI.BuiltInCommand;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Utility;
using System;

namespace SelleZo.Sequence.Design.Web.UI.Activities.BuiltInCommand
{
    sealed class BuiltInCommandActivityWizardHelper : IBuiltInCommandActivityEditor
    {
        #region Private variables
        private IBuiltInCommandActivityWizard wizard;
        private IBuiltInCommandService service;
        #endregion

        #region Private properties
        private IBuiltInCommandService BuiltInCommandsService
        {
            get
            {
                // The service is fetched once and cached for this helper's lifetime.
                if (service == null)
                {
                    service = wizard.GetService<IBuiltInCommandService>();
                }
                return service;
            }
        }
        #endregion

        #region Public methods
        public BuiltInCommandActivityWizardHelper(IBuiltInCommandActivityWizard wizard)
        {
            this.wizard = wizard;
        }

        internal void InitializeData()
        {
            wizard.SelectorView.PopulateCategories(BuiltInCommandsService.Categories);

            //bind selected definition
            BuiltInCommandDefinition selected = null;
            // An empty signature means no command was chosen yet. The commands of the selector's
            // current category are then listed with nothing preselected.
            if (!String.IsNullOrEmpty(wizard.Activity.Method.Signature))
            {
                selected = BuiltInCommandsService.FindBuitInCommand(wizard.Activity.Method.TypeName, wizard.Activity.Method.Signature);
                // If the stored command is not found, the category is left unchanged and nothing
                // is preselected.
                if (selected != null)
                    wizard.SelectorView.SelectedCategory = selected.Category;

            }

            wizard.SelectorView.PopulateCommands(BuiltInCommandsService.GetCommandsDefinitionsByCategory(wizard.SelectorView.SelectedCategory));
            if (selected != null)
            {
                wizard.SelectedDefinition = selected;
                wizard.SelectorView.SelectedCommandFullName = selected.FullName;
                wizard.SelectorView.SelectedCommandDescription = selected.Description;
                // The binding editor is filled only when the stored type name resolves through
                // Type.GetType. Otherwise the selector shows the command while the editor keeps
                // its own state.
                if (Type.GetType(wizard.Activity.Method.TypeName) != null)
                {
                    wizard.MethodBinding.ServiceName = Type.GetType(wizard.Activity.Method.TypeName).AssemblyQualifiedName;
                    wizard.MethodBinding.Signature = wizard.Activity.Method.Signature;
                    wizard.MethodBinding.BindingsXml = wizard.Activity.Method.Bindings;
                    wizard.MethodBinding.CredentialType = wizard.Activity.Method.CredentialType;
                    wizard.MethodBinding.CredentialName = wizard.Activity.Method.CredentialName;
                }
            }


        }
        internal void RegisterWithControls()
        {
            wizard.SelectorView.Initialize(this);
            wizard.Wizard.NextButtonClick += new EventHandler<WebControls.WizardFormNavigationEventArgs>(OnWizardNextButtonClick);

            // Register MethodBinding Editor
            wizard.MethodBinding.RetrieveRuntime += new EventHandler<Expressions.RetrieveExpressionArgumentsEventArgs>(OnMethodBindingRetrieveRuntime);
            wizard.MethodBinding.RetrieveFactory += new EventHandler(OnMethodBindingRetrieveFactory);
        }

        internal void SaveTo(BuiltInCommandActivity activity)
        {
            BuiltInCommandDefinition cmdDefinition = wizard.SelectedDefinition;
            // The definition from view state is reused only while it matches the selector's full
            // name. For example, stored X with Y selected fetches Y and invalidates the binding
            // editor, whose bindings belonged to X.
            if (cmdDefinition == null || (cmdDefinition != null && cmdDefinition.FullName != wizard.SelectorView.SelectedCommandFullName))
            {
                cmdDefinition = BuiltInCommandsService.GetCommandDefinitionByFullName(wizard.SelectorView.SelectedCommandFullName);
                wizard.MethodBinding.Invalidate();
            }


            // The factory name is always "Default". Bindings and credentials are read after any
            // invalidation above, so they reflect the editor's state afterwards.
            activity.Method.FactoryName = "Default";
            activity.Method.TypeName = cmdDefinition.ServiceName;
            activity.Method.Signature = cmdDefinition.Signature;
            activity.Method.Bindings = wizard.MethodBinding.BindingsXml;
            activity.Method.CredentialType = wizard.MethodBinding.CredentialType;
            activity.Method.CredentialName = wizard.MethodBinding.CredentialName;
        }

        #endregion

        #region Private methods
        private void OnWizardNextButtonClick(object sender, WebControls.WizardFormNavigationEventArgs e)
        {
            // The binding page's title carries the chosen command name, for example
            // "X - Input Parameter Bindings".
            if (e.NextPageIndex == BuiltInCommandActivityWizard.MethodBindingPageIndex)
            {
                wizard.Wizard.TemplatedPages[BuiltInCommandActivityWizard.MethodBindingPageIndex].Title = wizard.SelectorView.SelectedCommandName + " - Input Parameter Bindings";
            }
        }
        void OnMethodBindingRetrieveRuntime(object sender, SelleZo.Sequence.Design.Web.UI.Expressions.RetrieveExpressionArgumentsEventArgs e)
        {
            // Binding expressions receive the activity itself as their runtime argument.
            e.RuntimeArguments = new object[] { wizard.Activity };
        }

        void OnMethodBindingRetrieveFactory(object sender, EventArgs e)
        {
            // Does nothing until a command is selected.
            if (!String.IsNullOrEmpty(wizard.SelectorView.SelectedCommandFullName))
            {
                // Same mismatch test as in SaveTo, but here the new definition is also stored back
                // through the wizard. The editor gets its signature and service name before a
                // factory is assigned.
                if (wizard.SelectedDefinition == null || wizard.SelectedDefinition.FullName != wizard.SelectorView.SelectedCommandFullName)
                {
                    BuiltInCommandDefinition definition = BuiltInCommandsService.GetCommandDefinitionByFullName(wizard.SelectorView.SelectedCommandFullName);
                    wizard.SelectedDefinition = definition;
                    wizard.MethodBinding.Invalidate();
                    wizard.MethodBinding.Signature = definition.Signature;
                    wizard.MethodBinding.ServiceName = definition.ServiceName;

                }

                // The provider is looked up by name and cast. Any failure, including a provider of
                // another type, is traced and shown to the user instead of being thrown.
                try
                {
                    BuiltInCommandProxyFactoryProvider factoryProvider = (BuiltInCommandProxyFactoryProvider)wizard.GetService<IDynamicProxyRuntime>().GetProvider("BuiltInCommandConsumerProvider");
                    wizard.MethodBinding.Factory = factoryProvider.CreateDefaultFactory();
                }
                catch (Exception ex)
                {
                    DiagnosticUtility.Designtime.TraceErrorData(ex);
                    wizard.GetService<IUIService>().ShowError(ex.Message);
                }
            }
        }
        void OnCommandCategoryChanged(string commandCategory)
        {
            // Relists the commands for the new category and clears the description left from the
            // previous command.
            wizard.SelectorView.PopulateCommands(BuiltInCommandsService.GetCommandsDefinitionsByCategory(commandCategory));
            wizard.SelectorView.SelectedCommandDescription = String.Empty;
        }

        void OnCommandChanged(string commandName)
        {
            // Only the description changes here. SelectedDefinition is reconciled later by SaveTo
            // or by the factory request.
            BuiltInCommandDefinition selected = BuiltInCommandsService.GetCommandDefinitionByFullName(commandName);

            //update selected descrtption
            wizard.SelectorView.SelectedCommandDescription = selected.Description;
        }
        #endregion

        #region Implementation of IBuiltInCommandActivityEditor
        /// <summary>
        /// Forwards the selector's callbacks to the private handlers.
        /// </summary>
        void IBuiltInCommandActivityEditor.OnCommandCategoryChanged(string commandCategory)
        {
            OnCommandCategoryChanged(commandCategory);
        }
        void IBuiltInCommandActivityEditor.OnCommandChanged(string commandName)
        {
            OnCommandChanged(commandName);
        }
        #endregion
    }
}

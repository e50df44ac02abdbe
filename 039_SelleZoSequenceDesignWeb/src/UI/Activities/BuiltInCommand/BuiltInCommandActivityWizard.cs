/*
 * Wizard view for a built-in command activity that passes almost all of its work to
 * BuiltInCommandActivityWizardHelper. OnInit creates the helper and hands it this view through the
 * IBuiltInCommandActivityWizard interface. The first read of Wizard makes the helper wire up the
 * control events. OnPreRender has it load the selector and binding editor once, while Initialized
 * is false. SaveTo lets the base class save first and then has the helper write the chosen
 * command. The chosen definition is kept across postbacks in view state.
 */
using SelleZo.Sequence.BuiltInCommands;
using SelleZo.Sequence.BuiltInCommands.Activities;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Messages;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Diagnostics;
using System;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Design.Web.UI.BuiltInCommand;
using SelleZo.Sequence.Activities;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Activities.BuiltInCommand
{
    public class BuiltInCommandActivityWizard : ActivityWizardView, SelleZo.Sequence.Design.Web.UI.Activities.BuiltInCommand.IBuiltInCommandActivityWizard
    {
        private const int CommandSelectionPageIndex = 1;
        /// <summary>
        /// Internal so the helper can spot navigation to the binding page and retitle that page. It
        /// is also returned as DefaultDetailsPageIndex.
        /// </summary>
        internal const int MethodBindingPageIndex = 2;

        private BuiltInCommandActivityWizardHelper helper;
        /// <summary>
        /// Makes sure AttachEvents runs only once per control instance, even though Wizard may be
        /// read many times.
        /// </summary>
        private bool eventsAttached = false;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage ActivityDetailsPage;
        protected WizardTemplatedPage BuiltInCommandPage;
        protected WizardTemplatedPage CommandBindingPage;
        protected UpdateProgress UpdateProgress;

        /// <summary>
        /// Stored under "SelectedCommand" so the helper can compare it with the selector's current
        /// command on a later postback.
        /// </summary>
        BuiltInCommandDefinition SelectedDefinition { get { return this.ViewState.Get<BuiltInCommandDefinition>("SelectedCommand"); } set { this.ViewState.Set<BuiltInCommandDefinition>("SelectedCommand", value); } }


        public override WizardForm Wizard
        {
            get
            {
                // Event wiring is triggered here and uses the helper, so OnInit must already have
                // run.
                if (!eventsAttached)
                {
                    AttachEvents();
                }
                return WizardForm;
            }
        }

        protected override int DefaultDetailsPageIndex
        {
            get
            {
                return MethodBindingPageIndex;
            }
        }

        private BuiltInCommandSelector Selector
        {
            // The page indexes must match the page order in the .ascx markup.
            get { return WizardForm.WizardPages[CommandSelectionPageIndex].FindControl<BuiltInCommandSelector>("CommandSelector"); }
        }
        private MethodBindingEditor MethodBinding { get { return WizardForm.WizardPages[MethodBindingPageIndex].FindControl<MethodBindingEditor>("MethodBinding"); } }


        private void AttachEvents()
        {
            // The flag is set before registering, so a registration that throws is not retried on
            // the next read.
            eventsAttached = true;

            // Register for events
            helper.RegisterWithControls();
        }

        public override void SaveTo(Activity workflowElement)
        {
            // Save from base
            base.SaveTo(workflowElement);

            // Get activity
            BuiltInCommandActivity activity = (BuiltInCommandActivity)workflowElement;

            // Save 
            helper.SaveTo(activity);
        }

        protected override void OnInit(EventArgs e)
        {
            // Created here because both the Wizard getter and OnPreRender depend on it.
            helper = new BuiltInCommandActivityWizardHelper(this);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Data from the activity is loaded only on the first render; later postbacks keep what
            // the controls hold.
            if (!Initialized)
            {
                helper.InitializeData();
                Initialized = true;
            }
        }

        #region Implementationo of IBuiltInCommandActivityWizard
        /// <summary>
        /// Explicit interface members give the helper this view's state and child controls without
        /// making them public on this class.
        /// </summary>
        BuiltInCommandDefinition IBuiltInCommandActivityWizard.SelectedDefinition
        {
            get { return SelectedDefinition; }
            set { SelectedDefinition = value; }
        }

        IBuiltInCommandSelectorView IBuiltInCommandActivityWizard.SelectorView
        {
            get { return Selector; }
        }

        BuiltInCommandActivity IBuiltInCommandActivityWizard.Activity
        {
            get { return (BuiltInCommandActivity)Host.WorkflowElement; }
        }

        MethodBindingEditor IBuiltInCommandActivityWizard.MethodBinding
        {
            get { return MethodBinding; }
        }
        #endregion

    }
}

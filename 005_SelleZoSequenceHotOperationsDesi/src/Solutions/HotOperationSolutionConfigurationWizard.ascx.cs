/*
 * Runs the multi-page wizard that configures a hot-operation solution and reaches its editors by
 * fixed page index: master workflow on page 1, resource group on page 3 and allocation rules on
 * page 4. Values move forward between pages. Moving from page 3 to page 4 gives the allocation
 * editor the selected group id, entering page 4 gives it the master workflow space id, and the
 * first pre-render seeds it from the saved root group. Attaching a master workflow adds solution
 * variables to that workflow through an edit context. Saving either walks the active page for
 * designer views or leaves the work to the base class.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.HotOperations.Design.Web.UI.Plans;
using SelleZo.Sequence.HotOperations.Design.Web.UI.Resources;
using SelleZo.Sequence.HotOperations.Design.Util;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Solutions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Solutions
{
    public partial class HotOperationSolutionConfigurationWizard : SolutionWizardView
    {
        /// <summary>
        /// The control is looked up again on each access, so the index must match the wizard's page
        /// order.
        /// </summary>
        private AllocationRulesEditor AllocationRulesEditor
        {
            get { return Wizard.WizardPages[4].FindControl<AllocationRulesEditor>("AllocationEditor"); }
        }

        private AssignResources ResourceGroupEditor
        {
            get { return Wizard.WizardPages[3].FindControl<AssignResources>("ResourceAssignment"); }
        }

        private MasterWorkflowDefinition MasterWorkflowDefinition
        {
            get { return Wizard.WizardPages[1].FindControl<MasterWorkflowDefinition>("MasterWorkflowDefinition"); }
        }

        public override WizardForm Wizard
        {
            get { return WizardForm; }
        }
        /// <summary>
        /// In detail mode, only the views under the currently active page are saved. Views on other
        /// pages keep their values out of the solution.
        /// </summary>
        public override void SaveTo(Solution workflowElement)
        {
            if (ShowDetails)
            {
                SaveToRecursive(Wizard.ActivePage, workflowElement);
            }
            else
            {
                base.SaveTo(workflowElement);
            }
        }

        /// <summary>
        /// The child controls, and with them the wizard pages, are created first, so the page
        /// lookups used below can find their controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            MasterWorkflowDefinition.WorkflowAttached += OnMasterWorkflowAttached;
            Wizard.NextButtonClick += WizardNextButtonClick;
        }
        
        private void OnMasterWorkflowAttached(object sender, WorkflowEventArgs e){

            // The edit context is disposed when the block ends, whichever way it is left.
            using (var editContext = Host.GetService<IWorkflowDesignService>().RequestEditContext(e.Workflow))
            {
                try
                {
                    var masterWorkflow = (Workflow)editContext.RootWorkflowElement;
                    
                    HotOperationsSolutionUtility.AddHotOpertaionsSolutionVariabels(Host, masterWorkflow);

                    editContext.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly, 500);
                }

                catch (CheckoutException ex)
                {
                    // A checkout conflict is reported and then rethrown. Any other exception below
                    // is only reported and goes no further.
                    GetService<IUIService>().ShowError("The workflow is checked out to a different user and therefore this action cannot be completed. Please make sure the workflow is checked out to your user before selecting it as the master workflow of this solution"); 

                    throw ex;
                }
                catch(Exception ex)
                {     
                    GetService<IUIService>().ShowError(ex.Message);
                }
            }
        }
        #region event handlers

        protected void OnSelectedWorkflowSpaceChanged(object sender, EventArgs e)
        {
            AllocationRulesEditor.Refresh();
        }

        /// <summary>
        /// This runs every time page 4 becomes active, so the allocation editor always sees the
        /// master workflow space currently chosen on page 1.
        /// </summary>
        protected void OnActivePageChanged(object sender, EventArgs e)
        {
            if (WizardForm.ActivePageIndex == 4)
            {
                AllocationRulesEditor.MasterWorkflowSpaceId = MasterWorkflowDefinition.MasterWorkflowSpaceId;
            }
        }
        #endregion

        #region overridden methods

        protected override void OnPreRender(EventArgs e)
        {
            // In compact mode, both editors get fixed heights so they fit the wizard page.
            if (!ShowDetails)
            {
                if (ResourceGroupEditor != null)
                {
                    ResourceGroupEditor.Height = Unit.Pixel(250);
                }

                if (AllocationRulesEditor != null)
                    AllocationRulesEditor.Height = Unit.Pixel(433);
            }

            if (!Initialized)
            {
                var hotOperationSolution = (HotOperationSolution)Component;

                // A solution without a saved root group leaves the allocation editor's root id
                // unset until the user moves from page 3 to page 4.
                if (hotOperationSolution.RootResourceGroup != null)
                    AllocationRulesEditor.RootResourceGroupId = hotOperationSolution.RootResourceGroup.Id;
                    
                Initialized = true;
            }
        }
        #endregion
     
        #region private methods

        /// <summary>
        /// Recursion stops at the first designer view on each branch, so any view nested inside it
        /// must be saved by that view itself.
        /// </summary>
        private void SaveToRecursive(Control control, Solution workflowElement)
        {
            var view = control as IComponentDesignerView;

            if (view != null)
                view.SaveTo(workflowElement);

            else
                foreach (Control c in control.Controls)
                    SaveToRecursive(c, workflowElement);
        }
        #endregion

        private void WizardNextButtonClick(object sender, WizardFormNavigationEventArgs e)
        {
            // Only the forward step from page 3 to page 4 passes the group along; going back or
            // moving from any other page leaves the allocation editor's root as it was.
            if (e.CurrentPageIndex == 3 && e.NextPageIndex == 4)
            {
                if (Page.IsValid)
                {
                    // If nothing valid is selected, the root id set earlier, from the saved
                    // solution or a previous step, stays in place.
                    if (ResourceGroupEditor.SelectedResourceGroupId != null)
                    {
                        AllocationRulesEditor.RootResourceGroupId = ResourceGroupEditor.SelectedResourceGroupId.Value;
                    }
                }
            }
        }
    }
}

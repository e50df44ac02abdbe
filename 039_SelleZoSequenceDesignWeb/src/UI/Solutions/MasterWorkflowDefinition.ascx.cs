/*
 * A designer view that sets a solution's master workflow through three radio options: none, a new
 * workflow created under an entered name, or an existing workflow space picked from a combo box
 * that loads items on demand. The first render mirrors the solution's current master workflow, or
 * defaults to the new option prefilled with the solution name. It then sets Initialized, and
 * SaveTo writes nothing until that has happened. When a save changes the master reference,
 * WorkflowAttached is raised. A change in the combo raises SelectedWorkflowSpaceChanged. Server
 * validators check the new name, that the chosen space exists, and that no other solution already
 * uses it as master.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
    public class MasterWorkflowDefinition : SolutionDesignerViewBase<Solution>, IComponentDesignerView
    {
        protected System.Web.UI.WebControls.RadioButton NewWorkflow;
        protected System.Web.UI.WebControls.RadioButton ExistingWorkflow;
        protected System.Web.UI.WebControls.Panel noDefinePanel;
        protected System.Web.UI.WebControls.RadioButton NoDefine;
        protected System.Web.UI.WebControls.Panel workflowNamePanel;
        protected System.Web.UI.WebControls.TextBox NewWorkflowNameTextBox;
        protected System.Web.UI.WebControls.RequiredFieldValidator NewWorkflowNameRfv;
        protected System.Web.UI.WebControls.RegularExpressionValidator Regularexpressionvalidator1;
        protected System.Web.UI.WebControls.CustomValidator UniqueWorkflowNameValidator;
        protected System.Web.UI.WebControls.Panel workflowSelectionPanel;
        protected RadComboBox workspaceComboBox;
        protected System.Web.UI.WebControls.CustomValidator exsitingWorkflowValidator;
        protected System.Web.UI.WebControls.CustomValidator uniqueMasterWorkflowValidator;

        /// <summary>
        /// Raised from SaveTo only when the master reference stored on the solution actually
        /// changes.
        /// </summary>
        public event EventHandler<WorkflowEventArgs> WorkflowAttached;

        public event EventHandler<EventArgs> SelectedWorkflowSpaceChanged;

        internal string NewWorkflowName
        {
            get {
                EnsureChildControls();
                return NewWorkflowNameTextBox.Text;
            }
            set {
                EnsureChildControls();
                NewWorkflowNameTextBox.Text = value;
            }
        }

        /// <summary>
        /// Yields a value only when the existing option is checked and the combo value parses as a
        /// Guid.
        /// </summary>
        internal Guid? MasterWorkflowSpaceId
        {
            get
            {
                if (ExistingWorkflow.Checked)
                {
                    Guid workflowId;
                    if (Guid.TryParse(workspaceComboBox.SelectedValue, out workflowId))
                        return workflowId;
                }

                // Shouldn't happen normally, since the user has many options how to
                // select or define a master workflow. However, during development
                // it might come in handy; in this case, the master workflow would recede
                // to the scenario step in the wizard again.
                return null;
            }
        }

        public override void SaveTo(Solution solution)
        {
            // Initialized becomes true at the end of the first OnPreRender. Before that the
            // controls do not reflect the solution, so saving them would overwrite it with
            // defaults.
            if (Initialized)
            {
                if (NoDefine.Checked)
                {
                    // Choosing none clears the reference and returns early, so no WorkflowAttached
                    // event is raised in this case.
                    solution.MasterWorkflow = null;
                    return;
                }

                ActiveWorkflowReference masterWorkflowReference = null;

                if (ExistingWorkflow.Checked)
                {
                    // The reference is built from the combo's selected value string, which is the
                    // workflow space id.
                    masterWorkflowReference = new ActiveWorkflowReference(workspaceComboBox.SelectedValue);
                }
                else if (NewWorkflow.Checked)
                {
                    // The entered name is passed for both of the first two arguments, with an
                    // empty string as the third.
                    var newWorkflow = WorkflowDesignUtil.CreateWorkflow(NewWorkflowName, NewWorkflowName, string.Empty);
                    
                    // The workflow is added to the design service before a reference to its space
                    // id is created.
                    Host.GetService<IWorkflowDesignService>().AddWorkflow(newWorkflow);

                    masterWorkflowReference = new ActiveWorkflowReference(newWorkflow.Space.Id);

                    // The created workflow now exists, so later saves select it as an existing one.
                    NewWorkflow.Checked = false;
                    ExistingWorkflow.Checked = true;
                    workspaceComboBox.Text = newWorkflow.Space.Name;
                    workspaceComboBox.SelectedValue = newWorkflow.Space.Id.ToString();
                    // This reapplies panel visibility so the selection panel shows and the name
                    // panel hides, matching the new radio state.
                    SetVisibleControls();
                }

                if (masterWorkflowReference != null)
                {                        
                    // The reference is replaced when none exists, when it points at Guid.Empty, or
                    // when it points at a different id. Saving the same workflow again keeps the
                    // current reference and raises no event.
                    if (solution.MasterWorkflow == null ||
                        solution.MasterWorkflow.ToId == Guid.Empty ||
                        solution.MasterWorkflow.ToId != masterWorkflowReference.ToId)
                    {
                        solution.MasterWorkflow = masterWorkflowReference;

                        // Subscribers receive the Workflow resolved through the new reference.
                        OnWorkflowAttached(new WorkflowEventArgs(masterWorkflowReference.Workflow));
                    }
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Force client registration for the following controls
            this.RegisterControlOnClient(NewWorkflowNameRfv);

            // Initialization runs only on the first render; later postbacks keep whatever radio
            // options the user has chosen.
            if (!Initialized)
            {
                if (Solution.MasterWorkflow != null && Solution.MasterWorkflow.Workflow != null)
                {
                    // The user has explicitly selected a workflow.
                    noDefinePanel.Visible = false;
                    // The combo gets both its text and its value from the attached workflow's
                    // space, so validators and SaveTo see its id straight away.
                    ExistingWorkflow.Checked = true;
                    workspaceComboBox.Text = Solution.MasterWorkflow.Workflow.Space.Name;
                    workspaceComboBox.SelectedValue = Solution.MasterWorkflow.Workflow.Space.Id.ToString();
                }
                else
                {
                    // We are dealing with a new wizard.
                    NewWorkflow.Checked = true;
                }

                // The name box is prefilled with the solution name in both branches, so switching
                // to the new option later starts from that name.
                NewWorkflowName = Solution.Name;

                // Set visibility of controls based on selections.
                SetVisibleControls();

                Initialized = true;
            }
        }

        protected virtual void OnWorkflowAttached(WorkflowEventArgs e)
        {
            // Nothing happens when no handler is attached.
            if (WorkflowAttached != null) WorkflowAttached(this, e);
        }

        void OnSelectedWorkflowSpaceChanged(EventArgs e)
        {
            if (SelectedWorkflowSpaceChanged != null) SelectedWorkflowSpaceChanged(this, e);
        }

        /// <summary>
        /// The check fails only when the new option is checked and a workflow with the same name
        /// exists, ignoring case. For example, "Main" is rejected if "main" exists.
        /// </summary>
        protected void OnUniqueWorkflowNameValidatorValidate(object source, ServerValidateEventArgs args)
        {
            // If I don't want to create a new workflow, then the check makes not sense.
            bool exists = NewWorkflow.Checked && WorkflowDefinitionService.Workflows.Any(s => string.Equals(s.Name, NewWorkflowName, StringComparison.InvariantCultureIgnoreCase));
            args.IsValid = !exists;
        }

        /// <summary>
        /// Valid whenever the existing option is not checked. Otherwise the combo value must parse
        /// as a Guid and name a space the definition service knows, so typed text with no matching
        /// id fails.
        /// </summary>
        protected void OnExsitingWorkflowValidate(object source, ServerValidateEventArgs args)
        {
            bool isValid = false;

            if (ExistingWorkflow.Checked)
            {
                Guid workflowId;
                WorkflowSpace workflowSpace;

                if (GuidUtil.TryParse(workspaceComboBox.SelectedValue, out workflowId) && WorkflowDefinitionService.TryGetWorkflowSpace(workflowId, out workflowSpace))
                {
                    isValid = true;
                }
            }
            else
            {
                isValid = true;
            }

            args.IsValid = isValid;
        }

        /// <summary>
        /// Looks for another solution, one with a different Id, whose master reference points at
        /// the selected space id.
        /// </summary>
        protected void OnUniqueMasterWorkflowValidate(object source, ServerValidateEventArgs args)
        {
            bool isValid = false;

            if (ExistingWorkflow.Checked)
            {
                Guid workflowId;
                if (GuidUtil.TryParse(workspaceComboBox.SelectedValue, out workflowId))
                {
                    var duplicate = WorkflowDefinitionService.Solutions.FirstOrDefault(s => s.Id != Solution.Id && s.MasterWorkflow != null && s.MasterWorkflow.ToId == workflowId);

                    if (duplicate == null)
                    {
                        isValid = true;
                    }
                    else
                    {
                        args.IsValid = false;
                        // The message is rebuilt on each failing validation so it names the
                        // solution that already holds the workflow.
                        uniqueMasterWorkflowValidator.ErrorMessage = String.Format("This workflow is already defined as a master workflow in {0} solution.\nPlease select a different workflow.", duplicate.Name);
                    }
                }
                else
                {
                    // We haven't selected one of the existing workflows explicitly.
                    // Thus, the workflow to be associated with this solution cannot be defined in another solution.
                    isValid = true;
                }
            }
            else
            {
                // We have created a new one.
                // Existing solutions (if any) are not aware of the new workflow.
                isValid = true;
            }

            args.IsValid = isValid;
        }

        protected void OnMasterWorkflowCreationCheckedChanged(object sender, EventArgs e)
        {
            SetVisibleControls();
        }

        /// <summary>
        /// Serves one page of on-demand items. Spaces whose names contain the typed text, ignoring
        /// case, are filtered; e.NumberOfItems is how many are already loaded, and the next
        /// ItemsPerRequest are added. For example, with 25 matches, 10 per request and 20 loaded,
        /// itemOffset is min(30, 25) = 25, so items 21 to 25 are added, EndOfItems becomes true,
        /// and the message reads 1-25 of 25.
        /// </summary>
        protected void OnWorkspaceComboBoxItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e)
        {
            // The query is deferred, so it is evaluated once by Count and again by Skip/Take.
            var allWorkspaces = WorkflowDefinitionService.WorkflowSpaces.Where(t => t.Name.IndexOf(e.Text, StringComparison.OrdinalIgnoreCase) >= 0);

            // maximum number of results
            int itemsCount = allWorkspaces.Count();

            // our logic for breaking the query
            int itemsPerRequest = workspaceComboBox.ItemsPerRequest;
            int numberOfItems = e.NumberOfItems;
            int itemOffset = Math.Min(numberOfItems + itemsPerRequest, itemsCount);

            foreach (var workspace in allWorkspaces.Skip(numberOfItems).Take(itemOffset - numberOfItems))
            {
                workspaceComboBox.Items.Add(new RadComboBoxItem(workspace.Name, workspace.Id.ToString()));
            }

            e.EndOfItems = itemOffset == itemsCount;
            e.Message = GetStatusMessage(itemOffset, itemsCount);
        }

        /// <summary>
        /// Everything is first hidden and the name validator disabled, then the checked option's
        /// panel is shown. Panels are hidden with the CSS display style rather than Visible, so
        /// they stay rendered in the markup.
        /// </summary>
        void SetVisibleControls()
        {
            NewWorkflowNameRfv.Enabled = false;
            workflowNamePanel.Style.Add(HtmlTextWriterStyle.Display, "none");
            workflowSelectionPanel.Style.Add(HtmlTextWriterStyle.Display, "none");

            if (NewWorkflow.Checked)
            {
                NewWorkflowNameRfv.Enabled = true;
                workflowNamePanel.Style.Add(HtmlTextWriterStyle.Display, "block");
            }

            if (ExistingWorkflow.Checked)
            {
                workflowSelectionPanel.Style.Add(HtmlTextWriterStyle.Display, "block");
            }
        }

        /// <summary>
        /// A total of zero or less gives "No matches"; otherwise the message shows the range from 1
        /// to offset.
        /// </summary>
        string GetStatusMessage(int offset, int total)
        {
            if (total <= 0)
                return "No matches";

            return string.Format("Items <b>1</b>-<b>{0}</b> out of <b>{1}</b>", offset, total);
        }

        #region IComponentDesignerView implementation

        /// <summary>
        /// The cast throws InvalidCastException when the component is not a Solution.
        /// </summary>
        void IComponentDesignerView.SaveTo(object component)
        {
            SaveTo((Solution)component);
        }

        #endregion

        /// <summary>
        /// The event is raised only when the selected value actually differs from the previous one.
        /// </summary>
        protected void OnWorkspaceChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (e.OldValue != e.Value)
            {
                OnSelectedWorkflowSpaceChanged(new EventArgs());
            }
        }
    }

    /// <summary>
    /// Carries the workflow that was attached; it is set only through the constructor.
    /// </summary>
    public class WorkflowEventArgs : EventArgs
    {
        private Workflow wf;

        public WorkflowEventArgs(Workflow workflow)
        {
            wf = workflow;
        }

        public Workflow Workflow
        {
            get { return wf; }
        }
    }
}

/*
 * Code-behind for a form activity designer step where the user either starts a new form or
 * duplicates an existing form activity. The radio buttons drive read-only flags that the host
 * reads, such as UseFastTrack, CreateViewFirst and UseDuplicateForm. When duplicating, three
 * cascading combo boxes pick a workflow space, a workflow and a form activity, and each list is
 * reloaded from the workflow definition service. Update then copies the chosen form's data model
 * and template into the activity being designed through an edit context.
 */
using System;
using System.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms.Activities;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Forms.Activities
{
    public partial class FormDetails : ComponentDesignerView<IFormActivity>
    {
        /// <summary>
        /// Kept in ViewState so it survives postbacks; it is used to keep the current activity out
        /// of the form list.
        /// </summary>
        public Guid ActivityId
        {
            get => UIExtensions.Get<Guid>(ViewState, nameof(ActivityId));
            set => UIExtensions.Set<Guid>(ViewState, nameof(ActivityId), value);
        }

        public bool UseFastTrack
        {
            get
            {
                EnsureChildControls();

                // Fast track applies only to a new form that starts from data; in any other case
                // this is false whatever the check box shows.
                if (!NewFormRadioButton.Checked || !FirstDataRadioButton.Checked)
                    return false;

                return fastTrackChk.Checked;
            }
        }

        public bool CreateViewFirst
        {
            get
            {
                EnsureChildControls();
                return NewFormRadioButton.Checked && FirstViewRadioButton.Checked;
            }
        }

        internal bool EnableFastTrack
        {
            // Defaults to true when never set, and ViewState keeps an explicit false across
            // postbacks.
            get => (bool)(ViewState[nameof(EnableFastTrack)] ?? true);
            set => ViewState[nameof(EnableFastTrack)] = value;
        }

        internal bool UseDuplicateForm
        {
            get
            {
                EnsureChildControls();
                // Any choice other than the new-form radio counts, so the existing-form option
                // also makes this true.
                return !NewFormRadioButton.Checked;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // On first load, the new-form option is preselected.
                NewFormRadioButton.Checked = true;
            }
            else if (!Page.IsCallback)
            {
                // On ordinary postbacks, the lists are rebuilt from the posted selections so the
                // chosen workflow and form still exist as items when Update reads them; callbacks
                // are skipped.
                if (DuplicateFormRadioButton.Checked)
                {
                    LoadWorkFlows(WorkSpaceRadComboBox.SelectedValue, WorkFlowRadComboBox.SelectedValue);
                    LoadForms(WorkFlowRadComboBox.SelectedValue, FormsRadComboBox.SelectedValue);
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs after the postback events, so it reflects the final radio state; fast track
            // stays disabled whenever EnableFastTrack is false.
            fastTrackWrapper.Enabled = FirstDataRadioButton.Checked && EnableFastTrack;
        }

        protected void OnFormCreationMethodChanged(object sender, EventArgs e)
        {
            if (NewFormRadioButton.Checked)
            {
                // Switching back to a new form empties all three lists and their selections, so
                // earlier duplicate choices are not kept.
                WorkSpaceRadComboBox.Items.Clear();
                WorkFlowRadComboBox.Items.Clear();
                FormsRadComboBox.Items.Clear();

                WorkSpaceRadComboBox.SelectedValue = "";
                WorkFlowRadComboBox.SelectedValue = "";
            }
            else if (DuplicateFormRadioButton.Checked)
            {
                LoadWorkSpaces();
            }

            NewFormPanel.Visible = NewFormRadioButton.Checked;
            DuplicateFormPanel.Visible = DuplicateFormRadioButton.Checked;
        }

        protected void LoadWorkSpaces()
        {
            var wds = (IWorkflowDefinitionService)WorkflowRuntime.Engine.GetService(typeof(IWorkflowDefinitionService));
            WorkSpaceRadComboBox.Items.Clear();
            WorkFlowRadComboBox.Items.Clear();
            FormsRadComboBox.Items.Clear();
            foreach (var ws in wds.WorkflowSpaces)
            {
                WorkSpaceRadComboBox.Items.Add(new RadComboBoxItem(ws.Name, ws.Id.ToString()));
            }
            // A placeholder is inserted above the spaces at index 0.
            WorkSpaceRadComboBox.Items.Insert(0, new RadComboBoxItem(" - Select a Workflow Space - "));
        }

        protected void LoadWorkFlows(string workSpaceId, string selectedValue)
        {
            WorkFlowRadComboBox.Items.Clear();
            FormsRadComboBox.Items.Clear();
            var wds = (IWorkflowDefinitionService)WorkflowRuntime.Engine.GetService(typeof(IWorkflowDefinitionService));
            // An empty id leaves both dependent lists empty; a non-empty id must be GUID text, or
            // new Guid throws.
            if (string.IsNullOrEmpty(workSpaceId))
                return;

            var ws = wds.GetWorkflowSpace(new Guid(workSpaceId));
            foreach (var wf in ws.Workflows)
            {
                WorkFlowRadComboBox.Items.Add(new RadComboBoxItem(wf.Name, wf.Id.ToString()));
            }
            if (!string.IsNullOrEmpty(selectedValue))
                WorkFlowRadComboBox.SelectedValue = selectedValue;
        }

        protected void LoadForms(string workFlowId, string selectedValue)
        {
            FormsRadComboBox.Items.Clear();
            var wds = (IWorkflowDefinitionService)WorkflowRuntime.Engine.GetService(typeof(IWorkflowDefinitionService));

            if (string.IsNullOrEmpty(workFlowId))
                return;

            var wf = wds.GetWorkflow(new Guid(workFlowId));
            // The activity being edited is excluded, so a form cannot be duplicated from itself.
            var instances = wf.Activities.OfType<IFormActivity>().Where(f => f.Id != ActivityId);
            foreach (var instance in instances)
            {
                FormsRadComboBox.Items.Add(new RadComboBoxItem(instance.Name, instance.Id.ToString()));
            }

            if (!string.IsNullOrEmpty(selectedValue))
                FormsRadComboBox.SelectedValue = selectedValue;
        }

        protected void OnWorkSpaceRadComboBoxItemsRequested(object o, RadComboBoxItemsRequestedEventArgs e)
        {
            LoadWorkSpaces();
        }

        protected void OnWorkFlowRadComboBoxItemsRequested(object o, RadComboBoxItemsRequestedEventArgs e)
        {
            // The request's text is used as the parent workflow space id, and its value as the
            // selection to restore.
            LoadWorkFlows(e.Text, e.Value);
        }

        protected void OnFormsRadComboBoxItemsRequested(object o, RadComboBoxItemsRequestedEventArgs e)
        {
            LoadForms(e.Text, e.Value);
        }

        public bool Update()
        {
            if (DuplicateFormRadioButton.Checked)
            {
                // Returns false only when duplicating with no form selected; every other path,
                // including a new form, returns true.
                if (FormsRadComboBox.SelectedIndex == -1)
                    return false;

                var guid = new Guid(WorkFlowRadComboBox.SelectedValue);
                var wds = (IWorkflowDefinitionService)WorkflowRuntime.Engine.GetService(typeof(IWorkflowDefinitionService));
                var wf = wds.GetWorkflow(guid);
                var instance = wf.Activities.OfType<IFormActivity>().FirstOrDefault(f => f.Id == new Guid(FormsRadComboBox.SelectedValue));
                if (instance != null)
                {
                    var form = (IFormActivity)Host.Designer.Component;
                    // The copied data model is given the current form's entity model namespace, so
                    // the copy belongs to this form's namespace rather than the source's.
                    var sourceDataModel = (EntityDataModel)new WorkflowElementDuplicator(instance.DataModel).Duplicate(string.Empty, true);
                    sourceDataModel.EntityModelNamespace = form.DataModel.EntityModelNamespace;
                    // If the source template is not a FormTemplate, nothing is applied, but Update
                    // still returns true.
                    if (instance.Template is FormTemplate formTemplate)
                    {
                        var sourceTemplate = (FormTemplate)formTemplate.Clone(true);

                        using (var editContext = GetService<IWorkflowDesignService>().RequestEditContext((WorkflowElement)form))
                        {
                            if (editContext.RootWorkflowElement is WorkflowElement rootWorkflowElement)
                            {
                                // Both the model and the template are set on the root element
                                // before one submit, so the definition and consistency check see
                                // them together.
                                rootWorkflowElement.Set<DataModel>("DataModel", sourceDataModel);
                                rootWorkflowElement.Set<FormTemplate>("FormTemplate", sourceTemplate);
                            }
                            editContext.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly | WorkflowEditContextSubmitOptions.ConsistencyCheck);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes nothing; duplication is applied by Update.
        /// </summary>
        public override void SaveTo(IFormActivity component)
        {
        }
    }
}

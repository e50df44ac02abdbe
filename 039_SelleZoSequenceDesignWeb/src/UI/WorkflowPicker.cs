/*
 * A server control that lets a user pick a workflow through a modal dialog and keeps the choice as
 * a WorkflowReference in view state. Two hidden fields carry the chosen workflow id and, for an
 * active-workflow choice, the space id. A read-only text box shows the path. OnPreRender builds
 * client script that passes the hidden values to the dialog URL and copies the array the dialog
 * returns back into the fields. On postback, the button click, or a text box that raised the
 * postback itself, turns the hidden fields into a new reference and raises SelectedWorkflowChanged
 * or SelectedWorkflowTypeChanged; assigning the reference clears the fields so the next PreRender
 * repopulates them.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI
{
    /// <summary>
    /// Standard validators read SelectedWorkflow through this attribute, while
    /// WorkflowPickerValidator reads the property directly.
    /// </summary>
    [ValidationProperty("SelectedWorkflow")]
    public class WorkflowPicker : WebControl, INamingContainer
    {
        /// <summary>
        /// Keys into the control's Events list; being static, every instance uses the same key
        /// object for each event.
        /// </summary>
        private static readonly object eventSelectedWorkflowChanged = new object();
        private static readonly object eventSelectedWorkflowTypeChanged = new object();

        private TextBox pickerTextBox;
        private Button pickerButton;

        private HiddenField selectedWorkflowSpaceField;
        private HiddenField selectedWorkflowField;

        /// <summary>
        /// Cache behind SelectedWorkflow, cleared by Invalidate whenever the reference changes. A
        /// null lookup result isn't cached, so it is retried on each read.
        /// </summary>
        private Workflow selectedWorkflow;

        public WorkflowPicker()
        {}

        /// <summary>
        /// Stored in view state under "SelectedWorkflow". An ActiveWorkflowReference means the
        /// space's current active workflow; any other reference means a specific workflow id.
        /// Assigning it calls Invalidate, which also wipes the text box and both hidden fields.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WorkflowReference SelectedWorkflowReference
        {
            get { return ViewState.Get<WorkflowReference>("SelectedWorkflow"); }
            set
            {
                ViewState.Set("SelectedWorkflow", value);
                Invalidate();
            }
        }

        /// <summary>
        /// Resolved lazily from SelectedWorkflowReference through the definition service; null when
        /// there is no reference or it doesn't resolve.
        /// </summary>
        public Workflow SelectedWorkflow
        {
            get
            {
                if (selectedWorkflow == null)
                {
                    selectedWorkflow = GetWorkflowFromWorkflowReference(SelectedWorkflowReference);
                }

                return selectedWorkflow;
            }
        }

        /// <summary>
        /// The button and text box properties forward to the child controls and call
        /// EnsureChildControls first, so they work even when set declaratively before
        /// CreateChildControls has run.
        /// </summary>
        public string ButtonCssClass
        {
            get
            {
                EnsureChildControls();
                return pickerButton.CssClass;
            }
            set
            {
                EnsureChildControls();
                pickerButton.CssClass = value;
            }
        }

        public string ButtonText
        {
            get
            {
                EnsureChildControls();
                return pickerButton.Text;
            }
            set
            {
                EnsureChildControls();
                pickerButton.Text = value;
            }
        }

        public string ButtonSkinID
        {
            get
            {
                EnsureChildControls();
                return pickerButton.SkinID;
            }
            set
            {
                EnsureChildControls();
                pickerButton.SkinID = value;
            }
        }

        public string TextBoxCssClass
        {
            get
            {
                EnsureChildControls();
                return pickerTextBox.CssClass;
            }
            set
            {
                EnsureChildControls();
                pickerTextBox.CssClass = value;
            }
        }

        public string TextBoxSkinID
        {
            get
            {
                EnsureChildControls();
                return pickerTextBox.SkinID;
            }
            set
            {
                EnsureChildControls();
                pickerTextBox.SkinID = value;
            }
        }

        /// <summary>
        /// CreateChildControls sets this to false, so a postback from the picker button skips page
        /// validation unless it is set to true.
        /// </summary>
        public bool CausesValidation
        {
            get
            {
                EnsureChildControls();
                return pickerButton.CausesValidation;
            }
            set
            {
                EnsureChildControls();
                pickerButton.CausesValidation = value;
            }
        }

        /// <summary>
        /// When true, the generated client callback returns true only if the dialog picked a
        /// different workflow id or space value; when false it always returns false.
        /// </summary>
        public bool AutoPostBack
        {
            get { return ViewState.Get<bool>("AutoPostBack"); }
            set { ViewState.Set("AutoPostBack", value); }
        }

        /// <summary>
        /// Set once InitControls has filled the child controls, and kept in view state so that
        /// later postbacks keep the posted hidden-field values. Invalidate resets it.
        /// </summary>
        private bool IsInitialized
        {
            get { return ViewState.Get<bool>("IsInitialized"); }
            set { ViewState.Set("IsInitialized", value); }
        }

        /// <summary>
        /// Name of a client function that is called with an event object { cancel,
        /// selectedWorkflow, selectedWorkflowSpace } when the dialog returns a different workflow
        /// id. Setting cancel stops the callback before the fields are updated.
        /// </summary>
        public string OnClientSelectedWorkflowChangedFunction
        {
            get { return ViewState.Get<string>("OnClientSelectedWorkflowChanged"); }
            set { ViewState.Set("OnClientSelectedWorkflowChanged", value); }
        }

        /// <summary>
        /// Client function that is called when the workflow id is unchanged but the space value
        /// differs, for example when the user switches between the {active} entry and the same
        /// workflow by name. It receives the same event object and follows the same cancel rule.
        /// </summary>
        public string OnClientSelectedTypeWorkflowChangedFunction
        {
            get { return ViewState.Get<string>("OnClientSelectedTypeWorkflowChanged"); }
            set { ViewState.Set("OnClientSelectedTypeWorkflowChanged", value); }
        }

        [Category("Action")]
        public event EventHandler SelectedWorkflowChanged
        {
            add { Events.AddHandler(eventSelectedWorkflowChanged, value); }
            remove { Events.RemoveHandler(eventSelectedWorkflowChanged, value); }
        }

        [Category("Action")]
        public event EventHandler SelectedWorkflowTypeChanged
        {
            add { Events.AddHandler(eventSelectedWorkflowTypeChanged, value); }
            remove { Events.RemoveHandler(eventSelectedWorkflowTypeChanged, value); }
        }

        /// <summary>
        /// Builds "space/name" from the escaped space name and the escaped workflow name, using the
        /// literal {active} in place of the name when isActive is true. With ".sqwf" appended, this
        /// matches the names the picker page's virtual path provider exposes.
        /// </summary>
        public static string GetPathFromWorkflow(Workflow workflow, bool isActive)
        {
            return
                SelleZo.Sequence.Web.Hosting.VirtualPathUtilityEx.EscapeName(workflow.Space.Name) + "/" +
                SelleZo.Sequence.Web.Hosting.VirtualPathUtilityEx.EscapeName(isActive ? "{active}" : workflow.Name);
        }

        /// <summary>
        /// The child IDs are short and local. INamingContainer prefixes their ClientIDs with this
        /// control's ID, so several pickers on one page don't clash. The hidden fields post back
        /// the values set by the client script, and ProcessSelectedWorkflowChanged reads them.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();

            selectedWorkflowField = new HiddenField();
            selectedWorkflowField.ID = "wf";
            Controls.Add(selectedWorkflowField);

            selectedWorkflowSpaceField = new HiddenField();
            selectedWorkflowSpaceField.ID = "sp";
            Controls.Add(selectedWorkflowSpaceField);

            pickerTextBox = new TextBox();
            pickerTextBox.ID = "txt";
            pickerTextBox.TextChanged += OnPickerTextBoxTextChanged;
            Controls.Add(pickerTextBox);

            pickerButton = new Button();
            pickerButton.ID = "btn";
            pickerButton.CausesValidation = false;
            pickerButton.Click += OnPickerButtonClick;
            Controls.Add(pickerButton);
        }

        protected override void OnPreRender(EventArgs e)
        {
            EnsureChildControls();

            // The first render, or the first after Invalidate, fills the text box and hidden
            // fields from the stored reference. After that the posted values are kept as they are.
            if (!IsInitialized)
            {
                InitControls();
                IsInitialized = true;
            }

            // These are JavaScript expressions, not IDs: each one evaluates to a child control's
            // DOM element and is spliced into the script below.
            var wfId = "document.getElementById('" + selectedWorkflowField.ClientID + "')";
            var wfSpaceId = "document.getElementById('" + selectedWorkflowSpaceField.ClientID + "')";
            var path = "document.getElementById('" + pickerTextBox.ClientID + "')";
            var options = new WorkflowPickerPageModalDialogOptions(this);

            // Appends selectedWorkflow and selectedSpace query parameters, using ? or & depending
            // on whether the URL already has a query. The picker page reads these keys through
            // WorkflowPickerPageModalDialogOptions to preselect the current choice.
            var urlModifier = new StringBuilder();
            urlModifier.Append("function(url){ ");
            urlModifier.Append("url += ((url.indexOf('?') == -1) ? '?' : '&');");
            urlModifier.Append("url +='selectedWorkflow='+encodeURIComponent(" + wfId + ".value);");
            urlModifier.Append("url +='&selectedSpace='+encodeURIComponent(" + wfSpaceId + ".value);");
            urlModifier.Append("return url; }");
            options.ClientUrlModifier = urlModifier.ToString();

            var onClientSelectedWorkflowChanged = OnClientSelectedWorkflowChangedFunction;
            var onClientSelectedWorkflowTypeChanged = OnClientSelectedTypeWorkflowChangedFunction;
            // The dialog passes arr = [workflow id, space id or empty, display path]. When arr is
            // undefined (the dialog closed without a choice) the callback returns false and
            // changes nothing.
            var callback = new StringBuilder();
            callback.Append("function(arr)");
            callback.Append("{ if (arr != undefined){ ");
            if (!string.IsNullOrEmpty(onClientSelectedWorkflowChanged) || !string.IsNullOrEmpty(onClientSelectedWorkflowTypeChanged))
            {
                // The hooks compare against the hidden fields before they are overwritten below,
                // so they see the old values.
                callback.Append("var e = { cancel: false, selectedWorkflow: arr[0], selectedWorkflowSpace: arr[1] };");
                if (!string.IsNullOrEmpty(onClientSelectedWorkflowChanged))
                {
                    callback.Append("if (" + wfId + ".value != arr[0]) {");
                    callback.Append(onClientSelectedWorkflowChanged + "(e);");
                    callback.Append("if (e.cancel) { return false; }");
                    callback.Append("}");
                }

                if (!string.IsNullOrEmpty(onClientSelectedWorkflowTypeChanged))
                {
                    callback.Append("if (" + wfId + ".value == arr[0] && " + wfSpaceId + ".value != arr[1]) {");
                    callback.Append(onClientSelectedWorkflowTypeChanged + "(e);");
                    callback.Append("if (e.cancel) { return false; }");
                    callback.Append("}");
                }
            }

            // Also computed before the overwrite. For example, old values ("A", "") and arr ["A",
            // "S", …] give true because only the space changed.
            if (AutoPostBack)
            {
                callback.Append("var result = (" + wfId + ".value != arr[0] || " + wfSpaceId + ".value != arr[1]);");
            }
            else
            {
                callback.Append("var result = false;");
            }

            // Copies the choice into the fields; the hidden fields are what the server reads on
            // postback.
            callback.Append(wfId + ".value = arr[0];");
            callback.Append(wfSpaceId + ".value = arr[1];");
            callback.Append(path + ".value = arr[2];");
            callback.Append("return result; }; return false; }");
            options.ClientCallback = callback.ToString();
            // The button's client click runs the script that opens the dialog with the URL
            // modifier and callback set above.
            pickerButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(options);

            base.OnPreRender(e);
        }

        /// <summary>
        /// Applied at render time so these settings override earlier ones: the button takes this
        /// control's style and uses its text as a tooltip, and the text box is read-only so it only
        /// changes through the dialog callback.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            pickerButton.ControlStyle.MergeWith(ControlStyle);
            pickerButton.ToolTip = pickerButton.Text;
            pickerTextBox.ReadOnly = true;

            base.Render(writer);
        }

        /// <summary>
        /// Client counterpart of the validator: valid when either hidden field is non-empty. The
        /// server check instead requires SelectedWorkflow to resolve, so a reference to a workflow
        /// that can't be found passes here but fails on the server.
        /// </summary>
        internal string GetClientValidationFunction()
        {
            EnsureChildControls();

            var wfId = "document.getElementById('" + selectedWorkflowField.ClientID + "')";
            var wfSpaceId = "document.getElementById('" + selectedWorkflowSpaceField.ClientID + "')";

            return "function(val) { val.isvalid = " + wfId + ".value != '' || " + wfSpaceId + ".value != ''; }";
        }

        /// <summary>
        /// Turns the dialog's query options into a display path. A space id wins over a workflow id
        /// and stands for the space's active workflow. Returns null when neither is set or the
        /// workflow can't be found.
        /// </summary>
        internal static string GetPathFromOptions(WorkflowPickerPageModalDialogOptions options)
        {
            WorkflowReference reference = null;
            var workflowSpaceId = options.SelectedWorkflowSpace;
            if (workflowSpaceId != Guid.Empty)
            {
                reference = new ActiveWorkflowReference(workflowSpaceId);
            }
            else if (options.SelectedWorkflow != Guid.Empty)
            {
                reference = new WorkflowReference(options.SelectedWorkflow);
            }

            if (reference != null)
            {
                var isActive = false;
                var workflow = GetWorkflowFromWorkflowReference(reference, out isActive);
                if (workflow != null)
                {
                    return GetPathFromWorkflow(workflow, isActive);
                }
            }

            return null;
        }

        /// <summary>
        /// An empty reference clears the text, and an unresolved reference shows its raw id.
        /// Otherwise the workflow id goes into its hidden field, the space id goes into the other
        /// only for an active reference, and the text box shows the decoded path.
        /// </summary>
        private void InitControls()
        {
            var reference = SelectedWorkflowReference;
            if (reference == null || reference.ToId == Guid.Empty)
            {
                pickerTextBox.Text = "";
                return;
            }

            var isActive = false;
            var workflow = GetWorkflowFromWorkflowReference(reference, out isActive);
            if (workflow == null)
            {
                pickerTextBox.Text = reference.ToId.ToString();
                return;
            }

            selectedWorkflowField.Value = workflow.Id.ToString();
            if (isActive)
            {
                selectedWorkflowSpaceField.Value = workflow.Space.Id.ToString();
            }

            pickerTextBox.Text = Page.Server.UrlDecode(GetPathFromWorkflow(workflow, isActive));
        }

        /// <summary>
        /// Clears the cached workflow and every child value, and drops IsInitialized so the next
        /// PreRender rebuilds them from the new reference.
        /// </summary>
        private void Invalidate()
        {
            EnsureChildControls();

            selectedWorkflow = null;
            pickerTextBox.Text = string.Empty;
            selectedWorkflowField.Value = string.Empty;
            selectedWorkflowSpaceField.Value = string.Empty;
            IsInitialized = false;
        }

        private void OnSelectedWorkflowChanged()
        {
            var handler = (EventHandler)Events[eventSelectedWorkflowChanged];
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnSelectedWorkflowTypeChanged()
        {
            var handler = (EventHandler)Events[eventSelectedWorkflowTypeChanged];
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnPickerButtonClick(object sender, EventArgs e)
        {
            ProcessSelectedWorkflowChanged();
        }

        /// <summary>
        /// TextChanged can fire on a postback raised by another control; only a postback raised by
        /// the text box itself is processed here.
        /// </summary>
        private void OnPickerTextBoxTextChanged(object sender, EventArgs e)
        {
            if (Page.AutoPostBackControl == pickerTextBox)
            {
                ProcessSelectedWorkflowChanged();
            }
        }

        /// <summary>
        /// Reads the hidden fields first because assigning SelectedWorkflowReference below calls
        /// Invalidate, which clears them. A non-empty space value takes precedence and yields an
        /// ActiveWorkflowReference.
        /// </summary>
        private void ProcessSelectedWorkflowChanged()
        {
            WorkflowReference workflowReference = null;
            var sameWorkflowSpaceValue = selectedWorkflowSpaceField.Value;
            if (!string.IsNullOrEmpty(sameWorkflowSpaceValue))
            {
                workflowReference = new ActiveWorkflowReference(sameWorkflowSpaceValue);
            }
            else
            {
                var workflowValue = selectedWorkflowField.Value;
                if (!string.IsNullOrEmpty(workflowValue))
                {
                    workflowReference = new WorkflowReference(workflowValue);
                }
            }

            var previousWorkflowReference = SelectedWorkflowReference;
            // If nothing was selected before and nothing is selected now, both state and events
            // are left untouched.
            if (previousWorkflowReference == null && workflowReference == null)
            {
                return;
            }

            // The new reference is stored even when it doesn't resolve; only the events depend on
            // resolution.
            SelectedWorkflowReference = workflowReference;

            bool isNewWorkflowActive;
            var newWorkflow = GetWorkflowFromWorkflowReference(workflowReference, out isNewWorkflowActive);

            bool isPreviousWorkflowActive;
            var previousWorkflow = GetWorkflowFromWorkflowReference(previousWorkflowReference, out isPreviousWorkflowActive);

            // A new choice that can't be resolved raises no event.
            if (newWorkflow == null)
            {
                return;
            }

            if (previousWorkflowReference == null || previousWorkflow == null)
            {
                OnSelectedWorkflowChanged();
            }
            else
            {
                // Example: the previous choice is workflow W by id and the new one is the active
                // entry of its space, whose active workflow is W. The ids match but the kinds
                // differ, so SelectedWorkflowTypeChanged fires; if the space's active workflow
                // were another workflow, SelectedWorkflowChanged would fire instead. The same kind
                // with the same id raises nothing.
                if (isNewWorkflowActive != isPreviousWorkflowActive)
                {
                    if (newWorkflow.Id != previousWorkflow.Id)
                    {
                        OnSelectedWorkflowChanged();
                    }
                    else
                    {
                        OnSelectedWorkflowTypeChanged();
                    }
                }
                else
                {
                    if (newWorkflow.Id != previousWorkflow.Id)
                    {
                        OnSelectedWorkflowChanged();
                    }
                }

            }
        }

        private static Workflow GetWorkflowFromWorkflowReference(WorkflowReference workflowReference)
        {
            var isActive = false;
            return GetWorkflowFromWorkflowReference(workflowReference, out isActive);
        }

        /// <summary>
        /// isActive reports the reference kind, not success: it is true for any
        /// ActiveWorkflowReference even when that lookup returns null. A plain reference with an
        /// empty id returns null without asking the service.
        /// </summary>
        private static Workflow GetWorkflowFromWorkflowReference(WorkflowReference workflowReference, out bool isActive)
        {
            Workflow workflow = null;
            isActive = false;

            if (workflowReference == null)
            {
                return workflow;
            }

            var reference = workflowReference as ActiveWorkflowReference;
            if (reference != null)
            {
                workflow = GetWorkflowFromActiveWorkflowReference(reference);
                isActive = true;
            }
            else
            {
                var workflowId = workflowReference.ToId;
                if (workflowId != Guid.Empty)
                {
                    var workflowDefinitionService = WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>();
                    if (workflowDefinitionService != null)
                    {
                        workflowDefinitionService.TryGetWorkflow(workflowId, out workflow);
                    }
                }
            }

            return workflow;
        }

        /// <summary>
        /// Resolves a space id to that space's current ActiveWorkflow; returns null for an empty
        /// id, a missing service or an unknown space.
        /// </summary>
        private static Workflow GetWorkflowFromActiveWorkflowReference(ActiveWorkflowReference reference)
        {
            var workflowSpaceId = reference.ToId;
            if (workflowSpaceId != Guid.Empty)
            {
                var workflowDefinitionService = WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>();
                if (workflowDefinitionService != null)
                {
                    WorkflowSpace workflowSpace;
                    if (workflowDefinitionService.TryGetWorkflowSpace(workflowSpaceId, out workflowSpace))
                    {
                        return workflowSpace.ActiveWorkflow;
                    }
                }
            }

            return null;
        }
    }
}

/*
 * A wizard view that edits a web service fault activity. Its details page, at index 1, holds a
 * list of the workflow's web service listener activities to use as input and a fault string box
 * edited through an expression wizard. The chosen input activity id is kept in view state. On the
 * first request it is taken from the activity, and the dropdown handler changes it after that.
 * SaveTo writes the input reference and fault string back, and throws when the input activity
 * cannot be resolved. Event handlers are attached the first time the Wizard property is read.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.EventModel;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener
{
    public class WebServiceFaultActivityWizard : ActivityWizardView
    {
        #region Constants

        /// <summary>
        /// Serves both as the details page index reported to the base class and as the page
        /// searched for this wizard's controls.
        /// </summary>
        private const int WebServiceFaultActivityDefaultDetailsPageIndex = 1;

        #endregion

        #region Fields

        /// <summary>
        /// Guards AttachEvents so the handlers are added only once per control instance.
        /// </summary>
        private bool eventsAttached;

        #endregion

        #region Controls

        protected WebControls.WizardForm WizardForm;
        protected WebControls.WizardTemplatedPage ActivityDetailsPage;
        protected WebControls.WizardTemplatedPage MethodBindingPage;
        protected UpdateProgress UpdateProgress1;

        #endregion

        #region Properties

        /// <summary>
        /// The handlers are only in place after this property has first been read, so a change
        /// event raised before that read would go unhandled.
        /// </summary>
        public override WebControls.WizardForm Wizard
        {
            get
            {
                if (!this.eventsAttached)
                    AttachEvents();

                return this.WizardForm;
            }
        }

        protected override int DefaultDetailsPageIndex
        {
            get { return WebServiceFaultActivityDefaultDetailsPageIndex; }
        }

        private WebServiceFaultActivity Activity
        {
            get { return (WebServiceFaultActivity)this.Host.WorkflowElement; }
        }

        /// <summary>
        /// Guid.Empty means no input activity is selected.
        /// </summary>
        private Guid InputActivityId
        {
            get { return this.ViewState.Get<Guid>("InputActivityId"); }
            set { this.ViewState.Set<Guid>("InputActivityId", value); }
        }

        /// <summary>
        /// Null when no id is set, or when the workflow's activity with that id is not a
        /// WebServiceListenerActivity.
        /// </summary>
        private WebServiceListenerActivity InputActivity
        {
            get
            {
                if (this.InputActivityId != Guid.Empty)
                    return this.Activity.Workflow.GetActivity(this.InputActivityId) as WebServiceListenerActivity;
                else
                    return null;
            }
        }

        /// <summary>
        /// The controls are looked up on the details page on every access, not cached.
        /// </summary>
        private DropDownList InputActivityDropDownList
        {
            get { return WizardForm.WizardPages[WebServiceFaultActivityDefaultDetailsPageIndex].FindControl<DropDownList>("InputActivityDropDownList"); }
        }

        private TextBox FaultStringTextBox
        {
            get { return WizardForm.WizardPages[WebServiceFaultActivityDefaultDetailsPageIndex].FindControl<TextBox>("FaultStringTextBox"); }
        }

        private Button FaultStringButton
        {
            get { return WizardForm.WizardPages[WebServiceFaultActivityDefaultDetailsPageIndex].FindControl<Button>("FaultStringButton"); }
        }

        private ExpressionTextBoxValidator FaultStringTextBoxValidator
        {
            get { return WizardForm.WizardPages[WebServiceFaultActivityDefaultDetailsPageIndex].FindControl<ExpressionTextBoxValidator>("FaultStringTextBoxValidator"); }
        }

        #endregion

        #region Methods

        public override void SaveTo(Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            WebServiceFaultActivity activity = (WebServiceFaultActivity)workflowElement;

            // Throws when the id does not resolve to a listener, and that includes when nothing is
            // selected.
            Guid inputActivityId = this.InputActivityId;
            if (this.InputActivity == null)
                throw new InvalidOperationException("Input Activity was not found.");
            activity.InputActivity = new ActivityReference(inputActivityId);

            // The text is trimmed, and whitespace-only text clears the fault string to null. For
            // example, "  Bad input " is stored as the string expression "Bad input".
            string faultString = this.FaultStringTextBox.Text.Trim();
            if (faultString.Length == 0)
            {
                activity.FaultString = null;
            }
            else
            {
                activity.FaultString = SqExpression.String(faultString);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The list and the initial selection are loaded only on the first request. After that,
            // view state and the dropdown handler keep them.
            if (!this.Page.IsPostBack)
            {
                this.PopulateInputActivityDropDownList();

                WebServiceFaultActivity activity = this.Activity;

                if (activity.InputActivity != null)
                {
                    this.InputActivityId = activity.InputActivity.ToId;
                    this.InputActivityDropDownList.TrySetSelectedValue(this.InputActivityId.ToString());
                }
                if (this.InputActivity == null)
                {
                    // An error is shown only when a non-empty stored reference fails to resolve. A
                    // missing or empty reference stays silent.
                    if (activity.InputActivity != null && activity.InputActivity.ToId != Guid.Empty)
                        this.GetService<IUIService>().ShowError("Input Activity was not found.");
                }

                SqExpression faultString = activity.FaultString;
                if (faultString != null)
                {
                    this.FaultStringTextBox.Text = faultString.ToString();
                }
            }

            // Rebuilt on every request so the editor button always opens the expression wizard,
            // which writes into the fault string box.
            WorkflowExpressionWizardOptions faultStringOptions = new WorkflowExpressionWizardOptions(this, this.Activity.Workflow, this.Activity);
            faultStringOptions.PageTitle = "Fault String Editor";
            faultStringOptions.WizardTitle = "Fault String Editor";
            faultStringOptions.ClientValueControl = this.FaultStringTextBox.ClientID;
            faultStringOptions.ExpressionFormat = SqExpressionFormat.String;
            this.FaultStringButton.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(faultStringOptions);

            base.OnPreRender(e);
        }

        private void PopulateInputActivityDropDownList()
        {
            DropDownList ddl = this.InputActivityDropDownList;

            ddl.Items.Clear();
            // The leading blank item has an empty value, which the selection handler maps to
            // Guid.Empty.
            ddl.Items.Add(new ListItem());
            foreach (Activity activity in this.Activity.Workflow.Activities.OrderBy(a => a.Name))
            {
                if (activity is WebServiceListenerActivity)
                    ddl.Items.Add(new ListItem(activity.Name, activity.Id.ToString()));
            }
        }

        private void AttachEvents()
        {
            InputActivityDropDownList.SelectedIndexChanged += OnInputActivityDropDownListSelectedIndexChanged;
            FaultStringTextBoxValidator.ParseContextCreating += FaultStringTextBoxValidator_ParseContextCreating;
            this.eventsAttached = true;
        }

        private void FaultStringTextBoxValidator_ParseContextCreating(object sender, EventArgs e)
        {
            ((ExpressionTextBoxValidator)sender).ParseArguments = new object[] { this.Activity };
        }

        #endregion

        #region Event Handlers

        private void OnInputActivityDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList activityDropDownList = (DropDownList)sender;

            // A selected value that is not empty must be a Guid string, which only the listener
            // items supply.
            if (!string.IsNullOrEmpty(activityDropDownList.SelectedValue))
                this.InputActivityId = new Guid(activityDropDownList.SelectedValue);
            else
                this.InputActivityId = Guid.Empty;
        }

        #endregion
    }
}

/*
 * Wizard for a set-stage activity, where the stage is chosen either from the workflow's stage set
 * or typed as an expression. The stage controls sit on wizard page 1, and every method looks them
 * up there by ID. On the first request the combo box is filled from the stage set and the controls
 * are set from the activity's current stage. On postbacks the required-field validators follow the
 * chosen radio button, and SaveTo turns the chosen mode into a stage expression. The custom
 * validator checks typed expressions that evaluate to a constant against the stage set.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using ComboBox = SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox;
using ComboBoxItem = SelleZo.Sequence.Forms.Web.UI.Controls.ComboBoxItem;

namespace SelleZo.Sequence.Design.Web.UI.Activities.SetStage
{
    /// <summary>
    /// Class that implements the basic graphical user interface fot a wizard.
    /// </summary>
    public partial class SetStageActivityWizard : ActivityWizardView
    {
        /// <summary>
        /// Gets the control that handles the generic wizard form.
        /// </summary>
        /// <value>Instance of a <see cref="WizardForm" />.</value>
        public override WizardForm Wizard
        {
            get { return WizardForm; }
        }

        /// <summary>
        /// Gets instance of the activity.
        /// </summary>
        /// <value>Instance of a <see cref="SetStageActivity" />.</value>
        private SetStageActivity Activity
        {
            get { return (SetStageActivity)Host.WorkflowElement; }
        }

        protected override int DefaultDetailsPageIndex
        {
            // Page 1 holds the stage controls, and every lookup in this class reads from that
            // page.
            get { return 1; }
        }

        /// <summary>
        /// Populates the stage names on the combo box.
        /// </summary>
        private void FillStages()
        {
            var stagesCombo = Wizard.WizardPages[1].FindControl<ComboBox>("cmbStages");
            stagesCombo.Items.Clear();
            // The combo box is left empty when the workflow defines no stage set name.
            if (this.Activity.Workflow.Stages == null || string.IsNullOrEmpty(this.Activity.Workflow.Stages.StageSetName))
                return;

            // A blank first entry lets "no stage" be selected; SaveTo turns that into a null
            // stage.
            stagesCombo.Items.Add(new ComboBoxItem { Value = string.Empty, Text = string.Empty });

            var stageSet = WorkflowStageItemSet.GetStageItemSet(this.Activity.Workflow.Stages.StageSetName, Host.GetService<IWorkflowEngine>());

            if (stageSet == null) return;

            foreach (var item in stageSet.Items)
            {
                stagesCombo.Items.Add(new ComboBoxItem { Value = item.Name, Text = item.Name });
            }
        }

        /// <summary>
        /// Displays the activity information on the page.
        /// </summary>
        private void BindData()
        {
            var stagesCombo = Wizard.WizardPages[1].FindControl<ComboBox>("cmbStages");
            var rbSetFromList = Wizard.WizardPages[1].FindControl<RadioButton>("rbSetFromList");
            var rbSetDynamicStage = Wizard.WizardPages[1].FindControl<RadioButton>("rbSetDynamicStage");
            var txtStageExpression = Wizard.WizardPages[1].FindControl<TextBox>("txtStageExpression");
            var rfvStages = Wizard.WizardPages[1].FindControl<RequiredFieldValidator>("rfvStages");
            var rfvStageExpression = Wizard.WizardPages[1].FindControl<RequiredFieldValidator>("rfvStageExpression");

            // A constant stage is evaluated to its string and selected in the list, while any
            // other expression is shown as text in dynamic mode.
            if (Activity.IsStageConstantValue())
            {
                rbSetFromList.Checked = true;
                stagesCombo.TrySetSelectedValue(this.Activity.Stage != null ? this.Activity.Stage.Invoke<string>(this.Activity.Workflow, this.Activity) : string.Empty);
                txtStageExpression.Text = string.Empty;
                // Only the validator for the visible mode is enabled, so that the hidden input
                // cannot block the form.
                rfvStages.Enabled = true;
                rfvStageExpression.Enabled = false;
            }
            else
            {
                rbSetDynamicStage.Checked = true;
                txtStageExpression.Text = this.Activity.Stage != null ? this.Activity.Stage.ToString() : string.Empty;
                stagesCombo.SelectedValue = string.Empty;
                rfvStages.Enabled = false;
                rfvStageExpression.Enabled = true;
            }
        }

        /// <summary>
        /// Overrides the default behaviour when the page loads itself on to memory.
        /// </summary>
		/// <param name="e">Event arguments.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            var rfvStages = Wizard.WizardPages[1].FindControl<RequiredFieldValidator>("rfvStages");
            var rfvStageExpression = Wizard.WizardPages[1].FindControl<RequiredFieldValidator>("rfvStageExpression");
            var rbSetFromList = Wizard.WizardPages[1].FindControl<RadioButton>("rbSetFromList");

            if (IsPostBack)
            {
                // The radio choice can change on the client, so on each postback the validators
                // are aligned with it before validation runs.
                rfvStages.Enabled = rbSetFromList.Checked;
                rfvStageExpression.Enabled = !rbSetFromList.Checked;
            }
        }

        /// <summary>
        /// Overrides the default pre render behaviour.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // Filling and binding happen only on the first request, so that the user's selections
            // made on postbacks are not overwritten.
            if (!IsPostBack)
            {
                this.FillStages();
                this.BindData();
            }

            var stageExpressionButton = Wizard.WizardPages[1].FindControl<Button>("btnStageExpression");
            var txtStageExpression = Wizard.WizardPages[1].FindControl<TextBox>("txtStageExpression");

            // The expression button is wired up on every render and returns a string-typed
            // expression into the text box.
            var expressionOptions = new WorkflowExpressionWizardOptions(this, Activity.Workflow, this.Activity)
            {
                PageTitle = "Set Stage Activity Wizard",
                WizardTitle = "Set Stage",
                ExpressionFormat = SqExpressionFormat.Object,
                ExpressionType = TypeCode.String
            };

            expressionOptions.ClientValueControl = txtStageExpression.ClientID;

            stageExpressionButton.OnClientClick = ScriptManager
                .GetCurrent(Page)
                .GetShowModalDialogReference(expressionOptions);
            
            base.OnPreRender(e);
        }

        /// <summary>
        /// Saves the activity specific information.
        /// </summary>
        /// <param name="workflowElement"></param>
        public override void SaveTo(Activity workflowElement)
        {
            base.SaveTo(workflowElement);
            var setStageActivity = (SetStageActivity)workflowElement;

            var stagesCombo = Wizard.WizardPages[1].FindControl<ComboBox>("cmbStages");
            var rbSetFromList = Wizard.WizardPages[1].FindControl<RadioButton>("rbSetFromList");
            var rbSetDynamicStage = Wizard.WizardPages[1].FindControl<RadioButton>("rbSetDynamicStage");
            var txtStageExpression = Wizard.WizardPages[1].FindControl<TextBox>("txtStageExpression");

            if (rbSetFromList.Checked)
            {
                if (stagesCombo.SelectedValue != string.Empty)
                {
                    // The stage name is wrapped in double quotes to make a string-literal
                    // expression; selecting Review stores the expression "Review" with its quotes.
                    setStageActivity.Stage = SqExpression.Object(string.Format("\"{0}\"", stagesCombo.SelectedValue));
                }
                else
                {
                    setStageActivity.Stage = null;
                }
            }
            else
            {
                // In dynamic mode the text is stored as typed, without quoting or checking here.
                setStageActivity.Stage = SqExpression.Object(txtStageExpression.Text);
            }
        }

        /// <summary>
        /// Checkes if the specified test for the stage name is valid.
        /// </summary>
        /// <param name="source">Source of the event execution check.</param>
        /// <param name="args">Arguments to be processed on the check event.</param>
        protected void cvStage_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
        {
            var rbSetDynamicStage = Wizard.WizardPages[1].FindControl<RadioButton>("rbSetDynamicStage");

            args.IsValid = true;

            // List mode is always valid here, because the combo box can only hold names taken from
            // the stage set.
            if (!rbSetDynamicStage.Checked) return;

            var txtStageExpression = Wizard.WizardPages[1].FindControl<TextBox>("txtStageExpression");

            try
            {
                var expression = SqExpression.Object(txtStageExpression.Text);
                // Only expressions that parse to a constant are evaluated and checked against the
                // stage set; any other expression passes without being checked.
                if (expression == null || expression.Parse<string>(Activity).Body.NodeType == System.Linq.Expressions.ExpressionType.Constant)
                {
                    var workflow = Activity.Workflow;
                    var stage = expression.Invoke<string>(workflow, Activity);

                    WorkflowStageItemSet items = null;
                    if (!string.IsNullOrEmpty(workflow.Stages.StageSetName))
                    {
                        items = WorkflowStageItemSet.GetStageItemSet(workflow.Stages.StageSetName, (IWorkflowEngine)GetService(typeof(IWorkflowEngine)));
                    }

                    // Fails when there is no stage set, the set is empty or the name is missing;
                    // the text "Closed" fails when the set has no stage called Closed.
                    if (items == null || items.Items.Count == 0 || items.Items.FirstOrDefault(item => item.Name == stage) == null)
                    {
                        args.IsValid = false;
                    }
                }
            }
            catch
            {
                // Any exception raised while parsing or evaluating the expression also makes the
                // value invalid.
                args.IsValid = false;
            }
        }
    }
}

/*
 * Edits a dynamic task's subject, its due date with a time unit, and its effort in one view. The
 * first pre-render loads the host activity's values into the controls. Every pre-render then
 * builds three expression wizard dialogs, one for each text box, and binds them to the client
 * clicks of the matching buttons. SaveTo writes the controls back onto a given
 * DynamicTaskActivity, but only once that first load has happened.
 */
using System;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.Proxies;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Config;
using SelleZo.Sequence.WebAppConfigSectionManagement;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using System.Web.UI;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask
{
    using SelleZo.Sequence.HotOperations.Activities;
    public class DynamicTaskActivityDetails : ActivityDesignerView
    {
        protected System.Web.UI.WebControls.Label SubjectLabel;
        protected System.Web.UI.WebControls.TextBox SubjectTextBox;
        protected System.Web.UI.WebControls.Button SubjectExpressionButton;
        protected System.Web.UI.WebControls.RequiredFieldValidator subjectRequired;
        protected System.Web.UI.WebControls.Label DueDateLabel;
        protected System.Web.UI.WebControls.RequiredFieldValidator dueDateRequired;
        protected System.Web.UI.WebControls.TextBox DueDateTextBox;
        protected System.Web.UI.WebControls.Button DueDateExpressionButton;
        protected System.Web.UI.WebControls.Label TimeUnitLabel;
        protected System.Web.UI.WebControls.DropDownList TimeUnitDropDown;
        protected System.Web.UI.WebControls.Label EffortLabel;
        protected System.Web.UI.WebControls.Label EffortLabelExplain;
        protected System.Web.UI.WebControls.TextBox EffortTextBox;
        protected System.Web.UI.WebControls.Button EffortExpressionButton;
        protected System.Web.UI.WebControls.Label reqLabel;

        /// <summary>
        /// Casts the host's workflow element directly, so a host editing another activity type
        /// causes an InvalidCastException.
        /// </summary>
        internal DynamicTaskActivity Activity
        {
            get
            {
                return (DynamicTaskActivity)Host.WorkflowElement;
            }
        }

        public override void SaveTo(SelleZo.Sequence.Activity workflowElement)
        {
            // This guard keeps empty controls, from a view that never reached its first
            // pre-render, from overwriting the activity's stored values.
            if (Initialized)
            {
                if (workflowElement is DynamicTaskActivity)
                {
                    DynamicTaskActivity activity = (DynamicTaskActivity)workflowElement;
                    activity.DueDate = DueDateTextBox.Text;
                    // Item values are the enum names, so "Month" parses to TimeUnit.Month.
                    // Enum.Parse throws on any other text.
                    activity.DueDateTimeUnit = (TimeUnit)Enum.Parse(typeof(TimeUnit), TimeUnitDropDown.SelectedValue);
                    // Only the subject is wrapped explicitly as a string expression. The due date
                    // and effort are assigned the raw text, whether typed in or filled in by their
                    // wizards.
                    activity.Subject = SelleZo.Sequence.Expressions.SqExpression.String(SubjectTextBox.Text);
                    activity.Effort = EffortTextBox.Text;
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Initialized)
            {
                // A null subject or an empty-string subject shows as a blank box, so the
                // required-field validator flags it rather than accepting placeholder text.
                SubjectTextBox.Text = this.Activity.Subject == null || this.Activity.Subject == SelleZo.Sequence.Expressions.SqExpression.EmptyString ? string.Empty : this.Activity.Subject.ToString();

                // Each item's text also serves as its value and matches the enum names that SaveTo
                // parses.
                TimeUnitDropDown.Items.Add(new ListItem(TimeUnit.Day.ToString()));
                TimeUnitDropDown.Items.Add(new ListItem(TimeUnit.Hour.ToString()));
                TimeUnitDropDown.Items.Add(new ListItem(TimeUnit.Month.ToString()));
                TimeUnitDropDown.Items.Add(new ListItem(TimeUnit.Week.ToString()));
                TimeUnitDropDown.Items.Add(new ListItem(TimeUnit.Year.ToString()));

                // A stored unit with no matching item falls back to the first item (Day), so the
                // dropdown always holds a value SaveTo can parse.
                if (!TimeUnitDropDown.TrySetSelectedValue(Activity.DueDateTimeUnit.ToString()))
                {
                    TimeUnitDropDown.SelectedIndex = 0; ;
                }

                DueDateTextBox.Text = this.Activity.DueDate == null || this.Activity.DueDate == SelleZo.Sequence.Expressions.SqExpression.EmptyString ? string.Empty : this.Activity.DueDate.ToString();
                // The due date and effort follow the same rule as the subject: null or an
                // empty-string expression shows as blank.
                EffortTextBox.Text = this.Activity.Effort == null || this.Activity.Effort == SelleZo.Sequence.Expressions.SqExpression.EmptyString ? string.Empty : this.Activity.Effort.ToString();

                // Setting the flag here lets SaveTo accept values. It also stops later postbacks
                // from reloading the stored values over the user's edits.
                Initialized = true;
            }

            // The wizard wiring from here on runs on every pre-render, not only the first. The
            // subject wizard works with a String-typed, string-format expression, unlike the Int32
            // object-format wizards for due date and effort.
            WorkflowExpressionWizardOptions expressionsOptions = new WorkflowExpressionWizardOptions(this, this.Activity.Workflow, this.Activity)
            {
                PageTitle = "Dynamic Task Subject",
                WizardTitle = "Customize Dynamic Task Subject",
                ClientValueControl = SubjectTextBox.ClientID,
                ExpressionType = System.TypeCode.String,
                ValidateOnClose = true,
                ExpressionFormat = SelleZo.Sequence.Expressions.SqExpressionFormat.String
            };

            // ScriptManager.GetCurrent returns null when the page has no ScriptManager, so this
            // view needs one on the page.
            SubjectExpressionButton.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(expressionsOptions);

            // Due Date Expressions
            WorkflowExpressionWizardOptions calendarOptions = new WorkflowExpressionWizardOptions(this, this.Activity.Workflow, this.Activity)
            {
                PageTitle = "Dynamic Task Due Date",
                WizardTitle = "Customize Dynamic Task Due Date",
                ClientValueControl = DueDateTextBox.ClientID,
                ExpressionType = System.TypeCode.Int32,
                ValidateOnClose = true,
                ExpressionFormat = SelleZo.Sequence.Expressions.SqExpressionFormat.Object,
            };

            DueDateExpressionButton.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(calendarOptions);

            // Effort Expressions
            WorkflowExpressionWizardOptions effortOptions = new WorkflowExpressionWizardOptions(this, this.Activity.Workflow, this.Activity)
            {
                PageTitle = "Dynamic Task Effort",
                WizardTitle = "Customize Dynamic Task Effort",
                ClientValueControl = EffortTextBox.ClientID,
                ExpressionType = System.TypeCode.Int32,
                ValidateOnClose = true,
                ExpressionFormat = SelleZo.Sequence.Expressions.SqExpressionFormat.Object,
            };

            EffortExpressionButton.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(effortOptions);


        }
    }
}

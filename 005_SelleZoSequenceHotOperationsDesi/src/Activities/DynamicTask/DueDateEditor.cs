/*
 * Edits a dynamic task's due date as a text expression plus a time unit. On the first pre-render
 * it fills the unit list, loads the host activity's stored values and wires the expression button
 * to open a modal expression wizard that writes its result into the text box on the client. SaveTo
 * later copies the text box and the selected unit onto whatever DynamicTaskActivity it is given.
 */
using System;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Proxies;
using System.Resources;
using SelleZo.Sequence.Management;
using SelleZo.Sequence.Design.Web.Proxies;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Security.Cryptography;
using SelleZo.Sequence.Design.Web.UI.Expressions;


namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask
{
    using SelleZo.Sequence.HotOperations.Activities;
    public class DueDateEditor : ActivityDesignerView
    {
        protected System.Web.UI.WebControls.Label DueDateLabel;
        protected System.Web.UI.WebControls.TextBox DueDateTextBox;
        protected System.Web.UI.WebControls.Button DueDateExpressionButton;
        protected System.Web.UI.WebControls.Label TimeUnitLabel;
        protected System.Web.UI.WebControls.DropDownList TimeUnitDropDown;

        /// <summary>
        /// The host's workflow element is cast directly, so an InvalidCastException is thrown if
        /// the host is editing any other activity type.
        /// </summary>
        internal DynamicTaskActivity Activity
        {
            get
            {
                return (DynamicTaskActivity)Host.WorkflowElement;
            }
        }

        /// <summary>
        /// Any element that is not a DynamicTaskActivity is left unchanged. The unit comes from the
        /// dropdown's selected value, which is the enum name, so "Week" parses to TimeUnit.Week;
        /// Enum.Parse throws on a value that is not a member name.
        /// </summary>
        public override void SaveTo(SelleZo.Sequence.Activity workflowElement)
        {
            if (workflowElement is DynamicTaskActivity)
            {
                DynamicTaskActivity activity = (DynamicTaskActivity)workflowElement;
                activity.DueDate = DueDateTextBox.Text;
                activity.DueDateTimeUnit = (TimeUnit)Enum.Parse(typeof(TimeUnit), TimeUnitDropDown.SelectedValue);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The Initialized guard makes this setup run once, so postbacks keep the user's edits
            // instead of reloading the stored values over them.
            if (!Initialized)
            {
                // A ListItem built from a single string uses that text as its value too, which
                // keeps the values equal to the enum names that SaveTo parses back.
                TimeUnitDropDown.Items.Add(new System.Web.UI.WebControls.ListItem(TimeUnit.Day.ToString()));
                TimeUnitDropDown.Items.Add(new System.Web.UI.WebControls.ListItem(TimeUnit.Hour.ToString()));
                TimeUnitDropDown.Items.Add(new System.Web.UI.WebControls.ListItem(TimeUnit.Month.ToString()));
                TimeUnitDropDown.Items.Add(new System.Web.UI.WebControls.ListItem(TimeUnit.Week.ToString()));
                TimeUnitDropDown.Items.Add(new System.Web.UI.WebControls.ListItem(TimeUnit.Year.ToString()));

                // If the stored unit has no matching item, the first item (Day) is selected, so
                // SaveTo always finds a value it can parse.
                if (!TimeUnitDropDown.TrySetSelectedValue(Activity.DueDateTimeUnit.ToString()))
                {
                    TimeUnitDropDown.SelectedIndex = 0; ;
                }

                // A null due date or an empty-string expression shows as a blank box rather than
                // as the text form of an empty expression.
                DueDateTextBox.Text = this.Activity.DueDate == null || this.Activity.DueDate == SelleZo.Sequence.Expressions.SqExpression.EmptyString ? string.Empty : this.Activity.DueDate.ToString();

                // The wizard expects an Int32 object-format expression and validates before
                // closing. ClientValueControl names the text box that receives the result on the
                // client.
                WorkflowExpressionWizardOptions expressionsOptions = new WorkflowExpressionWizardOptions(this, this.Activity.Workflow, this.Activity)
                {
                    PageTitle = "DynamicTask Task Due Date",
                    WizardTitle = "Customize DynamicTask Task Due Date",
                    ClientValueControl = DueDateTextBox.ClientID,
                    ExpressionType = System.TypeCode.Int32,
                    ValidateOnClose = true,
                    ExpressionFormat = SelleZo.Sequence.Expressions.SqExpressionFormat.Object,
                };

                DueDateExpressionButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(expressionsOptions);


                Initialized = true;
            }
        }
    }
}

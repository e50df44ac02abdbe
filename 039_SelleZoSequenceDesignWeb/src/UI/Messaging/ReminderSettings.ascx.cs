/*
 * Shows and edits the reminder of a task message in the message designer and writes it back to the
 * task. On the first render after the view is set up, OnPreRender copies the task's reminder into
 * the controls and sets the shared Initialized flag. SaveTo and IsValid do nothing until that flag
 * is set, so the controls must have been loaded before they are read back. The three radio buttons
 * pick how the reminder time is computed; each option has its own text box, expression wizard
 * button and validator, and a client script shows the matching inputs.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Validations;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    public partial class ReminderSettings : SelleZo.Sequence.Design.Web.UI.Messaging.MessageDesignerView
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Reminders are a task's: the view is shown only for a task.
            Visible = Message is Task;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs on every render, not just the first, so each wizard button is bound to its text
            // box's current client id on postbacks too.
            RegisterExpressionWizards();

            // Loads from the task only once; later renders keep what the user entered in the
            // controls instead of overwriting it with stored values.
            if (!Initialized)
            {
                // The view is shown only for a task (OnInit), so its message is a Task here.
                var message = Message as Task;

                addReminderCheckBox.Checked = message.EnabledReminder;

                if (message.EnabledReminder)
                {
                    var reminder = message.Reminder;

                    if (reminder != null)
                    {
                        // Enum values go into the list as their number in text, e.g. a mode whose
                        // underlying value is 2 selects the item "2"; SaveTo parses that same
                        // numeric string back with Enum.Parse.
                        reminderMode.SelectedValue = ((int)reminder.Mode).ToString();
                        usingWorkingTime.Checked = reminder.UseWorkingHours;

                        switch (reminder.CalculationOptions)
                        {
                            case TaskReminderCalculationOptions.DueDate:
                                dueDateReminder.Checked = true;
                                // Clears the other two options so only one radio button ends up
                                // checked.
                                activityCreationReminder.Checked = explicitReminder.Checked = false;
                                // With no stored value the text box keeps whatever text it already
                                // has.
                                if (reminder.CalculationValue != null)
                                {
                                    dueDateIntervalExpression.Text = reminder.CalculationValue.ToString();
                                }
                                dueDateIntervalPart.SelectedValue = ((int)reminder.CalculationTimeUnit).ToString();
                                break;
                            case TaskReminderCalculationOptions.ActivityCreation:
                                activityCreationReminder.Checked = true;
                                dueDateReminder.Checked = explicitReminder.Checked = false;
                                if (reminder.CalculationValue != null)
                                {
                                    activityCreationIntervalExpression.Text = reminder.CalculationValue.ToString();
                                }
                                activityCreationIntervalPart.SelectedValue = ((int)reminder.CalculationTimeUnit).ToString();
                                break;
                            case TaskReminderCalculationOptions.Explicit:
                                explicitReminder.Checked = true;
                                dueDateReminder.Checked = activityCreationReminder.Checked = false;
                                if (reminder.CalculationValue != null)
                                {
                                    explicitReminderExpression.Text = reminder.CalculationValue.ToString();
                                }
                                // An explicit reminder is a date expression, so it has no time
                                // unit to load.
                                break;

                        }
                    }
                }

                Initialized = true;
            }

            // Recomputed on every render so the panel follows the checkbox after each postback,
            // not only on first load.
            reminderSettingsPanel.Enabled = addReminderCheckBox.Checked;

            // Index of the chosen option for the client script: 0 due date, 1 activity creation, 2
            // explicit; if no radio button is checked it also falls back to 2.
            var selection = 0;

            if (dueDateReminder.Checked)
                selection = 0;
            else if (activityCreationReminder.Checked)
                selection = 1;
            else
                selection = 2;

            // Uses a fixed type and key, so ScriptManager includes the script once per page even
            // if it is registered again.
            ScriptManager.RegisterClientScriptInclude(
                this
                , GetType()
                , "ReminderSettings"
                , SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/Messaging/ReminderSettings.js"));

            // Registered on the update panel so the call also runs after partial postbacks that
            // refresh the panel, reapplying the option-dependent state in the browser.
            ScriptManager.RegisterStartupScript(updatePanel1, updatePanel1.GetType(), "disabled", " reminderTypeChange(" + selection + "); ", true);
        }

        public override void SaveTo(Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            // Without a loaded view the controls hold no task data, so the task is left untouched.
            if (Initialized)
            {
                var message = (GetMessage(workflowElement) as Task);

                if (message != null)
                {
                    message.EnabledReminder = addReminderCheckBox.Checked;

                    if (message.EnabledReminder)
                    {
                        // A new reminder replaces any existing one; fields not set for the chosen
                        // option, such as the time unit of an explicit reminder, are not assigned
                        // here.
                        var reminder = new TaskReminder();
                        message.Reminder = reminder;

                        reminder.UseWorkingHours = usingWorkingTime.Checked;
                        // Parses the numeric string written in OnPreRender; a missing or
                        // non-numeric value makes Enum.Parse throw.
                        reminder.Mode = (TaskReminderMode)Enum.Parse(typeof(TaskReminderMode), reminderMode.SelectedValue);
                        if (dueDateReminder.Checked)
                        {
                            reminder.CalculationOptions = TaskReminderCalculationOptions.DueDate;
                            reminder.CalculationTimeUnit = (TimeUnit)Enum.Parse(typeof(TimeUnit), dueDateIntervalPart.SelectedValue);
                            reminder.CalculationValue = SqExpression.Object(dueDateIntervalExpression.Text);
                        }
                        else if (activityCreationReminder.Checked)
                        {
                            reminder.CalculationOptions = TaskReminderCalculationOptions.ActivityCreation;
                            reminder.CalculationTimeUnit = (TimeUnit)Enum.Parse(typeof(TimeUnit), activityCreationIntervalPart.SelectedValue);
                            reminder.CalculationValue = SqExpression.Object(activityCreationIntervalExpression.Text);
                        }
                        else if (explicitReminder.Checked)
                        {
                            reminder.CalculationOptions = TaskReminderCalculationOptions.Explicit;
                            reminder.CalculationValue = SqExpression.Object(explicitReminderExpression.Text);
                        }
                    }
                    else
                    {
                        // Turning reminders off drops the stored reminder, so switching them on
                        // later starts from a new one.
                        message.Reminder = null;
                    }

                }
            }
        }

        protected void OnDueDateReminderValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = DueDateReminderIsValid();
        }

        protected void OnActivityCreationReminderValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = ActivityCreationReminderIsValid();
        }

        protected void OnExplicitReminderValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = ExplicitReminderIsValid();
        }

        /// <summary>
        /// Each check passes when its option is not the selected one, so with one radio button
        /// checked at most one message is added; errorMessage is empty when everything passes.
        /// </summary>
        public override bool IsValid(out string errorMessage)
        {
            StringBuilder messages = new StringBuilder();
            bool isValid = true;

            if (Initialized)
            {
                if (!DueDateReminderIsValid())
                {
                    messages.Append("-Value of selected reminder must be numeric.\n");
                    isValid = false;
                }
                if (!ActivityCreationReminderIsValid())
                {
                    messages.Append("-Value of selected reminder must be numeric.\n");
                    isValid = false;
                }
                if (!ExplicitReminderIsValid())
                {
                    messages.Append("-Value of selected reminder must be date.\n");
                    isValid = false;
                }
            }

            errorMessage = messages.ToString();
            return isValid;
        }

        /// <summary>
        /// Fails on empty text or an expression that cannot be parsed for this activity; passes
        /// when the expression's result type is int or when IsTypeconvertible accepts the type.
        /// </summary>
        private bool DueDateReminderIsValid()
        {
            if (addReminderCheckBox.Checked && dueDateReminder.Checked)
            {
                if (dueDateIntervalExpression.Text == string.Empty)
                {
                    return false;
                }
                var expression = SqExpression.Object(dueDateIntervalExpression.Text);
                try
                {
                    var type = expression.Parse(Activity).Body.Type;
                    if (type != typeof(int))
                    {
                        // A non-int result is accepted only if the default value of its type
                        // converts to int; the expression's actual value is not tested.
                        return IsTypeconvertible<int>(type);
                    }
                }
                catch
                {
                    // Any exception while parsing counts as invalid input instead of reaching the
                    // page.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same rules as the due date check, applied to the activity creation text box.
        /// </summary>
        private bool ActivityCreationReminderIsValid()
        {
            if (addReminderCheckBox.Checked && activityCreationReminder.Checked)
            {
                if (activityCreationIntervalExpression.Text == "")
                {
                    return false;
                }
                var expression = SqExpression.Object(activityCreationIntervalExpression.Text);
                try
                {
                    var type = expression.Parse(Activity).Body.Type;
                    if (type != typeof(int))
                    {
                        return IsTypeconvertible<int>(type);
                    }
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Parses the expression as a DateTime expression and also requires its result type to be
        /// exactly DateTime; unlike the interval checks, no conversion is tried.
        /// </summary>
        private bool ExplicitReminderIsValid()
        {
            if (addReminderCheckBox.Checked && explicitReminder.Checked)
            {
                if (explicitReminderExpression.Text == "")
                {
                    return false;
                }
                var expression = SqExpression.Object(explicitReminderExpression.Text);
                try
                {
                    var type = expression.Parse<DateTime>(Activity).Body.Type;
                    if (type != typeof(DateTime))
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds one wizard option set per text box; ClientValueControl names the box the wizard
        /// fills, and ExpressionType matches what the validators require: Int32 for the two
        /// intervals, DateTime for the explicit date.
        /// </summary>
        private void RegisterExpressionWizards()
        {
            var currentScriptManager = ScriptManager.GetCurrent(Page);

            var dueDateExpressionOptions = new WorkflowExpressionWizardOptions(this, Activity.Workflow, Activity);
            dueDateExpressionOptions.PageTitle = "Message Activity Wizard";
            dueDateExpressionOptions.WizardTitle = "Customize Message Reminder";
            dueDateExpressionOptions.ClientValueControl = dueDateIntervalExpression.ClientID;
            dueDateExpressionOptions.ExpressionType = TypeCode.Int32;
            dueDateExpressionOptions.ValidateOnClose = true;
            dueDateExpressionOptions.ExpressionFormat = SqExpressionFormat.Object;
            dueDateIntervalExpressionButton.OnClientClick = currentScriptManager.GetShowModalDialogReference(dueDateExpressionOptions);

            var activityExpressionOptions = new WorkflowExpressionWizardOptions(this, Activity.Workflow, Activity);
            activityExpressionOptions.PageTitle = "Message Activity Wizard";
            activityExpressionOptions.WizardTitle = "Customize Message Reminder";
            activityExpressionOptions.ClientValueControl = activityCreationIntervalExpression.ClientID;
            activityExpressionOptions.ExpressionType = TypeCode.Int32;
            activityExpressionOptions.ValidateOnClose = true;
            activityExpressionOptions.ExpressionFormat = SqExpressionFormat.Object;
            activityCreationIntervalExpressionButton.OnClientClick = currentScriptManager.GetShowModalDialogReference(activityExpressionOptions);

            var explicitReminderExpressionOptions = new WorkflowExpressionWizardOptions(this, Activity.Workflow, Activity);
            explicitReminderExpressionOptions.PageTitle = "Message Activity Wizard";
            explicitReminderExpressionOptions.WizardTitle = "Customize Message Reminder";
            explicitReminderExpressionOptions.ClientValueControl = explicitReminderExpression.ClientID;
            explicitReminderExpressionOptions.ExpressionType = TypeCode.DateTime;
            explicitReminderExpressionOptions.ValidateOnClose = true;
            explicitReminderExpressionOptions.ExpressionFormat = SqExpressionFormat.Object;
            explicitReminderExpressionButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(explicitReminderExpressionOptions);
        }

        /// <summary>
        /// Tests the type by converting its default value to T with TypeUtil.TryConvertValue; the
        /// converted result is discarded and only success or failure is returned.
        /// </summary>
        private bool IsTypeconvertible<T>(Type value)
        {
            object result = null;
            if (!TypeUtil.TryConvertValue(TypeUtil.GetDefaultValue(value), typeof(T), out result))
            {
                return false;
            }
            return true;
        }
    }
}

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    public partial class ReminderSettings
    {
        protected global::System.Web.UI.UpdatePanel updatePanel1;
        protected global::System.Web.UI.WebControls.CheckBox addReminderCheckBox;
        protected global::System.Web.UI.WebControls.Panel reminderSettingsPanel;
        protected global::System.Web.UI.HtmlControls.HtmlTable reminderSettingsTable;
        protected global::System.Web.UI.WebControls.RadioButton dueDateReminder;
        protected global::System.Web.UI.WebControls.TextBox dueDateIntervalExpression;
        protected global::System.Web.UI.WebControls.Button dueDateIntervalExpressionButton;
        protected global::System.Web.UI.WebControls.DropDownList dueDateIntervalPart;
        protected global::System.Web.UI.WebControls.CustomValidator DueDateValidator;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.RadioButton activityCreationReminder;
        protected global::System.Web.UI.WebControls.TextBox activityCreationIntervalExpression;
        protected global::System.Web.UI.WebControls.Button activityCreationIntervalExpressionButton;
        protected global::System.Web.UI.WebControls.DropDownList activityCreationIntervalPart;
        protected global::System.Web.UI.WebControls.CustomValidator ActivityCreationValidator;
        protected global::System.Web.UI.WebControls.RadioButton explicitReminder;
        protected global::System.Web.UI.WebControls.TextBox explicitReminderExpression;
        protected global::System.Web.UI.WebControls.Button explicitReminderExpressionButton;
        protected global::System.Web.UI.WebControls.CustomValidator ExplicitReminderValidator;
        protected global::System.Web.UI.WebControls.CheckBox usingWorkingTime;
        protected global::System.Web.UI.WebControls.DropDownList reminderMode;
    }
}

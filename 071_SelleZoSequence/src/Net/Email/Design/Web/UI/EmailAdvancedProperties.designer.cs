namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public partial class EmailAdvancedProperties
    {
        protected global::System.Web.UI.UpdatePanel UpdatePanel;

        protected global::System.Web.UI.WebControls.TextBox FromTextBox;

        protected global::System.Web.UI.WebControls.Button FromButton;

        protected global::System.Web.UI.WebControls.CheckBox highPrioirtyCheckBox;

        protected global::System.Web.UI.WebControls.TextBox highPriorityTextBox;

        protected global::System.Web.UI.WebControls.Button highPriorityExpressionButton;

        protected global::System.Web.UI.WebControls.Button headerMessageButton;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hedaerValueHidden;

        protected global::System.Web.UI.WebControls.CustomValidator SenderValidator;
    }
}

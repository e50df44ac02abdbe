namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    // The controls of MessageDetails.ascx that its code uses.
    public partial class MessageDetails
    {
        protected global::System.Web.UI.UpdatePanel detailsUpdatePanel;

        protected global::System.Web.UI.WebControls.TextBox subjectTextBox;

        protected global::System.Web.UI.WebControls.Button subjectExpressionButton;

        protected global::System.Web.UI.WebControls.Button messageExpressionButton;

        protected global::System.Web.UI.WebControls.DropDownList formatMessageDropDown;

        protected global::SelleZo.Sequence.Client.Web.UI.Controls.Editor MessageBodyEditorEx;

        protected global::System.Web.UI.WebControls.DropDownList MessageTemplates;

        protected global::System.Web.UI.WebControls.CheckBox useTemplateCheckBox;

        protected global::System.Web.UI.WebControls.CheckBox calculatePerRecipientCheckBox;
    }
}

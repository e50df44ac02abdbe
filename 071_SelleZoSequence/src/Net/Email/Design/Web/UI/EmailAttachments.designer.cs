namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public partial class EmailAttachments
    {
        protected global::System.Web.UI.UpdatePanel attachmentUpdatePanel;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Grid AttachmentsGrid;

        protected global::SelleZo.Rad.Web.UI.RadButton AddAttachmentButton;

        protected global::System.Web.UI.WebControls.CheckBox CompressFileCheckBox;

        protected global::System.Web.UI.WebControls.TextBox CompressedFileNameTextBox;

        protected global::System.Web.UI.WebControls.CustomValidator FileNameRequiredValidator;
    }
}

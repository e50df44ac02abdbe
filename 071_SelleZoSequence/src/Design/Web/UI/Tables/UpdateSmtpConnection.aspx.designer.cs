namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public partial class UpdateSmtpConnection
    {
        protected global::System.Web.UI.WebControls.Label lblTableName;

        protected global::SelleZo.Sequence.Net.Email.Design.Web.UI.SmtpConnectionEditor SmtpConnectionEditorControl;
    }
}

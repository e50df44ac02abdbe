namespace SelleZo.Sequence.Studio.Tables
{
    public partial class AddAccessControlRole
    {
        protected global::System.Web.UI.WebControls.Label lblTableName;

        protected global::SelleZo.Sequence.Studio.Controls.HelpLinkButton helpLinkButton;

        protected global::SelleZo.Sequence.Studio.Tables.AccessControlRole AccessControlRole;
    }
}

namespace SelleZo.Sequence.Design.Web.UI.Security.Tables
{
    public partial class UpdateCredentials
    {
        protected global::System.Web.UI.WebControls.Label lblTableName;

        protected RunAsEditor CredentialControl;
    }
}

namespace SelleZo.Sequence.Studio.Tables
{
    public partial class AccessControlRole
    {
        protected global::System.Web.UI.WebControls.HiddenField HasChanges;

        protected global::System.Web.UI.WebControls.Label NameLabel;

        protected global::System.Web.UI.WebControls.TextBox NameTextBox;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator NameRequired;

        protected global::System.Web.UI.WebControls.CustomValidator NameUnique;

        protected global::System.Web.UI.WebControls.Label DescriptionLable;

        protected global::System.Web.UI.WebControls.TextBox DescriptionTextBox;

        protected global::System.Web.UI.WebControls.Label PermissionsLabel;

        protected global::SelleZo.Rad.Web.UI.RadToolTipManager DescriptionToolTipManager;

        protected global::System.Web.UI.WebControls.ListView PermissionsList;
    }
}

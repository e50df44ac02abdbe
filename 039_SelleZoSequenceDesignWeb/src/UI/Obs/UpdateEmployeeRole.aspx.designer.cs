namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public partial class UpdateEmployeeRole
    {
        protected global::System.Web.UI.WebControls.Label lblTableName;

        protected global::System.Web.UI.WebControls.Label lblName;

        protected global::System.Web.UI.WebControls.TextBox txtName;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator NameRequiredFieldValidator;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator NameSpecialCharacter;

        protected global::System.Web.UI.WebControls.Label lblRoleDescription;

        protected global::System.Web.UI.WebControls.TextBox txtRoleDescription;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RoleDescriptionRequiredFieldValidator;

        protected global::System.Web.UI.WebControls.Label lblRemarks;

        protected global::System.Web.UI.WebControls.TextBox txtRemarks;

        protected global::System.Web.UI.WebControls.Label lblIsDistinct;

        protected global::System.Web.UI.WebControls.CheckBox chkIsDistinct;
    }
}

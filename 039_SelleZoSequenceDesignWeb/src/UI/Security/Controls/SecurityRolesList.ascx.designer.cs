namespace SelleZo.Sequence.Design.Web.UI.Security.Controls
{
    public partial class SecurityRolesList
    {
        protected global::SelleZo.Rad.Web.UI.RadGrid PermissionsGrid;
    }
}

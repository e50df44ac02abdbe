/*
 * Handler for data binding of one role assignment option item.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security.Controls
{
    public delegate void RoleAssignmentsOptionsItemDataBindingEventHandler(object sender, RoleAssignmentsOptionsItemDataBindingEventArgs e);
}

/*
 * Handler for the event raised when role assignments need a data source.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public delegate void RoleAssignmentsNeedDataSourceEventHandler(object sender, RoleAssignmentsNeedDataSourceEventArgs e);
}

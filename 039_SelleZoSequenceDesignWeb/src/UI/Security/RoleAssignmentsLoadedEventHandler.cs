/*
 * Handler for the event raised after role assignments are loaded.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public delegate void RoleAssignmentsLoadedEventHandler(object sender, RoleAssignmentsLoadedEventArgs e);
}

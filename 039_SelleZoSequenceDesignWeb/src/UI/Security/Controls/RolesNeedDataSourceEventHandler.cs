/*
 * Handler for the event raised when roles need a data source.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security.Controls
{
    public delegate void RolesNeedDataSourceEventHandler(object sender, RolesNeedDataSourceEventArgs e);
}

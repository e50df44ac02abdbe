/*
 * Handler for the event raised when a group picker finds a group.
 */
namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public delegate void ObsGroupPickerGroupFoundEventHandler(object sender, ObsGroupPickerGroupFoundEventArgs e);
}

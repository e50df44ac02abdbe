/*
 * Handler for the event raised when a user picker finds a user.
 */
namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public delegate void ObsUserPickerUserFoundEventHandler(object sender, ObsUserPickerUserFoundEventArgs e);
}

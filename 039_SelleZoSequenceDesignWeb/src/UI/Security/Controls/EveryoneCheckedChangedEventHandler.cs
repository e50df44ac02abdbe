/*
 * Handler for the event raised when the Everyone check box changes.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security.Controls
{
    public delegate void EveryoneCheckedChangedEventHandler(object sender, EveryoneCheckedChangedEventArgs e);
}

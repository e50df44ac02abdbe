/*
 * Ensures the visuals toolbox is registered, through a static constructor that runs once per app
 * domain before the control type is first used.
 */
using SelleZo.Sequence.Web.UI.Controls;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.DataStreams.Design.Utils;
using SelleZo.Web.UI.Shell;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public class VisualsToolbox : SequenceUserControl
    {
        static VisualsToolbox()
        {
            VisualsToolboxHelper.EnsureToolboxRegistered();
        }
    }
}

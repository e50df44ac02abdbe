/*
 * Portal page holding only a reference to its ActiveProcessesControl, with no page logic.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    using SelleZo.Sequence.Flowtime.Controls;
    using System.Web.UI.WebControls;

    public class ActiveProcesses : PortalBasePage
    {
        protected ActiveProcessesControl ActiveProcessesControl;
    }
}

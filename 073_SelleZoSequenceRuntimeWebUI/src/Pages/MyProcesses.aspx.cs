/*
 * Portal page exposing one user-instances grid and no logic.
 */
using SelleZo.Sequence.Flowtime.Controls;

namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    public class MyProcesses : PortalBasePage
    {
        protected UserInstancesGridControl UserInstancesGridControl;
    }
}

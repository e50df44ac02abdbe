/*
 * Portal page holding only a shared-instances grid control, with no page logic.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    using Flowtime.Controls;
    using SelleZo.Sequence.Client.Sharing;

    public class ManageSharing : PortalBasePage
    {
        protected SharedInstancesGridControl SharedInstancesGridControl;
    }
}

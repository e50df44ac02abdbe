/*
 * Portal page exposing one processes grid, named Processes, and no logic.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    using SelleZo.Sequence.Flowtime.Controls;

    public class ProcessesList : PortalBasePage
    {
        protected ProcessesGridControl Processes;
    }
}

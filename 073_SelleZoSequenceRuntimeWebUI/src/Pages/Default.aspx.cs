/*
 * Portal page holding its most-used-processes and categories controls, with no logic of its own.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    using SelleZo.Sequence.Flowtime.Controls;
    using System.Web.UI.WebControls;

    public class Default : PortalBasePage
    {
        protected MostlyUsedProcessesControl MostlyUsedProcessesControl;

        protected CategoriesControl CategoriesControl;
    }
}

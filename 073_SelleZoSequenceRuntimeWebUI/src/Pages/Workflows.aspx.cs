/*
 * Portal page holding only a WorkflowsControl reference; it overrides nothing from PortalBasePage.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    using SelleZo.Sequence.Flowtime.Controls;

    public class Workflows : PortalBasePage
    {
        #region Protected Fields

        protected WorkflowsControl WorkflowsControl;

        #endregion
    }
}

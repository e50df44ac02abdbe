namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls
{
    using Rad.Web.Design;
    using Rad.Web.UI;
    using Sequence.Extensions;

    /// <summary>
    /// Designer for the AjaxLoadingPanel control.
    /// </summary>
    public class AjaxLoadingPanelDesigner : RadAjaxLoadingPanelDesigner
    {
    }
}

extern alias RadWebDesign008;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls
{
    using Rad.Web.Design;
    using Rad.Web.UI;
    using Sequence.Extensions;

    /// <summary>
    /// Designer for the AjaxLoadingPanel control.
    /// </summary>
    public class AjaxLoadingPanelDesigner : RadWebDesign008::SelleZo.Rad.Web.Design.RadAjaxLoadingPanelDesigner
    {
    }
}

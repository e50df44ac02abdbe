namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// The forms' AJAX loading panel: the web control library's loading panel under the forms'
    /// controls namespace (051's designer adapter designs it; 063's job run history page uses it).
    /// </summary>
    public class AjaxLoadingPanel : global::SelleZo.Rad.Web.UI.RadAjaxLoadingPanel
    {
    }
}

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// The forms' AJAX manager: the Rad AJAX manager under the forms' controls namespace, as
    /// 039's table row editor uses it.
    /// </summary>
    public class AjaxManager : SelleZo.Rad.Web.UI.RadAjaxManager
    {
    }
}

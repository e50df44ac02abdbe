namespace SelleZo.Rad.Web.UI
{
    /// <summary>One AJAX setting: the control that starts a request and the controls it updates.</summary>
    public class AjaxSetting
    {
    }
}

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A control an AJAX setting updates, with the loading panel shown over it.</summary>
    public class AjaxUpdatedControl
    {
    }
}

namespace SelleZo.Rad.Web.UI
{
    /// <summary>One page of a multi page, holding its own controls.</summary>
    public class RadPageView : System.Web.UI.WebControls.WebControl
    {
    }
}

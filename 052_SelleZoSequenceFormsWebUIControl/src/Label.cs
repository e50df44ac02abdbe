namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// The forms' label: the web label under the forms' controls namespace. Written from its callers
    /// (039's activity editors).
    /// </summary>
    public class Label : System.Web.UI.WebControls.Label
    {
    }
}

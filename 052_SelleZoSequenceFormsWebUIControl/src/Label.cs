namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// The forms' label: the web control library's label under the forms' controls namespace.
    /// </summary>
    public class Label : global::SelleZo.Rad.Web.UI.RadLabel
    {
    }
}

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// The forms' hyperlink (the control the UI generation's hyperlink template writes as
    /// sq8:HyperLink): the framework's hyperlink in the forms' controls namespace, kept here with
    /// its only user for the same reason as <see cref="RadioButtonList"/>.
    /// </summary>
    public class HyperLink : System.Web.UI.WebControls.HyperLink
    {
    }
}

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// The forms' radio button list (the control the UI generation's radio button template writes
    /// as sq8:RadioButtonList): the framework's list in the forms' controls namespace. It is kept
    /// here, with its only user, since the design parts that import both that namespace and
    /// System.Web.UI.WebControls name the framework's list.
    /// </summary>
    public class RadioButtonList : System.Web.UI.WebControls.RadioButtonList
    {
    }
}

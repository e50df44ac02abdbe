using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// The forms' list box, whose items the list wizard's adapters read and replace: the Rad list box
    /// in the forms' controls namespace, as the forms' combo box is the Rad combo box. It is kept
    /// here, with its only users, since the parts that import both that namespace and
    /// System.Web.UI.WebControls (039's stored procedure activity page) name the framework's list box.
    /// </summary>
    public class ListBox : RadListBox
    {
    }

    /// <summary>An item of the forms' list box.</summary>
    public class ListBoxItem : RadListBoxItem
    {
        public ListBoxItem()
        {
        }

        public ListBoxItem(string text, string value)
            : base(text, value)
        {
        }
    }
}

/*
 * Text box designer with no behavior beyond its base.
 */
using SelleZo.Rad.Web.Design;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls {
    public class TextBoxDesigner : RadTextBoxDesigner {
        public TextBoxDesigner() : base() { }
    }
}

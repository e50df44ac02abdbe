/*
 * Plain control designer for the text control, with no overrides.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls {
    public class TextDesigner : ControlDesigner {
        public TextDesigner() : base() { }

    }
}

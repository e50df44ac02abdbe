using System.ComponentModel.Design;
// using SelleZo.Rad.Texts; -- no part declares this namespace and the file uses none of its types
using SelleZo.Rad.Web.Design.Adapters;
using SelleZo.Rad.Web.UI;
// using SelleZo.Rad.Web.UI.Texts; -- no part declares this namespace and the file uses none of its types
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;
// using Resources = SelleZo.Sequence.Web.UI.Design.Properties.Resources; -- no part declares this class and the file does not use it
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    /// <summary>
    /// Adds nothing to RadMaskedTextBoxDesignerAdapter. Basic settings for masked text boxes are
    /// decided entirely by that base class.
    /// </summary>
    public class MaskedTextBoxDesignerAdapter  : RadMaskedTextBoxDesignerAdapter
    {
        public MaskedTextBoxDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {

        }
     
    }
}

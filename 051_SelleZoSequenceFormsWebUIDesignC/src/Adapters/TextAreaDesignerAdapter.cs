// using SelleZo.Rad.Texts; -- no part declares this namespace and the file uses none of its types
using SelleZo.Rad.Web.Design.Adapters;
using SelleZo.Rad.Web.UI;
// using SelleZo.Rad.Web.UI.Texts; -- no part declares this namespace and the file uses none of its types
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    /// <summary>
    /// Text area elements reuse the text box adapter's behaviour unchanged. The control type is
    /// fully qualified here because System.Web.UI is not imported.
    /// </summary>
    public class TextAreaDesignerAdapter : RadTextBoxDesignerAdapter
    {
        public TextAreaDesignerAdapter(System.Web.UI.Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        { 
        }
    }
}

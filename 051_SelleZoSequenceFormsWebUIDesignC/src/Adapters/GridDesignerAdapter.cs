using System.ComponentModel.Design;
using SelleZo.Rad.Web.Design.Adapters;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;
// using Resources = SelleZo.Sequence.Web.UI.Design.Properties.Resources; -- no part declares this class and the file does not use it
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    /// <summary>
    /// Adds nothing to RadGridDesignerAdapter. It exists so grid elements get an adapter type in
    /// this namespace that a provider can create.
    /// </summary>
    public class GridDesignerAdapter : RadGridDesignerAdapter
    {
        public GridDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
                
        }

     
    }
}

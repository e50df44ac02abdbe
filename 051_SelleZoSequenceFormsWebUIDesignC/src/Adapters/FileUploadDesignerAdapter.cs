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
    /// Adds no behaviour of its own. Basic properties and actions come from
    /// RadUploadDesignerAdapter, so changes to file upload design-time handling belong there.
    /// </summary>
    public class FileUploadDesignerAdapter : RadUploadDesignerAdapter
    {
        public FileUploadDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
                
        }

    }
}

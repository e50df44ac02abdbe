/*
 * Public, sealed factory through which the form designer gets a FormDesignerAdapter, whose class
 * and constructor are internal. Each call builds a new adapter.
 */
using SelleZo.Sequence.Forms.Design;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design.Adapters;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public sealed class FormDesignerAdapterProvider : FormElementDesignerProvider
    {
        /// <summary>
        /// The designer host is ignored. The parent region adapter becomes the new adapter's region
        /// adapter.
        /// </summary>
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new FormDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}

using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Forms.Design.Adapters
{
    /// <summary>
    /// The common adapter for web controls. It puts the size and the label among the basic
    /// properties.
    /// </summary>
    public class WebControlDesignerAdapter : ControlDesignerAdapter
    {
        public WebControlDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }

        /// <summary>
        /// Marks the basic UI properties of the control.
        /// </summary>
        /// <param name="properties">The properties of the control being designed.</param>
        protected override void FilterBasicProperties(IDictionary properties)
        {
            // The base marks its own basic properties first, and these are added to that set.
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("Width", properties);
            MarkAsBasicUIProperty("Height", properties);
            MarkAsBasicUIProperty("Label", properties);
        }
    }
}

/*
 * Chooses the combo box's basic designer properties. The item-container base already marks
 * Enabled, TabIndex, ToolTip and Visible and rewrites the combo box action list; this adds
 * EmptyMessage, Filter, ItemsPerRequest and MinFilterLength, the last captioned "Minimum Filter
 * Length".
 */
using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Rad.Web.Design.Adapters
{
    public class RadComboBoxDesignerAdapter : RadControlItemContainerDesignerAdpater
    {
        public RadComboBoxDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        { }

        protected override void FilterBasicProperties(IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("EmptyMessage", "Empty Message", properties);
            MarkAsBasicUIProperty("Filter", properties);
            MarkAsBasicUIProperty("ItemsPerRequest", "Items Per Request", properties);
            MarkAsBasicUIProperty("MinFilterLength", "Minimum Filter Length", properties);
        }
    }
}

/*
 * Makes checkboxes editable in the form designer through the general web-control adapter, which
 * adds six everyday settings to the basic property view. The provider creates that adapter for
 * each control it is given.
 */
using System;
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Forms.Design.Adapters;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Rad.Web.Design.Adapters;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public class CheckBoxDesignerAdapter : WebControlDesignerAdapter
    {
        public CheckBoxDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        {
        }

        /// <summary>
        /// Base filtering runs first, then the six named properties are marked as basic, so they
        /// appear in the simplified grid next to whatever the base marked.
        /// </summary>
        protected override void FilterBasicProperties(System.Collections.IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("Checked", properties);
            MarkAsBasicUIProperty("Enabled", properties);
            MarkAsBasicUIProperty("Text", properties);
            // Only this call passes a separate display label, "Tab Index", alongside the property
            // name.
            MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
            MarkAsBasicUIProperty("ToolTip", properties);
            MarkAsBasicUIProperty("Visible", properties);
        }
    }

    public class CheckBoxDesignerAdapterProvider : FormElementDesignerProvider
    {
        public CheckBoxDesignerAdapterProvider() : base() { }

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new CheckBoxDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}

/*
 * Design-time adapters for the ListBox, BulletedList and CheckBoxList controls, together with
 * providers for two of them. Each adapter passes the control, its form element and its region
 * adapter straight to ListControlDesignerAdapter and adds no behaviour of its own. Each provider
 * simply creates its adapter for the element it is given.
 */
#region Using Directives

using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design.WebControls.Adapters;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Forms.Design;

#endregion

namespace System.Web.UI.Design.WebControls.Adapters
{
    public class ListBoxDesignerAdapter : ListControlDesignerAdapter
    {
        public ListBoxDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }
    }

    public class ListBoxDesignerAdapterProvider : FormElementDesignerProvider
    {
        /// <summary>
        /// The designer host argument is not used. The parent region adapter becomes the new
        /// adapter's region adapter.
        /// </summary>
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control,
            IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new ListBoxDesignerAdapter(control, element, parentRegionAdapter);
        }
    }

    public class BulletedListDesignerAdapter : ListControlDesignerAdapter
    {
        public BulletedListDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }
    }

    public class BulletedListDesignerAdapterProvider : FormElementDesignerProvider
    {
        /// <summary>
        /// Works the same way as the ListBox provider, only with the BulletedList adapter.
        /// </summary>
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control,
            IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new BulletedListDesignerAdapter(control, element, parentRegionAdapter);
        }
    }

    public class CheckBoxListDesignerAdapter : ListControlDesignerAdapter
    {
        public CheckBoxListDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }
    }
}

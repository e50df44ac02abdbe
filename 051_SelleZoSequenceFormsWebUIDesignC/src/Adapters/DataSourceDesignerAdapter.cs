/*
 * Registers the data source control with the form designer. The provider extends the entity data
 * source provider and returns an internal adapter. That adapter keeps the entity adapter's
 * behavior and adds QueryName, labelled "Query Name", to the basic properties.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design.Adapters;
using SelleZo.Sequence.Forms.Design;


namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    internal class DataSourceDesignerAdapter : SelleZo.Sequence.Forms.Design.Adapters.EntityDataSourceDesignerAdapter
    {
        public DataSourceDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {
        }

        protected override void FilterBasicProperties(System.Collections.IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("QueryName", "Query Name" ,properties);
        }


    }

    public class DataSourceDesignerAdapterProvider : EntityDataSourceDesignerAdapterProvider
    {
        public DataSourceDesignerAdapterProvider() : base() { }

        /// <summary>
        /// Overrides the inherited factory so this control gets the narrower adapter; the designer
        /// host is not used.
        /// </summary>
        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new DataSourceDesignerAdapter(control, element, parentRegionAdapter);
        }
    }
}

using System.ComponentModel;
using System.ComponentModel.Design;
using SelleZo.Rad.Charting;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The smart-tag actions of a chart control; its editors (the palette list) reach the chart
    /// through baseControl.
    /// </summary>
    internal class RadChartDesignersActionList : DesignerActionList
    {
        internal IChartComponent baseControl;

        public RadChartDesignersActionList(IComponent component)
            : base(component)
        {
            baseControl = (IChartComponent)component;
        }
    }
}

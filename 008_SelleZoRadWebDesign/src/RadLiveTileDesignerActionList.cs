/*
 * Uses the tile action list with the product name "LiveTile"; it changes nothing else it inherits.
 */
namespace SelleZo.Rad.Web.Design
{
    using System.ComponentModel;
    using System.Web.UI.Design;
    using System.Web.UI.WebControls;
    using System.ComponentModel.Design;

    using SelleZo.Rad.Web.UI;

    internal class RadLiveTileDesignerActionList : RadBaseTileDesignerActionList
    {
        RadLiveTileDesigner _designer;

        public RadLiveTileDesignerActionList(RadLiveTileDesigner designer, IComponent component)
            : base(designer, component)
        {
            this._designer = designer;
        }

        protected override string ProductName
        {
            get
            {
                // This name replaces the base "TileList".
                return "LiveTile";
            }
        }
    }
}

/*
 * Gives the icon tile its smart-tag actions. ActionLists copies all of the base designer's lists
 * and then adds one list created with this designer and its component. That list differs from its
 * base only in returning "IconTile" as the product name.
 */
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    public class RadIconTileDesigner : RadBaseTileDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                // Keeps the inherited actions ahead of the icon-tile list.
                actionLists.AddRange(base.ActionLists);
                actionLists.Add(new RadIconTileDesignerActionList(this, this.Component));
                return actionLists;
            }
        }


    }
    internal class RadIconTileDesignerActionList : RadBaseTileDesignerActionList
    {
        RadIconTileDesigner _designer;
        public RadIconTileDesignerActionList(RadIconTileDesigner designer, System.ComponentModel.IComponent component)
            :
            base(designer, component)
        {
            _designer = designer;
        }

        /// <summary>
        /// The base list reads its tile-specific name from this override.
        /// </summary>
        protected override string ProductName
        {
            get { return "IconTile"; }
        }

    }
}

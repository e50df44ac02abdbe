/*
 * Builds the smart-tag action lists for the image-and-text tile. ActionLists starts with every
 * list the base tile designer returns and appends one list made from this designer and its
 * component. That appended list overrides only the product name, "ImageAndTextTile".
 */
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    public class RadImageAndTextTileDesigner : RadBaseTileDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                // Adding the base lists first puts the tile-specific list after them.
                actionLists.AddRange(base.ActionLists);
                actionLists.Add(new RadImageAndTextTileDesignerActionList(this, this.Component));
                return actionLists;
            }
        }


    }
    internal class RadImageAndTextTileDesignerActionList : RadBaseTileDesignerActionList
    {
        RadImageAndTextTileDesigner _designer;
        public RadImageAndTextTileDesignerActionList(RadImageAndTextTileDesigner designer, System.ComponentModel.IComponent component)
            :
            base(designer, component)
        {
            _designer = designer;
        }

        /// <summary>
        /// This override is the list's only behaviour of its own.
        /// </summary>
        protected override string ProductName
        {
            get { return "ImageAndTextTile"; }
        }

    }

}

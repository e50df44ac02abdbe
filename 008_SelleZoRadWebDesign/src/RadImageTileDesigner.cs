/*
 * Provides the image tile's smart-tag actions. ActionLists gathers all of the base designer's
 * lists and adds one more, built from this designer and its component, which names the product
 * "ImageTile".
 */
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    public class RadImageTileDesigner : RadBaseTileDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                // The inherited lists come first and the image-tile list goes last.
                actionLists.AddRange(base.ActionLists);
                actionLists.Add(new RadImageTileDesignerActionList(this, this.Component));
                return actionLists;
            }
        }
    }
    internal class RadImageTileDesignerActionList : RadBaseTileDesignerActionList
    {
        RadImageTileDesigner _designer;
        public RadImageTileDesignerActionList(RadImageTileDesigner designer, System.ComponentModel.IComponent component)
            :
            base(designer, component)
        {
            _designer = designer;
        }

        /// <summary>
        /// The only member this list overrides.
        /// </summary>
        protected override string ProductName
        {
            get { return "ImageTile"; }
        }

    }
}

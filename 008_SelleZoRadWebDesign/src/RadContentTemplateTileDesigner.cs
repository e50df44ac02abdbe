/*
 * Supplies the smart-tag actions for the content-template tile. ActionLists takes every list from
 * the base tile designer and appends one more list, built from this designer and its component,
 * whose only own member is the product name "ContentTemplateTile".
 */
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    public class RadContentTemplateTileDesigner : RadBaseTileDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                // The base lists go in first, so the tile-specific list is the last entry.
                actionLists.AddRange(base.ActionLists);
                actionLists.Add(new RadContentTemplateTileDesignerActionList(this, this.Component));
                return actionLists;
            }
        }


    }
    internal class RadContentTemplateTileDesignerActionList : RadBaseTileDesignerActionList
    {
        RadContentTemplateTileDesigner _designer;
        public RadContentTemplateTileDesignerActionList(RadContentTemplateTileDesigner designer, System.ComponentModel.IComponent component)
            :
            base(designer, component)
        {
            _designer = designer;
        }

        /// <summary>
        /// The only value that sets this list apart from the base list.
        /// </summary>
        protected override string ProductName
        {
            get { return "ContentTemplateTile"; }
        }

    }
}

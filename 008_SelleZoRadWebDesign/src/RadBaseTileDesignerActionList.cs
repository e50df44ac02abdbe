/*
 * Gives the shared RadWebControlDesignerActionList base the tile settings: a product name of
 * "TileList" with examples turned off. The live and text tile action lists derive from it and
 * change only the name.
 */
namespace SelleZo.Rad.Web.Design
{
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Web.UI.Design;
    using System.Web.UI.WebControls;

    using SelleZo.Rad.Web.UI;


    using System.Web;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    
    using System.Web.UI;
    
    using System.Drawing.Design;



    internal class RadBaseTileDesignerActionList : RadWebControlDesignerActionList
    {
        /// <summary>
        /// Keeps the designer typed as the tile designer, alongside whatever the base stores.
        /// </summary>
        RadBaseTileDesigner _designer;
        
        public RadBaseTileDesignerActionList(RadBaseTileDesigner designer,IComponent component) :
            base(designer,component)
        {
            this._designer = designer;
        }
        
        protected override string ProductName
        {
            get
            {
                return "TileList";
            }
        }

        /// <summary>
        /// Derived tile lists do not override this, so examples stay off for all of them.
        /// </summary>
        protected override bool EnableExamples
        {
            get { return false; }
        }

    }
}

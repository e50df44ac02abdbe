/*
 * Supplies the sliding zone's smart-tag list, reporting the same product name as the splitter and
 * pane lists.
 */
using System.Web.UI.Design;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadSlidingZoneDesignerActionList : RadWebControlDesignerActionList
    {
        private RadSlidingZoneDesigner _designer;

        public RadSlidingZoneDesignerActionList(RadSlidingZoneDesigner designer, IComponent component)
            : base(designer, component)
        {
            this._designer = designer;
        }

        protected override string ProductName
        {
            get
            {
                return "Splitter";
            }
        }

        /// <summary>
        /// Both options are turned off here, as in the pane and sliding pane lists.
        /// </summary>
        protected override bool EnableLearningCenter
        {
            get
            {
                return false;
            }
        }

        protected override bool EnableSkinChooser
        {
            get
            {
                return false;
            }
        }
    }
}

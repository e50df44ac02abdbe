/*
 * Holds the width, height, margins and content overflow behavior for floated tile items in a list
 * view layout, and reports whether any size or margin is set.
 */
using SelleZo.Rad.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;


namespace SelleZo.Rad.Web.Design
{
    public class RadListViewFloatedTileItemStyle : IRadListViewLayoutStyle
    {

        public Unit ItemWidth { get; set; }
        public Unit ItemHeight { get; set; }
        public Unit MarginTop { get; set; }
        public Unit MarginLeft { get; set; }
        public Unit MarginRight { get; set; }
        public Unit MarginBottom { get; set; }
        public ContentOverflowBehaviorType ContentOverflowBehavior { get; set; }

        public bool IsEmpty
        {
            get
            {
                // Only sizes and margins are checked, so a style that sets only
                // ContentOverflowBehavior still counts as empty.
                return this.ItemWidth.IsEmpty
                    && this.ItemHeight.IsEmpty
                    && this.MarginTop.IsEmpty
                    && this.MarginRight.IsEmpty
                    && this.MarginLeft.IsEmpty
                    && this.MarginBottom.IsEmpty;
            }
        }
    }
}

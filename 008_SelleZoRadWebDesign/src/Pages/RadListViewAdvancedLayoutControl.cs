using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>The advanced settings of the floated tiles layout: the tile style (size, margins, overflow) in a property grid.</summary>
    public class RadListViewAdvancedLayoutControl : UserControl
    {
        private readonly PropertyGrid styleGrid;
        private RadListViewFloatedTileItemStyle floatedTileItemStyle;

        public RadListViewAdvancedLayoutControl()
        {
            styleGrid = SettingsGrid.Create(this);
        }

        public RadListViewFloatedTileItemStyle FloatedTileItemStyle
        {
            get { return floatedTileItemStyle; }
            set
            {
                floatedTileItemStyle = value;
                styleGrid.SelectedObject = value;
            }
        }
    }
}

using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>The property grid the settings pages of the list view and data form wizards show their settings in.</summary>
    internal static class SettingsGrid
    {
        public static PropertyGrid Create(Control page)
        {
            PropertyGrid grid = new PropertyGrid();
            grid.Dock = DockStyle.Fill;
            grid.ToolbarVisible = false;
            page.Controls.Add(grid);
            return grid;
        }
    }
}

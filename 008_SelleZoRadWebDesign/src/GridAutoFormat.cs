using System.Web.UI.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms;


namespace SelleZo.Rad.Web.Design
{
    internal class GridAutoFormat : DesignerAutoFormat
    {
        /// <summary>
        /// Grid given at construction, which receives the skin when Apply is given that grid.
        /// </summary>
        private SelleZo.Rad.Web.UI.RadGrid _grid;

        /// <summary>
        /// Constructor of the GridAutoFormat class
        /// </summary>
        /// <param name="name">Name for the Auto Format scheme</param>
        public GridAutoFormat(SelleZo.Rad.Web.UI.RadGrid grid, string name) : base(name)
        {
            // Name is the name of the Auto Format
            _grid = grid;
        }

        /// <summary>
        /// Apply the selected format to the specified control
        /// </summary>
        /// <param name="control">Control to apply the format to</param>
        public override void Apply(System.Web.UI.Control control)
        {
            ((SelleZo.Rad.Web.UI.RadGrid)control).Skin = base.Name;

            // Apply the skin name to the grid
            if (control == _grid)
            {
                _grid.Skin = base.Name;
            }
        }
    }
}

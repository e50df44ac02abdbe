using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The editors of an edited row's cells, and the values they hold.</summary>
    public class GridEditManager
    {
        public GridEditManager(GridEditableItem item)
        {
            Item = item;
        }

        public GridEditableItem Item { get; private set; }

        /// <summary>
        /// The value an edited cell holds: the text of its first text box (an input box's text
        /// included), else the state of its first check box, else the cell's text.
        /// </summary>
        public object GetCellValue(TableCell cell)
        {
            ITextControl text = Find<Control>(cell, c => c is IEditableTextControl) as ITextControl;
            if (text != null)
            {
                return text.Text;
            }
            CheckBox check = Find<CheckBox>(cell, c => true);
            if (check != null)
            {
                return check.Checked;
            }
            return cell.Text;
        }

        private static T Find<T>(Control parent, System.Func<T, bool> match) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T;
                if (found != null && match(found))
                {
                    return found;
                }
                found = Find(child, match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}

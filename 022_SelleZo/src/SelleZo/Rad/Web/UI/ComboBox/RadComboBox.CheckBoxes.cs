using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Rad.Web.UI
{
    public partial class RadComboBox
    {
        /// <summary>The items whose check boxes are checked, in display order.</summary>
        public IList<RadComboBoxItem> CheckedItems
        {
            get { return Items.Cast<RadComboBoxItem>().Where(i => i.Checked).ToList(); }
        }
    }
}

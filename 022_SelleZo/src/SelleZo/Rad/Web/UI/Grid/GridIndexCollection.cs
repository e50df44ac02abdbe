using System.Collections.Generic;
using System.Globalization;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The hierarchical indexes of grid rows ("0", "0:0_1"); a row of the master table can be
    /// added by its number. Used by 039's recipient picker list grid.
    /// </summary>
    public class GridIndexCollection : List<string>
    {
        public void Add(int index)
        {
            Add(index.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Adds the rows of the master table with the given numbers.</summary>
        public void Add(int[] indexes)
        {
            foreach (int index in indexes)
            {
                Add(index);
            }
        }
    }
}

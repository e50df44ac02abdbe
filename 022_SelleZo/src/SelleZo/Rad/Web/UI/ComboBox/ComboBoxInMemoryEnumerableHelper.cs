using System.Collections;
using System.Collections.Generic;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Counts and pages a combo box's data in memory.</summary>
    public class ComboBoxInMemoryEnumerableHelper
    {
        public int GetCount(IEnumerable data)
        {
            if (data == null)
            {
                return 0;
            }
            ICollection collection = data as ICollection;
            if (collection != null)
            {
                return collection.Count;
            }
            int count = 0;
            foreach (object item in data)
            {
                count++;
            }
            return count;
        }

        /// <summary>The records from startIndex on, at most count of them (all when count is not positive).</summary>
        public IEnumerable GetRange(IEnumerable data, int startIndex, int count)
        {
            List<object> range = new List<object>();
            if (data == null)
            {
                return range;
            }
            int index = 0;
            foreach (object item in data)
            {
                if (index >= startIndex && (count <= 0 || range.Count < count))
                {
                    range.Add(item);
                }
                index++;
            }
            return range;
        }
    }
}

/*
 * Holds mask descriptors in insertion order on CollectionBase's inner list. It adds a lookup by
 * exact mask value and lets callers reorder the list in place with any IComparer.
 */
using System;
using System.Collections;

namespace SelleZo.Rad.Web.Design
{
    internal class DescriptorCollection : CollectionBase
    {
        public void Add(Descriptor item)
        {
            this.InnerList.Add(item);
        }

        public Descriptor FindByMask(string mask)
        {
            foreach (Descriptor item in InnerList)
            {
                // The match is exact and case-sensitive, the first hit wins, and null is returned
                // when nothing matches.
                if (item.Value == mask)
                    return item;
            }
            return null;
        }

        public void Sort(IComparer comparer)
        {
            InnerList.Sort(comparer);
        }

        public int IndexOf(Descriptor item)
        {
            return InnerList.IndexOf(item);
        }
    }
}

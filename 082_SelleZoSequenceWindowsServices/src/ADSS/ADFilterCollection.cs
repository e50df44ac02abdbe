/*
 * Wraps a private List<ADFilter> and exposes it as IList<ADFilter>, passing every member straight
 * to that list. Indexing, insertion, removal and enumeration therefore behave exactly as List<T>
 * does, including its exceptions for out-of-range indexes, and the class adds no checks of its
 * own.
 */
using System.Collections;
using System.Collections.Generic;

namespace SelleZo.Sequence.WindowsServices.ADSS
{
    public class ADFilterCollection : IList<ADFilter>
    {
        /// <summary>
        /// The only state, created empty by the constructor; every member reads or changes it
        /// directly.
        /// </summary>
        List<ADFilter> filters;

        public ADFilterCollection()
        {
            filters = new List<ADFilter>();
        }

        #region IList<ADFilter> Members

        public int IndexOf(ADFilter item)
        {
            return filters.IndexOf(item);
        }

        public void Insert(int index, ADFilter item)
        {
            filters.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            filters.RemoveAt(index);
        }

        public ADFilter this[int index]
        {
            get
            {
                return filters[index];
            }
            set
            {
                filters[index] = value;
            }
        }

        #endregion

        #region ICollection<ADFilter> Members

        public void Add(ADFilter item)
        {
            filters.Add(item);
        }

        public void Clear()
        {
            filters.Clear();
        }

        public bool Contains(ADFilter item)
        {
            return filters.Contains(item);
        }

        public void CopyTo(ADFilter[] array, int arrayIndex)
        {
            filters.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return filters.Count;
            }
        }

        /// <summary>
        /// Always false, so callers may Add, Insert and Remove at any time.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool Remove(ADFilter item)
        {
            return filters.Remove(item);
        }

        #endregion

        #region IEnumerable<ADFilter> Members

        public IEnumerator<ADFilter> GetEnumerator()
        {
            return filters.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Non-generic enumeration reuses the generic enumerator, so both walk the filters in index
        /// order.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}

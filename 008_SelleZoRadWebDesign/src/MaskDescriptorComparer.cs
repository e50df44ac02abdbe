/*
 * Orders mask descriptors for the dialog's list view by description or by sample text, and
 * reverses the result for any order other than ascending.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    internal class MaskDescriptorComparer : IComparer
    {
        private bool _sortByDescription;
        private SortOrder _sortOrder;

        public MaskDescriptorComparer(bool sortByDescription, SortOrder sortOrder)
        {
            _sortByDescription = sortByDescription;
            _sortOrder = sortOrder;
        }

        int IComparer.Compare(object x, object y)
        {
            // Items that are not descriptors throw InvalidCastException here.
            return Compare((Descriptor)x, (Descriptor)y);
        }

        public int Compare(Descriptor x, Descriptor y)
        {
            int retVal = 0;
            if (_sortByDescription)
            {
                retVal = x.Description.CompareTo(y.Description);
            }
            else
            {
                retVal = x.Sample.CompareTo(y.Sample);
            }

            // Descending and None both negate the result. For example, "Phone number" against "Zip
            // code" gives a negative value when ascending and a positive one otherwise.
            if (_sortOrder == SortOrder.Ascending)
                return retVal;
            else
                return -retVal;
        }
    }
}

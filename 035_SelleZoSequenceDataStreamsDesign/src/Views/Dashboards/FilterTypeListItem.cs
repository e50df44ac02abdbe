/*
 * Holds pairs of name and type description for a list of filter types. The collection's Add builds
 * an item from the two strings, and the item's private setters keep it unchanged afterwards.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    sealed class FilterTypeListDataItemCollection : List<FilterTypeListItem>
    {
        internal void Add(string name, string typeDescription)
        {
            base.Add(new FilterTypeListItem(name, typeDescription));
        }
    }

    sealed class FilterTypeListItem
    {
        internal FilterTypeListItem(string name, string typeDescription)
        {
            this.Name = name;
            this.TypeDescription = typeDescription;
        }

        internal string Name { get; private set; }

        internal string TypeDescription { get; private set; }
    }
}

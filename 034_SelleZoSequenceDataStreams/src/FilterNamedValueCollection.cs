/*
 * Named values owned by a dashboard filter, with lookup by name and checks that run when a value
 * is added.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using SelleZo.Sequence.Extensions;

namespace SelleZo.Sequence.DataStreams
{
    public class FilterNamedValueCollection : DataStreamElementCollection<DashboardFilterNamedValue>
    {
        public FilterNamedValueCollection(string qualifiedName, DashboardFilter owner) : base(qualifiedName, owner) { }
        FilterNamedValueCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// Matches names exactly, case included. SingleOrDefault gives null when no name matches
        /// and throws when more than one does.
        /// </summary>
        internal DashboardFilterNamedValue this[string name]
        {
            get
            {
                return Items.Where(d => d.Name.Equals(name)).SingleOrDefault();
            }
        }
        internal DashboardFilter Filter
        {
            get
            {
                return (DashboardFilter)Owner;
            }
        }

        /// <summary>
        /// As with DashboardFilter.Name, names containing ## are refused. A name equal, ignoring
        /// case, to an existing one throws DuplicateFilterNamedValueException, so an existing From
        /// blocks from.
        /// </summary>
        protected override void AddItem(DashboardFilterNamedValue item)
        {
            if(item.Name.IndexOf(DashboardFilter.FilterNameValueDelimiter)!=-1)
            {
                throw new InvalidFilterNameException(item.Name);
            }
            if (this.Any(nv => nv.Name.Equals(item.Name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new DuplicateFilterNamedValueException(this, item);
            }
            base.AddItem(item);
        }
    }
}

/*
 * Lazily built map from filter id to dashboard filter descriptor for one data stream descriptor.
 * The first indexer or enumeration call builds the dictionary once under a lock, and every later
 * read uses it without locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public sealed class FilterDescriptorCollection : IEnumerable<DashboardFilterDescriptor>
    {
        readonly DataStreamDescriptor dataStreamDescriptor;
        Dictionary<Guid, DashboardFilterDescriptor> filterDescriptors;
        readonly object locker = new object();
        internal FilterDescriptorCollection(DataStreamDescriptor dataStreamDescriptor)
        {
            this.dataStreamDescriptor = dataStreamDescriptor;
        }

        /// <summary>
        /// An unknown id returns null instead of throwing.
        /// </summary>
        public DashboardFilterDescriptor this[Guid id]
        {
            get
            {
                this.EnsureDescriptors();
                DashboardFilterDescriptor descriptor;
                this.filterDescriptors.TryGetValue(id, out descriptor);
                return descriptor;
            }
        }

        public IEnumerator<DashboardFilterDescriptor> GetEnumerator()
        {
            this.EnsureDescriptors();
            // Enumeration follows the dictionary's values, which is not guaranteed to be the Order
            // used while building.
            return this.filterDescriptors.Values.GetEnumerator();
        }

        private void EnsureDescriptors()
        {
            // The outer check avoids taking the lock once the map is built. The inner check stops
            // a second waiting thread from building it again.
            if (this.filterDescriptors == null)
            {
                lock (this.locker)
                {
                    if (this.filterDescriptors == null)
                    {
                        var filterDescriptors = new Dictionary<Guid, DashboardFilterDescriptor>();
                        // Built in a local and published only when complete, so no reader sees a
                        // partial map. If two filters share an id, the one later in Order wins.
                        foreach (var filter in this.dataStreamDescriptor.DataStream.DashboardFilters.OrderBy(m => m.Order))
                        {
                            filterDescriptors[filter.Id] = new DashboardFilterDescriptor(filter, this.dataStreamDescriptor);
                        }
                        this.filterDescriptors = filterDescriptors;
                    }
                }
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }


}

/*
 * Lazily builds and caches a case-insensitive map from dashboard name to descriptor for one data
 * stream, and serves name lookups and enumeration from it. The map is built once, on first access,
 * inside a lock with a second null check. Each descriptor receives the owning stream descriptor
 * rather than just its configuration.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public sealed class DashboardDescriptorCollection : IEnumerable<DashboardDescriptor>
    {
        private readonly DataStreamDescriptor dataStreamDescriptor;
        private Dictionary<string, DashboardDescriptor> dashboardDescriptors;
        private readonly object dashboardDescriptorsLockObject = new object();

        internal DashboardDescriptorCollection(DataStreamDescriptor dataStreamDescriptor)
        {
            this.dataStreamDescriptor = dataStreamDescriptor;
        }

        public DashboardDescriptor this[string name]
        {
            get
            {
                EnsureDashboardDescriptors();
                // A missing name returns null instead of throwing.
                dashboardDescriptors.TryGetValue(name, out DashboardDescriptor result);
                return result;
            }
        }

        public IEnumerator<DashboardDescriptor> GetEnumerator()
        {
            EnsureDashboardDescriptors();
            // Enumerates in the dictionary's own order, which is not promised to match the order
            // of the stream's dashboard list.
            return dashboardDescriptors.Values.GetEnumerator();
        }

        private void EnsureDashboardDescriptors()
        {
            if (this.dashboardDescriptors == null)
            {
                lock (dashboardDescriptorsLockObject)
                {
                    if (this.dashboardDescriptors == null)
                    {
                        Dictionary<string, DashboardDescriptor> descriptors = new Dictionary<string, DashboardDescriptor>(System.StringComparer.OrdinalIgnoreCase);

                        foreach (Dashboard dashboard in dataStreamDescriptor.DataStream.Dashboards)
                        {
                            // When dashboard names differ only in case, the one that comes last in
                            // list order is kept.
                            descriptors[dashboard.Name] = new DashboardDescriptor(dashboard, dataStreamDescriptor);
                        }

                        this.dashboardDescriptors = descriptors;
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

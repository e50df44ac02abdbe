// The items of a dashboard package.
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Deployment.Dashboard
{
    [Serializable]
    public class DashboardDeploymentItemCollection : List<DashboardDeploymentItem>
    {
        public DashboardDeploymentItemCollection()
        {
        }

        public DashboardDeploymentItemCollection(IEnumerable<DashboardDeploymentItem> items)
            : base(items)
        {
        }

        /// <summary>
        /// Raised by Add when an item was added (the export grid then sorts its items again). The
        /// handlers are not kept when the collection is serialized (into a page's view state).
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<EventArgs> ItemAdded;

        public new void Add(DashboardDeploymentItem item)
        {
            base.Add(item);
            EventHandler<EventArgs> handler = ItemAdded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

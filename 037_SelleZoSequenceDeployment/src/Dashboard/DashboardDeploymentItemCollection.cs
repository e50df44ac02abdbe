// Written from its callers: the items of a dashboard package.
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
    }
}

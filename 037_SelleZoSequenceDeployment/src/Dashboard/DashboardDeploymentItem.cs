// One chart, indicator, palette, filter, table or stored procedure to deploy (for the dashboard deployment
// managers and data provider, the design web's dashboard export pages).
using System;

namespace SelleZo.Sequence.Deployment.Dashboard
{
    [Serializable]
    public class DashboardDeploymentItem
    {
        public DashboardDeploymentItem(Guid id, string name, string type)
            : this(id, name, type, null)
        {
        }

        public DashboardDeploymentItem(Guid id, string name, string type, string description)
        {
            Id = id;
            Name = name;
            Type = type;
            Description = description;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string Description { get; set; }

        public bool Selected { get; set; }
    }
}

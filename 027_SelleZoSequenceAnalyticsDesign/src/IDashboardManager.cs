/*
 * Dashboard management contract: creating a dashboard by name returns the Guid used to delete,
 * fetch or export it as bytes; import takes a package path.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Analytics.Design
{
    internal interface IDashboardManager
    {
        Guid CreateDashboard(string name);
        void DeleteDashboard(Guid dashboardId);
        IEnumerable<Dashboard> GetDashboards();
        Dashboard GetDashboard(Guid dashboardId);
        byte[] ExportDashboard(Guid dashboardId);
        void ImportDashboard(string packagePath);
        void Publish(Dashboard dashboard);
    }
}

/*
 * Names a list of dashboard filter grid rows.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    using System.Collections.Generic;

    internal class DashboardGridItemsCollection : List<DashboardFilterGridItem>
    {
    }
}

/*
 * Adapts a full grid by running the table-view adapter logic against the grid's master table view,
 * and it enforces read-only display by running a read-only grid filter over the grid.
 */
using SelleZo.Rad.Web.UI;

using System;
using System.Diagnostics.CodeAnalysis;


using System.Web.UI;

namespace SelleZo.Sequence.Web.UI.RadControls
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class RadGridAdapter : GridTableViewAdapter
    {
        public RadGridAdapter(RadGrid control) : base(control) { }
        
        protected RadGrid Grid
        {
            get { return (RadGrid)base.ControlInternal; }
        }

        /// <summary>
        /// Redirects data keys, data source settings and update handling to the master table view
        /// instead of the grid control itself.
        /// </summary>
        protected override GridTableView TableView
        {
            get { return Grid.MasterTableView; }
        }

        protected override void EnsureReadOnly()
        {
            var filter = new ReadOnlyRadGridFilter(Grid);
            filter.FilterControl();
        }

        void OnTargetControlPreRender(object sender, EventArgs e)
        {
            base.ControlInternal.PreRender -= OnTargetControlPreRender;
            Grid.Rebind();
        }
    }
}

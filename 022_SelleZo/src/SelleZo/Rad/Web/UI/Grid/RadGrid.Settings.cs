using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>How the grid groups: whether group keys differing only in case are separate groups.</summary>
    public class GridGroupingSettings
    {
        public bool CaseSensitive { get; set; }
    }

    public delegate void GridBatchEditingEventHandler(object sender, GridBatchEditingEventArgs e);

    /// <summary>
    /// The grid's table style (grid lines), its grouping and export settings, and the hooks of the
    /// header context filter menu and of batch editing that derived grids extend.
    /// </summary>
    public partial class RadGrid
    {
        private static readonly object EventBatchEditCommand = new object();
        private GridGroupingSettings groupingSettings;
        private GridExportSettings exportSettings;

        public GridGroupingSettings GroupingSettings
        {
            get { return groupingSettings ?? (groupingSettings = new GridGroupingSettings()); }
        }

        public GridExportSettings ExportSettings
        {
            get { return exportSettings ?? (exportSettings = new GridExportSettings()); }
        }

        /// <summary>Whether sorting, filtering and grouping may be done with LINQ over the records.</summary>
        [DefaultValue(false)]
        public bool EnableLinqExpressions
        {
            get { return ViewState["EnableLinqExpressions"] != null && (bool)ViewState["EnableLinqExpressions"]; }
            set { ViewState["EnableLinqExpressions"] = value; }
        }

        /// <summary>The lines between the cells of the grid's table.</summary>
        [DefaultValue(GridLines.Both)]
        public virtual GridLines GridLines
        {
            get { return ControlStyleCreated ? ((TableStyle)ControlStyle).GridLines : GridLines.Both; }
            set { ((TableStyle)ControlStyle).GridLines = value; }
        }

        protected override Style CreateControlStyle()
        {
            return new TableStyle(ViewState);
        }

        public event GridBatchEditingEventHandler BatchEditCommand
        {
            add { Events.AddHandler(EventBatchEditCommand, value); }
            remove { Events.RemoveHandler(EventBatchEditCommand, value); }
        }

        /// <summary>
        /// Raises BatchEditCommand; unless a handler cancels, runs each command of the batch
        /// against the data source and rebinds the table.
        /// </summary>
        protected virtual void OnBatchEditCommand(GridBatchEditingEventArgs e)
        {
            GridBatchEditingEventHandler handler = (GridBatchEditingEventHandler)Events[EventBatchEditCommand];
            if (handler != null)
            {
                handler(this, e);
            }
            if (e.Canceled)
            {
                return;
            }
            foreach (GridBatchEditingCommand command in e.Commands)
            {
                command.Execute();
            }
            if (e.Item != null && !e.Item.OwnerTableView.SuppressRebindOnUpdate)
            {
                e.Item.OwnerTableView.Rebind();
            }
        }

        /// <summary>The view the grid's data source control gives, or null when the grid is bound otherwise.</summary>
        internal DataSourceView GetDataSourceView()
        {
            return IsBoundUsingDataSourceID ? GetData() : null;
        }

        /// <summary>Adds what the client filter menu needs of a date column; true when the column was handled.</summary>
        protected virtual bool SerializeDateTimeColumnDataForContextFilterMenu(GridColumn column, Dictionary<string, object> _columnData)
        {
            return false;
        }

        /// <summary>Adds what the client filter menu needs of a numeric column; true when the column was handled.</summary>
        protected virtual bool SerializeNumericColumnDataForContextFilterMenu(GridTableView tableView, GridColumn column, Dictionary<string, object> _columnData)
        {
            return false;
        }

        /// <summary>Adds what the client filter menu needs of a masked column; true when the column was handled.</summary>
        protected virtual bool SerializeMaskedColumnDataForContextFilterMenu(GridColumn column, Dictionary<string, object> _columnData)
        {
            return false;
        }
    }
}

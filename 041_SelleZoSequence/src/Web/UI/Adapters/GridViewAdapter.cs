/*
 * Adapts a GridView. A control's mode is taken from the GridViewRow that contains it. An update
 * goes to the row currently being edited, unless an attribute turns this off. Making the grid
 * read-only is handed to a ReadOnlyGridViewFilter.
 */
namespace SelleZo.Sequence.Web.UI.Adapters
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    internal class GridViewAdapter : DataBoundControlAdapter<GridView>
    {
        public GridViewAdapter(GridView control)
            : base(control)
        {
        }

        public override string[] DataKeyNames
        {
            get { return this.Control.DataKeyNames; }
        }

        /// <summary>
        /// Read from an attribute on the bound control: a missing or empty value means true,
        /// "false" turns automatic updates off, and text that bool.Parse can't read throws a
        /// FormatException.
        /// </summary>
        bool AllowAutomaticUpdates
        {
            get
            {
                var value = this.BoundControl.Attributes["AllowAutomaticUpdates"];
                return string.IsNullOrEmpty(value) || bool.Parse(value);
            }
        }

        protected internal override BoundControlMode GetMode(Control control)
        {
            // Walks up the parent chain to the nearest GridViewRow; a control that isn't inside a
            // row is treated as read-only.
            var gridViewRow = control as GridViewRow;
            while (gridViewRow == null && control != null && control.Parent != null)
            {
                control = control.Parent;
                gridViewRow = control as GridViewRow;
            }

            if (gridViewRow == null)
            {
                return BoundControlMode.ReadOnly;
            }

            // RowState is a flags value, so combined states such as Alternate with Edit fall to
            // the default case and are resolved by their Edit flag.
            switch (gridViewRow.RowState)
            {
                case DataControlRowState.Normal:
                case DataControlRowState.Alternate:
                case DataControlRowState.Selected:
                    return BoundControlMode.ReadOnly;
                case DataControlRowState.Insert:
                    return BoundControlMode.Insert;
                case DataControlRowState.Edit:
                    return BoundControlMode.Edit;
                default:
                    // For example, Alternate | Edit has the Edit bit set and gives Edit, while
                    // Alternate | Insert has no Edit bit and gives ReadOnly.
                    return (gridViewRow.RowState & DataControlRowState.Edit) != 0 ? BoundControlMode.Edit : BoundControlMode.ReadOnly;
            }
        }

        protected internal override void HandleUpdate(bool causesValidation)
        {
            if (this.AllowAutomaticUpdates)
            {
                // EditIndex is -1 when no row is in edit mode, and then nothing is updated.
                var editIndex = this.Control.EditIndex;
                if (editIndex >= 0)
                {
                    this.Control.UpdateRow(editIndex, causesValidation);
                }
            }
        }

        /// <summary>
        /// Delegates to ReadOnlyGridViewFilter.FilterControl on this grid.
        /// </summary>
        protected override void EnsureReadOnly()
        {
            var filter = new ReadOnlyGridViewFilter(this.Control);
            filter.FilterControl();
        }
    }
}

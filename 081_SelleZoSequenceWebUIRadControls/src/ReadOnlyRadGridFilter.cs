/*
 * Puts a grid into read-only mode by hiding edit-related columns. It then runs the inherited
 * per-control filter over the grid's command items, every data cell and any edit form. It widens
 * the base notion of an edit command with grid-specific command names. Matching is adjusted so
 * attachment download links always match, and visible batch-edit save and cancel buttons among
 * matched controls are hidden. FilterControl is the entry point and casts the wrapped control to
 * RadGrid without checking.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI.RadControls
{
    internal class ReadOnlyRadGridFilter : ReadOnlyControlFilter
    {
        internal ReadOnlyRadGridFilter(RadGrid grid)
            : base(grid)
        {
        }

        /// <summary>
        /// Command names are compared ordinally and case-insensitively, so "edit" and "EDIT" both
        /// count. The base check runs first and short-circuits the grid-specific names.
        /// </summary>
        protected override bool IsEditCommand(string commandName)
        {
            return base.IsEditCommand(commandName)
                || commandName.Equals("InitInsert", StringComparison.OrdinalIgnoreCase)
                || commandName.Equals("Update", StringComparison.OrdinalIgnoreCase)
                || commandName.Equals("Delete", StringComparison.OrdinalIgnoreCase)
                || commandName.Equals("Edit", StringComparison.OrdinalIgnoreCase)
                || commandName.Equals("InitInsert", StringComparison.OrdinalIgnoreCase)
                || commandName.Equals("EditSelected", StringComparison.OrdinalIgnoreCase)
                || commandName.Equals("DeleteSelected", StringComparison.OrdinalIgnoreCase)
                || commandName.Equals("UpdateEdited", StringComparison.OrdinalIgnoreCase)
                || commandName.Equals("PerformUpsert", StringComparison.OrdinalIgnoreCase)
                || commandName.Equals("EditAll", StringComparison.OrdinalIgnoreCase);
        }

        public override void FilterControl()
        {
            FilterGridView((RadGrid)Control);   
        }

        private void FilterGridView(RadGrid grid)
        {
            // Button columns are hidden only when their command counts as an edit command, while
            // every GridEditCommandColumn is hidden regardless of its settings.
            foreach (GridColumn column in grid.Columns)
            {
                if (column is GridButtonColumn && IsEditCommand(((GridButtonColumn)column).CommandName))
                {
                    column.Visible = false;
                }
                else if (column is GridEditCommandColumn)
                {
                    // filter Edit command
                    column.Visible = false;
                }
            }

            // Command items are taken from the master table view and passed one at a time to the
            // inherited FilterControl overload.
            foreach (GridCommandItem commandItem in grid.MasterTableView.GetItems(GridItemType.CommandItem))
            {
                FilterControl(commandItem);
            }

            // Each data item's cells are filtered one by one, followed by its edit form item when
            // it has one.
            foreach (GridDataItem dataItem in grid.Items)
            {
                if (dataItem != null)
                {
                    foreach (TableCell control in dataItem.Cells)
                    {
                        FilterControl(control);
                    }

                    var editFormItem = dataItem.EditFormItem;
                    if (editFormItem != null)
                        FilterControl(editFormItem);

                }
            }
        }

        /// <summary>
        /// A bindable control whose target is a LinkButton with the DownloadAttachment command is
        /// reported as a match without consulting base.Match. The command name comparison here is
        /// case-sensitive.
        /// </summary>
        protected override bool Match(Control control)
        {
            var bindableControl = control as BindableControl;
            if (bindableControl != null)
            {
                // handle scenario for download attachment link button
                var clickable = bindableControl.FindControl(bindableControl.TargetControlID) as LinkButton;
                if (clickable != null && clickable.CommandName == "DownloadAttachment")
                    return true;
            }

            // all other filter logic...            
            var match = base.Match(control);
            if (match)
            {
                var button = control as IButtonControl;
                if (button != null)
                {
                    // Hiding happens only for a visible button whose ID is one of the batch-edit
                    // IDs, and the method then returns true. Otherwise the base result is returned
                    // unchanged.
                    if (control.Visible && this.IsBatchEditButtonId(control.ID))
                    {
                        control.Visible = false;
                        return true;
                    }
                }
            }

            return match;
        }

        /// <summary>
        /// Virtual so derived filters can recognise other batch-edit button IDs. The four IDs here
        /// are compared through EqualsIgnoreCase.
        /// </summary>
        protected virtual bool IsBatchEditButtonId(string editButtonId)
        {
            return
                editButtonId.EqualsIgnoreCase("SaveChangesIcon") ||
                editButtonId.EqualsIgnoreCase("SaveChangesButton") ||
                editButtonId.EqualsIgnoreCase("CancelChangesIcon") ||
                editButtonId.EqualsIgnoreCase("CancelChangesButton");
        }
    }
}

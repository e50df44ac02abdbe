/*
 * Turns data records into view items shaped by a column set, and attaches a context menu to each
 * item. The columns come from the owning service the first time Columns is read and are reused for
 * every later item. CreateViewDataItem fills each item from those columns, then asks the owner's
 * command manager for the menu named by the context menu id.
 */
using SelleZo.Sequence.UI.Commands;

using System.Runtime.Serialization;
using SelleZo.Sequence.Flowtime.Services.Commands;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [DataContract]
    public class BasedColumnsViewResponse : ViewResponse
    {
        /// <summary>
        /// Stays null until Columns is first read; GetColumnsCollection then fills it once.
        /// </summary>
        private ViewColumnsCollection columns = null;
        private string contextMenuId;

        protected internal BasedColumnsViewResponse(ConfigurableService owner, string contextMenuId)
            : base(owner)
        {
            this.contextMenuId = contextMenuId;
        }

        protected ViewColumnsCollection Columns
        {
            get
            {
                EnsureColumns();
                return this.columns;
            }
        }

        protected string ContextMenuId
        {
            get
            {
                return contextMenuId;
            }
        }

        private void EnsureColumns()
        {
            if (this.columns == null)
            {
                this.columns = GetColumnsCollection();
            }
        }

        /// <summary>
        /// Subclasses can override this to supply a different column set; the default reads the
        /// owner's columns.
        /// </summary>
        protected virtual ViewColumnsCollection GetColumnsCollection()
        {
            return Owner.Columns;
        }

        protected override ViewDataItem CreateViewDataItem(SelleZo.Sequence.Views.ObjectDataRecord record)
        {
            ViewDataItem item = new ViewDataItem(record, Columns);
            if (Owner.CommandManager != null)
            {
                var commandContextState = new FlowtimeCommandContextState(item, Owner.ResourceManager);
                ContextMenu itemContextMenu = Owner.CommandManager.GetContextMenu(ContextMenuId, commandContextState);
                // The menu is added only when one is found and the item's ContextMenu entry reads
                // null, so a value already in the item is kept.
                if (itemContextMenu != null && item["ContextMenu"] == null)
                {
                    item.Add("ContextMenu", itemContextMenu);
                }
            }

            return item;
        }
    }
}

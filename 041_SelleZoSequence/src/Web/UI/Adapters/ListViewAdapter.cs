/*
 * Adapts a ListView. A control's mode comes from the ListViewItem that contains it. HandleUpdate
 * inserts through the insert item or updates the item being edited. Each of the two automatic
 * operations can be turned off by an attribute on the bound control.
 */
namespace SelleZo.Sequence.Web.UI.Adapters
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    internal class ListViewAdapter : DataBoundControlAdapter<ListView>
    {
        public ListViewAdapter(ListView control)
            : base(control)
        {
        }

        public override string[] DataKeyNames
        {
            get { return this.Control.DataKeyNames; }
        }

        /// <summary>
        /// Same rule as AllowAutomaticUpdates: a missing or empty attribute means true, and
        /// unreadable text throws a FormatException.
        /// </summary>
        bool AllowAutomaticInserts
        {
            get
            {
                var value = this.BoundControl.Attributes["AllowAutomaticInserts"];
                return string.IsNullOrEmpty(value) || bool.Parse(value);
            }
        }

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
            // Walks up the parent chain to the nearest ListViewItem; a control that isn't inside
            // an item is read-only.
            var listViewItem = control as ListViewItem;
            while (listViewItem == null && control != null && control.Parent != null)
            {
                control = control.Parent;
                listViewItem = control as ListViewItem;
            }

            if (listViewItem == null)
            {
                return BoundControlMode.ReadOnly;
            }

            // The insert template's item gives Insert, and only the item that is the current
            // EditItem gives Edit; all other data items are ReadOnly.
            if (listViewItem.ItemType == ListViewItemType.InsertItem)
            {
                return BoundControlMode.Insert;
            }
            else if (this.Control.EditItem == listViewItem)
            {
                return BoundControlMode.Edit;
            }
            else
            {
                return BoundControlMode.ReadOnly;
            }
        }

        protected internal override void HandleUpdate(bool causesValidation)
        {
            // An insert is attempted only when an insert item exists and no item is being edited;
            // otherwise the edit item is updated.
            if (this.AllowAutomaticInserts && this.Control.InsertItem != null && this.Control.EditIndex < 0)
            {
                this.Control.InsertNewItem(causesValidation);
            }

            // The update check is independent of the insert flag, so turning off automatic inserts
            // doesn't stop updates.
            if (this.AllowAutomaticUpdates)
            {
                var editIndex = this.Control.EditIndex;
                if (editIndex >= 0)
                {
                    this.Control.UpdateItem(editIndex, causesValidation);
                }
            }
        }
    }
}

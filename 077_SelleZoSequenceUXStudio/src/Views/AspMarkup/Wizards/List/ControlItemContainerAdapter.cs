/*
 * Converts the items of ListBox and ComboBox controls to and from a neutral list of OptionItem
 * (Text, Value, Selected), so a wizard can show and edit either kind in one item grid. Each
 * adapter holds the control it was built with. GetItems copies that control's items out in order,
 * and SetItems clears the control and rebuilds its items from the list. The wizards obtain an
 * adapter through ControlItemContainerAdapterFactory.CreateAdapter.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Runtime.VersionControl;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Forms.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.List
{
    /// <summary>
    /// Contract: GetItems returns a new snapshot list, and SetItems replaces the whole item set
    /// rather than merging into it.
    /// </summary>
    internal abstract class ControlItemContainerAdapter
    {
        internal abstract List<OptionItem> GetItems();
        internal abstract void SetItems(List<OptionItem> items);
    }

    internal sealed partial class ControlItemContainerAdapterFactory
    {
    }

    /// <summary>
    /// Adds no members of its own; the V7 ListBox and ComboBox adapters, and the V8 ones as
    /// declared, derive from it.
    /// </summary>
    internal abstract class ControlItemContainerAdapterV7 : ControlItemContainerAdapter
    {
    }

    internal partial class ListBoxControlItemContainerAdapterV7 : ControlItemContainerAdapterV7
    {
        /// <summary>
        /// Keeps a reference to the control, so SetItems changes that same instance directly.
        /// </summary>
        internal ListBoxControlItemContainerAdapterV7(SelleZo.Sequence.Forms.Web.UI.Controls.ListBox control)
        {
            this.control = control;
        }

        /// <summary>
        /// Produces one OptionItem per ListBoxItem in the same order; a box with three items gives
        /// a three-element list. Editing the returned list does not touch the control until it is
        /// passed to SetItems.
        /// </summary>
        internal override List<OptionItem> GetItems()
        {
            List<OptionItem> result = new List<OptionItem>();
            foreach (ListBoxItem item in this.control.Items)
            {
                result.Add(new OptionItem
                {
                    Text = item.Text,
                    Value = item.Value,
                    Selected = item.Selected
                });
            }
            return result;
        }

        /// <summary>
        /// Clears first, then adds in list order, keeping duplicates. An empty list leaves the box
        /// with no items, and a null list throws only after the items have already been cleared.
        /// </summary>
        internal override void SetItems(List<OptionItem> items)
        {
            this.control.Items.Clear();
            foreach (OptionItem item in items)
            {
                this.control.Items.Add(new ListBoxItem
                {
                    Text = item.Text,
                    Value = item.Value,
                    Selected = item.Selected
                });
            }
        }
    }

    internal partial class ComboBoxControlItemContainerAdapterV7 : ControlItemContainerAdapterV7
    {
        public ComboBoxControlItemContainerAdapterV7(SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox control)
        {
            this.control = control;
        }

        /// <summary>
        /// Same mapping as the ListBox adapter, over ComboBoxItem.
        /// </summary>
        internal override List<OptionItem> GetItems()
        {
            List<OptionItem> result = new List<OptionItem>();
            foreach (ComboBoxItem item in this.control.Items)
            {
                result.Add(new OptionItem
                {
                    Text = item.Text,
                    Value = item.Value,
                    Selected = item.Selected
                });
            }
            return result;
        }

        /// <summary>
        /// Replaces all combo items with the given list in order, with the same empty and null
        /// behaviour as the ListBox version.
        /// </summary>
        internal override void SetItems(List<OptionItem> items)
        {
            this.control.Items.Clear();
            foreach (OptionItem item in items)
            {
                this.control.Items.Add(new ComboBoxItem
                {
                    Text = item.Text,
                    Value = item.Value,
                    Selected = item.Selected
                });
            }
        }
    }

    internal abstract class ControlItemContainerAdapterV8 : ControlItemContainerAdapter
    {
    }

    internal partial class ListBoxControlItemContainerAdapterV8 : ControlItemContainerAdapterV7
    {
        /// <summary>
        /// Stores the ListBox; the methods below map its items exactly as the V7 ListBox adapter
        /// does.
        /// </summary>
        internal ListBoxControlItemContainerAdapterV8(SelleZo.Sequence.Forms.Web.UI.Controls.ListBox control)
        {
            this.control = control;
        }

        internal override List<OptionItem> GetItems()
        {
            List<OptionItem> result = new List<OptionItem>();
            foreach (ListBoxItem item in this.control.Items)
            {
                result.Add(new OptionItem
                {
                    Text = item.Text,
                    Value = item.Value,
                    Selected = item.Selected
                });
            }
            return result;
        }

        /// <summary>
        /// Clears and rebuilds the items from the list in the given order.
        /// </summary>
        internal override void SetItems(List<OptionItem> items)
        {
            this.control.Items.Clear();
            foreach (OptionItem item in items)
            {
                this.control.Items.Add(new ListBoxItem
                {
                    Text = item.Text,
                    Value = item.Value,
                    Selected = item.Selected
                });
            }
        }
    }

    internal partial class ComboBoxControlItemContainerAdapterV8 : ControlItemContainerAdapterV7
    {
        /// <summary>
        /// Stores the ComboBox; its item mapping matches the V7 ComboBox adapter.
        /// </summary>
        public ComboBoxControlItemContainerAdapterV8(SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox control)
        {
            this.control = control;
        }

        internal override List<OptionItem> GetItems()
        {
            List<OptionItem> result = new List<OptionItem>();
            foreach (ComboBoxItem item in this.control.Items)
            {
                result.Add(new OptionItem
                {
                    Text = item.Text,
                    Value = item.Value,
                    Selected = item.Selected
                });
            }
            return result;
        }

        /// <summary>
        /// Clears the combo items, then adds one ComboBoxItem per OptionItem.
        /// </summary>
        internal override void SetItems(List<OptionItem> items)
        {
            this.control.Items.Clear();
            foreach (OptionItem item in items)
            {
                this.control.Items.Add(new ComboBoxItem
                {
                    Text = item.Text,
                    Value = item.Value,
                    Selected = item.Selected
                });
            }
        }
    }
}

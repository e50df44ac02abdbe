using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// An item of a combo box. Selecting one item of a combo box clears the selection of the
    /// others.
    /// </summary>
    public class RadComboBoxItem : ControlItem
    {
        private bool selected;

        public RadComboBoxItem()
        {
        }

        public RadComboBoxItem(string text)
        {
            Text = text;
        }

        public RadComboBoxItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        /// <summary>The combo box whose Items hold this item.</summary>
        internal RadComboBox ComboBoxOwner { get; set; }

        /// <summary>The combo box that holds the item.</summary>
        [System.ComponentModel.Browsable(false)]
        public RadComboBox Owner
        {
            get { return ComboBoxOwner; }
        }

        /// <summary>The record the item was bound to; set during data binding only.</summary>
        [System.ComponentModel.Browsable(false)]
        public object DataItem { get; set; }

        public virtual bool Selected
        {
            get { return selected; }
            set
            {
                if (value && ComboBoxOwner != null)
                {
                    ComboBoxOwner.ClearSelection();
                }
                selected = value;
            }
        }
    }

    /// <summary>The items of a combo box, in display order.</summary>
    public class RadComboBoxItemCollection : Collection<RadComboBoxItem>
    {
        private readonly RadComboBox owner;

        public RadComboBoxItemCollection(RadComboBox owner)
        {
            this.owner = owner;
        }

        /// <summary>The first item with the value (case-sensitive), or null.</summary>
        public RadComboBoxItem FindItemByValue(string value)
        {
            foreach (RadComboBoxItem item in this)
            {
                if (item.Value == value)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>The first item with the text (case-sensitive), or null.</summary>
        public RadComboBoxItem FindItemByText(string text)
        {
            foreach (RadComboBoxItem item in this)
            {
                if (item.Text == text)
                {
                    return item;
                }
            }
            return null;
        }

        protected override void InsertItem(int index, RadComboBoxItem item)
        {
            item.ComboBoxOwner = owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, RadComboBoxItem item)
        {
            item.ComboBoxOwner = owner;
            base.SetItem(index, item);
        }
    }
}

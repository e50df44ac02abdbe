using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// An item of a combo box. Selecting one item of a combo box clears the selection of the
    /// others.
    /// </summary>
    public class RadComboBoxItem : ControlItem, System.Web.UI.INamingContainer
    {
        private bool selected;
        private readonly System.Web.UI.AttributeCollection attributes = new System.Web.UI.AttributeCollection(new System.Web.UI.StateBag(true));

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

        /// <summary>Custom attributes of the item, for its template and the page's code.</summary>
        [System.ComponentModel.Browsable(false)]
        public System.Web.UI.AttributeCollection Attributes
        {
            get { return attributes; }
        }

        /// <summary>The text shown when the pointer rests on the item (its title).</summary>
        public string ToolTip
        {
            get { return attributes["title"]; }
            set { attributes["title"] = value; }
        }

        /// <summary>Whether the item's check box is checked (combo boxes that show check boxes).</summary>
        public bool Checked { get; set; }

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

        /// <summary>The image shown before the item's text.</summary>
        public string ImageUrl { get; set; }

        /// <summary>The CSS class of the item's element.</summary>
        public string CssClass
        {
            get { return attributes["class"]; }
            set { attributes["class"] = value; }
        }

        /// <summary>The item's position in its combo box's items; -1 when it is in none.</summary>
        [System.ComponentModel.Browsable(false)]
        public int Index
        {
            get { return ComboBoxOwner == null ? -1 : ComboBoxOwner.Items.IndexOf(this); }
        }

        /// <summary>Takes the item out of its combo box's items.</summary>
        public void Remove()
        {
            if (ComboBoxOwner != null)
            {
                ComboBoxOwner.Items.Remove(this);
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

        /// <summary>The index of the first item with the value (case-sensitive), or -1.</summary>
        public int FindItemIndexByValue(string value)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Value == value)
                {
                    return i;
                }
            }
            return -1;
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

        /// <summary>The first item with the text, compared with or without case, or null.</summary>
        public RadComboBoxItem FindItemByText(string text, bool ignoreCase)
        {
            foreach (RadComboBoxItem item in this)
            {
                if (string.Equals(item.Text, text, ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>Adds the items in order.</summary>
        public void AddRange(System.Collections.Generic.IEnumerable<RadComboBoxItem> items)
        {
            foreach (RadComboBoxItem item in items)
            {
                Add(item);
            }
        }

        protected override void InsertItem(int index, RadComboBoxItem item)
        {
            item.ComboBoxOwner = owner;
            base.InsertItem(index, item);
            // An item added by code gets the owner's item template too; a bound item gets it as it is bound.
            if (owner != null && owner.ItemTemplate != null && item.DataItem == null && item.Controls.Count == 0)
            {
                owner.ItemTemplate.InstantiateIn(item);
            }
        }

        protected override void SetItem(int index, RadComboBoxItem item)
        {
            item.ComboBoxOwner = owner;
            base.SetItem(index, item);
        }
    }
}

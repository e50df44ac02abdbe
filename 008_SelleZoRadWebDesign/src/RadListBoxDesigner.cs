using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Provide designer support for the <see cref="RadListBox"/> class.
    /// </summary>
    public class RadListBoxDesigner
        : ControlItemContainerDesigner
    {
        /// <summary>
        /// Casts on every read and throws InvalidCastException if the component is not a
        /// RadListBox.
        /// </summary>
        private RadListBox ListBox
        {
            get
            {
                return ((RadListBox)Component);
            }
        }

        internal override string ControlItemContainerTitle
        {
            get { return "RadListBox"; }
        }

        internal override string ControlItemTitle
        {
            get { return "RadListBoxItem"; }
        }

        internal override string ShortControlItemContainerName
        {
            get { return "ListBox"; }
        }

        /// <summary>
        /// Each call builds a new editor, bound to this list box and this designer.
        /// </summary>
        protected override ControlItemContainerEditor CreateEditorForm()
        {
            return new RadListBoxItemEditor((RadListBox)Component, this);
        }

        /// <summary>
        /// List box items never offer template editing, whatever the item.
        /// </summary>
        protected override bool ItemSupportsTemplate(ControlItem item)
        {
            return false;
        }

        /// <summary>
        /// A new action list is created on every read, so it keeps no state between reads.
        /// </summary>
        protected override ControlItemContainerActionList ActionList
        {
            get { return new RadListBoxActionList(this, Component); }
        }

        /// <inheritdoc />
        protected override void PreFilterProperties(IDictionary properties)
        {
            // The base filter runs first, so the three properties below replace entries in the set
            // it has already built.
            base.PreFilterProperties(properties);

            // One attribute array is shared by all three properties. It gives each of them the
            // data-field drop-down.
            Attribute[] attributes = new Attribute[] { new TypeConverterAttribute(typeof(DataFieldConverter)) };

            // override dataKeyField and datSortField to use the data member dropdown
            base.CreateProperty("DataKeyField", properties, attributes);
            base.CreateProperty("DataSortField", properties, attributes);
            base.CreateProperty("TransferToID", properties, attributes);                 
        }

        /// <summary>
        /// Gets or sets the key field for the list box items.
        /// </summary>
        /// <value>
        /// The key field.
        /// </value>
        public string DataKeyField
        {
            // These properties read and write the control directly. No designer transaction is
            // opened here.
            get { return this.ListBox.DataKeyField; }
            set { this.ListBox.DataKeyField = value; }
        }

        /// <summary>
        /// Gets or sets the sort field for the list box items.
        /// </summary>
        /// <value>
        /// The sort field.
        /// </value>
        public string DataSortField
        {
            get { return this.ListBox.DataSortField; }
            set { this.ListBox.DataSortField = value; }
        }

        ///<summary>
        /// Gets or sets the ID of the control that items of this ListBox are transferred to
        /// </summary>
        public string TransferToID
        {
            get { return this.ListBox.TransferToID; }
            set { this.ListBox.TransferToID = value; }
        }

        ///<summary>
        /// Gets or sets whether deletion of items from the <see cref="RadListBox"/> is enabled
        /// </summary>
        public bool AllowDelete
        {
            get { return this.ListBox.AllowDelete; }
            set { this.ListBox.AllowDelete = value; }
        }

        ///<summary>
        /// Gets or sets whether movement of items within the <see cref="RadListBox"/> is enabled
        /// </summary>
        public bool AllowReorder
        {
            get { return this.ListBox.AllowReorder; }
            set { this.ListBox.AllowReorder = value; }
        }

        ///<summary>
        /// Gets or sets whether items can be transfered between <see cref="RadListBox"/>es sharing the same TransferToID
        /// </summary>
        public bool AllowTransfer
        {
            get { return this.ListBox.AllowTransfer; }
            set { this.ListBox.AllowTransfer = value; }
        }

        ///<summary>
        /// Gets or sets whether duplicate items can be added to this <see cref="RadListBox"/>
        /// </summary>
        public bool AllowTransferDuplicates
        {
            get { return this.ListBox.AllowTransferDuplicates; }
            set { this.ListBox.AllowTransferDuplicates = value; }
        }        
    }
}

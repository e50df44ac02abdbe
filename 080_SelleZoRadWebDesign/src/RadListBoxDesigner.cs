/*
 * Designer for RadListBox built on ControlItemContainerDesigner. It supplies the container and
 * item titles, reports that no item supports a template, and hands out a RadListBoxActionList. It
 * also exposes list box properties that read and assign the component directly.
 * PreFilterProperties registers DataKeyField, DataSortField and TransferToID as designer
 * properties, each carrying a DataFieldConverter type converter.
 */
using System;
using System.Collections.Generic;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Web.UI.Design;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Collections;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadListBoxDesigner : ControlItemContainerDesigner
    {
        protected RadListBox ListBox
        {
            get
            {
                return (RadListBox)Component;
            }
        }

        #region ControlItemContainerDesigner Members

        protected internal override string ControlItemContainerTitle
        {
            get { return "RadListBox"; }
        }

        protected internal override string ControlItemTitle
        {
            get { return "RadListBoxItem"; }
        }

        protected internal override string ShortControlItemContainerName
        {
            get { return "ListBox"; }
        }

        /// <summary>
        /// Returns false for every item, so no item template editing is offered.
        /// </summary>
        protected override bool ItemSupportsTemplate(ControlItem item)
        {
            return false;
        }

        protected override ControlItemContainerActionList ActionList
        {
            get
            {
                // A new action list is created on every read rather than cached.
                return new RadListBoxActionList(this, this.Component);
            }
        }

        #endregion

        #region IDataSourceDesigner Members

        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            // One attribute array is shared by all three properties, so TransferToID gets the same
            // DataFieldConverter as the two data fields.
            Attribute[] attributes = new Attribute[] { new TypeConverterAttribute(typeof(SelleZo.Sequence.Web.UI.Design.DataFieldConverter)) };

            CreateProperty("DataKeyField", properties, attributes);
            CreateProperty("DataSortField", properties, attributes);
            CreateProperty("TransferToID", properties, attributes);
        }

        /// <summary>
        /// Read by the action list's DataKeyField getter; DataSortField is read the same way.
        /// </summary>
        public string DataKeyField
        {
            get
            {
                return ListBox.DataKeyField;
            }
            set
            {
                    // Assigns the component directly, with no property descriptor or transaction.
                    ListBox.DataKeyField = value;
            }
        }

        public string DataSortField
        {
            get
            {
                return ListBox.DataSortField;
            }
            set
            {
                    ListBox.DataSortField = value;
            }
        }

        public string TransferToID
        {
            get
            {
                return ListBox.TransferToID;
            }
            set
            {
                    ListBox.TransferToID = value;
            }
        }

        public bool AllowDelete
        {
            get
            {
                return ListBox.AllowDelete;
            }
            set
            {
                    ListBox.AllowDelete = value;
            }
        }

        public bool AllowReorder
        {
            get
            {
                return ListBox.AllowReorder;
            }
            set
            {
                    ListBox.AllowReorder = value;
            }
        }

        public bool AllowTransfer
        {
            get
            {
                return ListBox.AllowTransfer;
            }
            set
            {
                    ListBox.AllowTransfer = value;
            }
        }

        public bool AllowTransferDuplicates
        {
            get
            {
                return ListBox.AllowTransferDuplicates;
            }
            set
            {
                    ListBox.AllowTransferDuplicates = value;
            }
        }
        #endregion
    }
}

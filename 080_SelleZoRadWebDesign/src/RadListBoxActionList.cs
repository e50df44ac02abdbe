/*
 * Smart-tag action list for RadListBox that adds items to link a transfer target, create one,
 * toggle delete, reorder and transfer behaviour, and choose data key and sort fields. Each
 * property item is resolved by name against a public property of this class. Those properties
 * write through SetPropertyValue or through TypeDescriptor property descriptors rather than
 * assigning the control directly. AddListBox puts a new RadListBox into the document after the
 * current one and links it by ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;
using System.Web.UI.Design;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadListBoxActionList : ControlItemContainerActionList
    {
        /// <summary>
        /// Kept so that the DataKeyField and DataSortField getters can read through the designer.
        /// </summary>
        readonly RadListBoxDesigner designer;

        public RadListBoxActionList(RadListBoxDesigner designer, IComponent component)
            : base(designer, component)
        {
            this.designer = designer;
        }

        protected override DesignerActionItemCollection ActionItems
        {
            get
            {
                DesignerActionItemCollection items = base.ActionItems;

                items.Add(new DesignerActionPropertyItem("TransferToID", "Related RadListBox"));

                // "Add RadListBox" is offered only while TransferToID is null or empty, so once a
                // target is linked the item no longer appears when the panel rebuilds its items.
                if (String.IsNullOrEmpty(ListBox.TransferToID))
                {
                    items.Add(new DesignerActionMethodItem(this, "AddListBox", "Add RadListBox"));
                }

                items.Add(new DesignerActionPropertyItem("AllowDelete", "Allow delete"));
                items.Add(new DesignerActionPropertyItem("AllowReorder", "Allow reorder"));
                items.Add(new DesignerActionPropertyItem("AllowTransfer", "Allow transfer"));
                items.Add(new DesignerActionPropertyItem("AllowTransferDuplicates", "Allow transfer duplicates"));
                return items;
            }
        }

        protected override System.ComponentModel.Design.DesignerActionItemCollection DataBindingActionItems
        {
            get
            {
                DesignerActionItemCollection items = base.DataBindingActionItems;

                items.Insert(0, new DesignerActionPropertyItem("DataSortField", "DataSortField"));
                // Both insertions use index 0, so DataKeyField ends up first, then DataSortField,
                // then the base data binding items.
                items.Insert(0, new DesignerActionPropertyItem("DataKeyField", "DataKeyField"));

                return items;
            }
        }

        public void AddListBox()
        {
            RadListBox tempListBox = new RadListBox();


            // The first two child controls are detached before the new list box is added to the
            // document and appended back afterwards in the same order.
            Control noResultsView = tempListBox.Controls[0];
            Control availableList = tempListBox.Controls[1];

            tempListBox.Controls.Remove(noResultsView);
            tempListBox.Controls.Remove(availableList);

            // Adds the new list box right after the current one and returns the ID it was given
            // there.
            string id = base.RootDesigner.AddControlToDocument(tempListBox, ListBox, ControlLocation.After);

            // The returned ID is written twice, once through SetPropertyValue and once through the
            // TransferToID property descriptor.
            SetPropertyValue("TransferToID", id);
            TransferToID = id;

            tempListBox.Controls.Add(noResultsView);
            tempListBox.Controls.Add(availableList);
        }

        /// <summary>
        /// Reads through the designer but writes through SetPropertyValue.
        /// </summary>
        public string DataKeyField
        {
            get
            {
                return designer.DataKeyField;
            }
            set
            {
                SetPropertyValue("DataKeyField", value);
            }
        }

        public string DataSortField
        {
            get
            {
                return designer.DataSortField;
            }
            set
            {
                SetPropertyValue("DataSortField", value);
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
                // Setters of the Allow properties go through the control's property descriptor,
                // while the getters read the control directly.
                TypeDescriptor.GetProperties(ListBox)["AllowDelete"].SetValue(ListBox, value);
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
                TypeDescriptor.GetProperties(ListBox)["AllowTransfer"].SetValue(ListBox, value);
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
                TypeDescriptor.GetProperties(ListBox)["AllowTransferDuplicates"].SetValue(ListBox, value);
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
                TypeDescriptor.GetProperties(ListBox)["AllowReorder"].SetValue(ListBox, value);
            }
        }


        /// <summary>
        /// The converter applies to the value shown for the "Related RadListBox" item.
        /// </summary>
        [
        TypeConverter(typeof(ListBoxIDTypeConverter))
        ]
        public string TransferToID
        {
            get
            {
                return ListBox.TransferToID;
            }
            set
            {
                TypeDescriptor.GetProperties(ListBox)["TransferToID"].SetValue(ListBox, value);
            }
        }

        public RadListBox ListBox
        {
            get
            {
                // Throws InvalidCastException if the component is not a RadListBox.
                return (RadListBox)Component;
            }
        }
    }
}

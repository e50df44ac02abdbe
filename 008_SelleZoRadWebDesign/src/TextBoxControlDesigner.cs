/*
 * Design-time support for the text box and list box controls. The text box designer adds its
 * action list after the inherited lists. The list box action list adds items for the transfer
 * target, the delete, reorder and transfer flags, checkboxes and two data fields. It also offers a
 * method that creates a second list box after the current one and links the two through
 * TransferToID. ListBoxIDTypeConverter fills the TransferToID drop-down with the other list boxes,
 * keeping the current list box's ID until the base converter filters the controls.
 */
namespace SelleZo.Rad.Web.Design
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Collections.Generic;
    using System.Web.UI.Design;
    using System.Web.UI.HtmlControls;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    internal class TextBoxControlDesigner : InputDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection ret = new DesignerActionListCollection();

                ret.AddRange(base.ActionLists);

                ret.Add(new TextBoxActionList(this));

                return ret;
            }
        }
    }

    internal class ListBoxIDTypeConverter : ControlIDConverter
    {
        private string listBoxID;

        /// <summary>
        /// Keeps only list box controls whose ID differs from the one being edited, so a list box
        /// cannot pick itself as its transfer target.
        /// </summary>
        protected override bool FilterControl(Control control)
        {
            return (control is SelleZo.Rad.Web.UI.RadListBox) && (control.ID != this.listBoxID);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Must run before the base call, because FilterControl reads listBoxID while the base
            // builds the list; context.Instance is expected to be the list box action list, whose
            // TransferToID property carries this converter.
            this.listBoxID = ((RadListBoxActionList)context.Instance).ListBox.ID;
            return base.GetStandardValues(context);
        }
    }

    public class RadListBoxActionList : ControlItemContainerActionList
    {
        private readonly RadListBoxDesigner _designer;

        public RadListBoxActionList(RadListBoxDesigner designer, System.ComponentModel.IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }

        protected override DesignerActionItemCollection ActionItems
        {
            get
            {
                var items = base.ActionItems;

                items.Add(new DesignerActionPropertyItem("TransferToID", "Related RadListBox"));

                // The item that adds a list box is offered only while no transfer target is set.
                if (String.IsNullOrEmpty(ListBox.TransferToID))
                {
                    items.Add(new DesignerActionMethodItem(this, "AddListBox", "Add RadListBox"));
                }

                items.Add(new DesignerActionPropertyItem("AllowDelete", "Allow delete"));
                items.Add(new DesignerActionPropertyItem("AllowReorder", "Allow reorder"));
                items.Add(new DesignerActionPropertyItem("AllowTransfer", "Allow transfer"));
                items.Add(new DesignerActionPropertyItem("AllowTransferDuplicates", "Allow transfer duplicates"));
                items.Add(new DesignerActionPropertyItem("CheckBoxes", "CheckBoxes"));
                items.Add(new DesignerActionPropertyItem("ShowCheckAll", "ShowCheckAll"));

                return items;
            }
        }

        protected override DesignerActionItemCollection DataBindingActionItems
        {
            get
            {
                var items = base.DataBindingActionItems;

                // Both indices are equal. Without an OData source, DataSortField goes in at 0 and
                // DataKeyField is then inserted at 0 ahead of it, so the list starts DataKeyField,
                // DataSortField. With one, both land after the first base item in that same order.
                int dataSortItemIndex = IsBoundToODataSource ? 1 : 0;
                int dataKeyItemIndex = IsBoundToODataSource ? 1 : 0;

                items.Insert(dataSortItemIndex, new DesignerActionPropertyItem("DataSortField", "DataSortField"));
                items.Insert(dataKeyItemIndex, new DesignerActionPropertyItem("DataKeyField", "DataKeyField"));

                return items;
            }
        }

        /// <summary>
        /// The new control must have at least two child controls: its first two are taken out while
        /// it is inserted into the document and put back afterwards in the same order.
        /// </summary>
        public void AddListBox()
        {
            var lb = new SelleZo.Rad.Web.UI.RadListBox();

            var filter = lb.Controls[0];
            var items = lb.Controls[1];

            lb.Controls.Remove(filter);
            lb.Controls.Remove(items);

            // The ID returned from inserting the control after this list box becomes the transfer
            // target.
            var targetID = RootDesigner.AddControlToDocument(lb, ListBox, ControlLocation.After);
            // The target is recorded through SetPropertyValue and again through this list's
            // TransferToID setter, which writes the control through its property descriptor.
            SetPropertyValue("TransferToID", targetID);
            TransferToID = targetID;
             
            lb.Controls.Add(filter);
            lb.Controls.Add(items);
        }

        /// <summary>
        /// Read from the designer and written through SetPropertyValue; the Editor attribute gives
        /// the panel a data field picker.
        /// </summary>
        [Editor(typeof(DataFieldEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DataKeyField
        {
            get
            {
                return _designer.DataKeyField;
            }
            set
            {
                SetPropertyValue("DataKeyField", value);
            }
        }

        [Editor(typeof(DataFieldEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DataSortField
        {
            get
            {
                return _designer.DataSortField;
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
                // Written through the property descriptor so the designer records the change; the
                // other flag properties below follow the same pattern.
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

        public bool CheckBoxes
        {
            get
            {
                return ListBox.CheckBoxes;
            }
            set
            {
                TypeDescriptor.GetProperties(ListBox)["CheckBoxes"].SetValue(ListBox, value);
            }
        }

        public bool ShowCheckAll
        {
            get
            {
                return ListBox.ShowCheckAll;
            }
            set
            {
                TypeDescriptor.GetProperties(ListBox)["ShowCheckAll"].SetValue(ListBox, value);
            }
        }

        [TypeConverter(typeof(ListBoxIDTypeConverter))]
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

        public SelleZo.Rad.Web.UI.RadListBox ListBox
        {
            // A component that is not a list box makes this cast, and so every property here,
            // throw an InvalidCastException.
            get { return (SelleZo.Rad.Web.UI.RadListBox)Component; }
        }
    }
}

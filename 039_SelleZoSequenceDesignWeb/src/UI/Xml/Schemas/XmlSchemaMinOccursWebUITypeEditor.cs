/*
 * Web property-grid editors for XML schema objects. The minOccurs and maxOccurs editors create
 * plain text-box items. The element-type editor creates a drop-down item listing each type found
 * in the owning schema set, showing each name relative to the source schema and storing the
 * qualified name as the item's value. In read-only mode the current value appears in a read-only
 * text box.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.ComponentModel.Design;
using System.Xml.Schema;
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Xml.Schemas;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    public class XmlSchemaMinOccursWebUITypeEditor :
        WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new XmlSchemaMinOccursPropertyGridItem(context);
        }

        private class XmlSchemaMinOccursPropertyGridItem :
            PropertyGridTextBoxItem
        {
            public XmlSchemaMinOccursPropertyGridItem(ITypeDescriptorContext context)
                :base(context)
            {
                
            }
        }
    }

    public class XmlSchemaMaxOccursWebUITypeEditor :
        WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new XmlSchemaMaxOccursPropertyGridItem(context);
        }

        private class XmlSchemaMaxOccursPropertyGridItem :
            PropertyGridTextBoxItem
        {
            public XmlSchemaMaxOccursPropertyGridItem(ITypeDescriptorContext context)
                : base(context)
            {
            }
        }
    }

    public class XmlSchemaElementTypeWebUITypeEditor :
        WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new XmlSchemaTypePropertyGridItem(context);
        }

        private class XmlSchemaTypePropertyGridItem :
            PropertyGridDropDownItem
        {
            public XmlSchemaTypePropertyGridItem(ITypeDescriptorContext context)
                : base(context)
            {
            }

            protected override void CreateReadOnlyControl(Control container)
            {
                TextBox tb = new TextBox();
                // A value that is not a string leaves the box empty.
                tb.Text = GetValue() as string;
                tb.ReadOnly = true;

                container.Controls.Add(tb);
            }


            protected override void BindProperty()
            {
                DropDownList dropDown = this.DropDown;
                if (dropDown != null)
                {
                    // Cleared first so rebinding does not duplicate items.
                    dropDown.Items.Clear();

                    // A blank first entry lets the user choose no type.
                    dropDown.Items.Add(string.Empty);

                    // Instance must be an IXmlSchemaObjectTreeNode; otherwise node is null and the
                    // following reads throw.
                    IXmlSchemaObjectTreeNode node = Instance as IXmlSchemaObjectTreeNode;
                    var schema = node.SchemaObject;

                    XmlSchema sourceSchema = node.Owner.XmlSchema;
                    // The text is the name relative to the source schema, while the value is the
                    // qualified name's full string, so the stored value stays distinct across
                    // schemas.
                    foreach (var qn in XsdUtil.GetXmlSchemaObjectTypes(node.Owner.XmlSchemas))
                        dropDown.Items.Add(new ListItem(XsdUtil.GetNameFromQualifiedName(qn, sourceSchema), qn.ToString()));


                    string selectedValue = GetValue() as string;
                    // The previous selection is cleared; if no item carries the stored value, none
                    // is marked as selected.
                    dropDown.SelectedIndex = -1;
                    var selectedItem = dropDown.Items.FindByValue(selectedValue);
                    if (selectedItem != null)
                    {
                        selectedItem.Selected = true;
                    }
                }
            }
        }
    }
}

/*
 * Drop-down of schema type names, rebuilt on every load from the XmlSchemas of the nearest
 * enclosing IXmlSchemaTreeView. It keeps the previous selection when that value still exists. The
 * first item is empty, so index 0 means no type; the tree view resets to it after reading a
 * choice.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class XmlSchemaObjectTypeDropDownList : DropDownList
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Read before Items.Clear, which discards the selection that came from post data or
            // view state.
            var value = SelectedValue;
            Items.Clear();
            Items.Add(string.Empty);

            var xmlSchemaTreeView = GetXmlSchemaTreeView();
            var xmlSchema = xmlSchemaTreeView.XmlSchema;

            foreach (var qualifiedName in XsdUtil.GetXmlSchemaObjectTypes(xmlSchemaTreeView.XmlSchemas))
            {
                // The text is the name as seen from the current schema; the value is the full
                // qualified name string.
                Items.Add(new ListItem(XsdUtil.GetNameFromQualifiedName(qualifiedName, xmlSchema), qualifiedName.ToString()));
            }

            // Clears any leftover selection. If the old value is no longer listed, nothing is
            // explicitly selected.
            SelectedIndex = -1;

            var item = Items.FindByValue(value);
            if (item != null)
            {
                item.Selected = true;
            }
        }

        /// <summary>
        /// Walks up the Parent chain, starting with this control, and returns the first
        /// IXmlSchemaTreeView it finds, or null.
        /// </summary>
        private IXmlSchemaTreeView GetXmlSchemaTreeView()
        {
            for (Control c = this; c != null; c = c.Parent)
            {
                if (c is IXmlSchemaTreeView)
                {
                    return (IXmlSchemaTreeView)c;
                }
            }

            return null;
        }
    }
}

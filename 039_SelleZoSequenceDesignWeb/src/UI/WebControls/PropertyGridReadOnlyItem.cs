/*
 * Shows a property value as encoded text in a single literal, with no editing control.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class PropertyGridReadOnlyItem : PropertyGridItem
    {
        public PropertyGridReadOnlyItem(ITypeDescriptorContext context)
            : base(context)
        {
        }

        protected override void CreateChildControls()
        {
            LiteralControl value = new LiteralControl();
            string stringValue = GetValueText();

            // A value whose text equals the property type's full name, as the default
            // Object.ToString yields, leaves the literal empty.
            if (!String.Equals(stringValue, PropertyDescriptor.PropertyType.FullName))
            {
                value.Text = AntiXss.HtmlEncode(stringValue);
            }
            
            Controls.Add(value);
        }
    }
}

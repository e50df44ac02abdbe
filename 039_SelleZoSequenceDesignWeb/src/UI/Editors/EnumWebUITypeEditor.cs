/*
 * Edits enum-typed properties in the web property grid through a drop-down: CreateValueControl
 * returns an EnumPropertyGridItem, whose BindProperty fills the list with the enum's members and
 * then selects the one matching the current value.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.ComponentModel;
using System.Linq;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    public class EnumWebUITypeEditor : WebUITypeEditor
    {
        private class EnumPropertyGridItem : PropertyGridDropDownItem
        {
            public EnumPropertyGridItem(ITypeDescriptorContext context)
                : base(context)
            {
            }

            /// <summary>
            ///   Add items to the drop down before it's bound to the underlying source.
            /// </summary>
            protected override void BindProperty()
            {
                if (DropDown != null)
                {
                    DropDown.Items.Clear();

                    // The public static fields of an enum type are its members, so each becomes
                    // one list item whose value is the member name.
                    foreach (var item in PropertyDescriptor.PropertyType.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public))
                    {
                        var attribute = item.GetCustomAttributes(false).OfType<DescriptionAttribute>().FirstOrDefault();

                        if (attribute == null)
                        {
                            DropDown.Items.Add(item.Name);
                        }
                        else
                        {
                            // Members with a DescriptionAttribute show its text, falling back to
                            // the member name when the description is null; members without the
                            // attribute use the name as both text and value.
                            string text = attribute.Description ?? item.Name;
                            DropDown.Items.Add(new ListItem(text, item.Name));
                        }
                    }
                    
                    // The current value is converted to its invariant string form, which for a
                    // single member is its name and so matches one item's value.
                    DropDown.SelectedValue = Converter.ConvertToInvariantString(GetValue());
                }
            }
        }

        /// <summary>
        /// Create a web UI value control.
        /// </summary>
        /// <returns>A web UI control</returns>
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new EnumPropertyGridItem(context);
        }
    }
}

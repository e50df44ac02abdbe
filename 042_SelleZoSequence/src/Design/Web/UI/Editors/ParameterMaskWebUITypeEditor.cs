using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities.Rules.Parameters;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    /// <summary>
    /// Represents the design-time editor for a <see cref="ParameterMask"/> panel mask.
    /// </summary>
    public class ParameterMaskWebUITypeEditor : EnumWebUITypeEditor
    {
        /// <summary>
        /// Represents the <see cref="PropertyGridDropDownItem" />.
        /// </summary>
        private class ParameterMaskPropertyGridItem : PropertyGridDropDownItem
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ParameterMaskPropertyGridItem" /> class.
            /// </summary>
            /// <param name="context">The context.</param>
            public ParameterMaskPropertyGridItem(ITypeDescriptorContext context)
                : base(context)
            {
            }

            /// <summary>
            /// Binds the property to value control.
            /// </summary>
            protected override void BindProperty()
            {
                // The list is rebuilt from the property type's enum names on each bind, so the
                // property type must be an enum.
                if (DropDown != null)
                {
                    DropDown.Items.Clear();
                    DropDown.DataSource = Enum.GetNames(PropertyDescriptor.PropertyType);
                    DropDown.DataBind();

                    // A null value disables the list instead of selecting an entry.
                    if (GetValue() == null)
                    {
                        DropDown.Enabled = false;
                    }
                    else
                    {
                        // The invariant string must match one of the enum names, or setting
                        // SelectedValue throws.
                        DropDown.SelectedValue = Converter.ConvertToInvariantString(GetValue());
                    }
                }
            }
        }
        
        /// <summary>
        /// Creates the value control.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The control.</returns>
        public override object CreateValueControl(ITypeDescriptorContext context)
        {            
            return new ParameterMaskPropertyGridItem(context);
        }
    }
}

/*
 * Supplies the property-grid editor for a form view template's compatibility level. The level is
 * shown read-only, and only when the configured compatibility level is below the default.
 * CreateValueControl decides whether an editor appears at all. The nested item displays the value
 * as the Description text attached to the matching enum member.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    /// <summary>
    /// Represents the <see cref="FormViewTemplateCompatibilityLevelWebUITypeEditor"/> FormViewTemplateCompatibilityLevel web property editor.
    /// </summary>
    public class FormViewTemplateCompatibilityLevelWebUITypeEditor : WebUITypeEditor
    {
        /// <summary>
        /// Represents the <see cref="PropertyGridItem" />.
        /// </summary>
        private class FormViewTemplateCompatibilityLevelPropertyGridItem : PropertyGridItem
        {
            public FormViewTemplateCompatibilityLevelPropertyGridItem(ITypeDescriptorContext context)
                : base(context)
            {
            }

            /// <summary>
            /// Editing is routed to the read-only control, so the level can be seen in the grid but
            /// not changed there.
            /// </summary>
            protected override void CreateEditControl(Control container)
            {
                CreateReadOnlyControl(container);
            }

            protected override string GetValueText()
            {
                // The value's name from ToString() selects the enum field of the same name, and
                // that field's DescriptionAttribute text is shown instead of the raw member name.
                FormViewTemplateCompatibilityLevel compatibilityLevel = (FormViewTemplateCompatibilityLevel)GetValue();
                DescriptionAttribute description =
                    (DescriptionAttribute)Attribute.GetCustomAttribute(typeof(FormViewTemplateCompatibilityLevel).GetField(compatibilityLevel.ToString()),
                                                                       typeof(DescriptionAttribute));
                return description.Description;
            }
        }

        /// <summary>
        /// Creates the value control.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The control.</returns>
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            Control container = context as Control;
            FormViewTemplate formViewTemplate = (FormViewTemplate)context.Instance;

            // The item is shown only when the configured level is lowered. At or above the
            // default, a context that is a Control is hidden and null is returned, so no editor
            // row appears.
            if (FormConfigurationUtility.CompatibilityLevel < FormConfigurationUtility.DefaultCompatibilityLevel)
            {
                return new FormViewTemplateCompatibilityLevelPropertyGridItem(context);
            }
            else
            {
                if (container != null)
                {
                    container.Visible = false;
                }

                return null;
            }
        }
    }
}

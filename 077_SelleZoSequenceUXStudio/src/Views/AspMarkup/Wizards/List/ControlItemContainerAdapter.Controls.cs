/*
 * Picks the item-editing adapter from the runtime type of a design-surface component: a list box
 * is checked first, then a combo box. Anything else, null included, gets a NotSupportedException
 * that names the type. The other partial declarations only give each adapter a field typed as the
 * control it wraps. This factory creates only the V8 adapters.
 */
using System;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.List
{
    /// <summary>
    /// Picks the adapter for a list control on the design surface: the forms' list box or combo
    /// box (this build's forms controls are the v8 ones).
    /// </summary>
    internal sealed partial class ControlItemContainerAdapterFactory
    {
        internal static ControlItemContainerAdapter CreateAdapter(object component)
        {
            // The first matching type check decides which adapter is returned.
            var listBox = component as SelleZo.Sequence.Forms.Web.UI.Controls.ListBox;
            if (listBox != null)
            {
                return new ListBoxControlItemContainerAdapterV8(listBox);
            }
            var comboBox = component as SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox;
            if (comboBox != null)
            {
                return new ComboBoxControlItemContainerAdapterV8(comboBox);
            }
            // A null component also ends here, and the message reads "null" instead of a type
            // name.
            throw new NotSupportedException(string.Format("The items of a '{0}' can't be edited.", component == null ? "null" : component.GetType().FullName));
        }
    }

    internal partial class ListBoxControlItemContainerAdapterV7
    {
        private SelleZo.Sequence.Forms.Web.UI.Controls.ListBox control;
    }

    internal partial class ComboBoxControlItemContainerAdapterV7
    {
        private SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox control;
    }

    internal partial class ListBoxControlItemContainerAdapterV8
    {
        private SelleZo.Sequence.Forms.Web.UI.Controls.ListBox control;
    }

    internal partial class ComboBoxControlItemContainerAdapterV8
    {
        private SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox control;
    }
}

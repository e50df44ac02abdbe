/*
 * Supplies a plain property-grid text box as the editor for System.Web.UI.WebControls.Unit values.
 * Entering and converting the text are left to PropertyGridTextBoxItem.
 */
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    /// <summary>
    /// WebUITypeEditor for <see cref="System.Web.UI.WebControls.Unit"/> data type used in design time (PropertyGrid).
    /// </summary>
    public class UnitWebUITypeEditor : WebUITypeEditor
    {
        /// <summary>
        /// Creates the value control.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>
        ///   A text box item which will be rendered inside the PropertyGrid.
        /// </returns>
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new PropertyGridTextBoxItem(context);
        }
    }
}

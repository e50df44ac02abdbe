using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    /// <summary>
    /// Represents the design-time editor for a <see cref="SelleZo.Sequence.Activities.Rules.MethodCallRule" /> method members.
    /// </summary>
    public class MembersWebUITypeEditor : WebUITypeEditor
    {
        /// <summary>
        /// Represents the <see cref="PropertyGridItem" />.
        /// </summary>
        private class MembersPropertyGridItem : PropertyGridTextBoxItem
        {
            public MembersPropertyGridItem(ITypeDescriptorContext context)
                : base(context)
            {
            }

            /// <summary>
            /// The box is read-only, and the full text goes into the tooltip so long member lists
            /// can still be read.
            /// </summary>
            protected override void BindProperty()
            {
                base.BindProperty();
                base.TextBox.ToolTip = GetValueText();
                base.TextBox.ReadOnly = true;
            }
        }

        /// <summary>
        /// Creates the value control.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The control.</returns>
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new MembersPropertyGridItem(context);
        }
    }
}

/*
 * Makes string properties in the web property grid editable through a multi-line text box:
 * CreateValueControl returns a PropertyGridTextBoxItem subclass whose MultiLine property always
 * returns true.
 */
using System.ComponentModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    public class MultilineStringWebUITypeEditor : WebUITypeEditor
    {
        private class MultilineStringPropertyGridItem : PropertyGridTextBoxItem
        {
            public MultilineStringPropertyGridItem(ITypeDescriptorContext context)
                : base(context)
            {
            }

            /// <summary>
            ///   Let the text box be multi line.
            /// </summary>
            public override bool MultiLine
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Create a web UI value control.
        /// </summary>
        /// <returns>A web UI control</returns>
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            // A new item is created on every call, bound to the given descriptor context.
            return new MultilineStringPropertyGridItem(context);
        }
    }
}

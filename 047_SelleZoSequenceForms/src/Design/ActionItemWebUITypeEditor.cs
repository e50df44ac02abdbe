/*
 * Defines an abstract editor whose only job is to build a web control for editing a value within
 * its type descriptor context.
 */
namespace SelleZo.Sequence.Forms.Design
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Windows.Forms.Design;
    using System.Web.UI;
    using System.Web.UI.Design.WebControls.WebParts;
    using System.Web.UI.WebControls;

    public abstract class ActionItemWebUITypeEditor
    {
        protected ActionItemWebUITypeEditor()
        {
        }

        /// <summary>
        /// Each subclass decides which control presents the given value.
        /// </summary>
        public abstract Control CreateValueControl(ITypeDescriptorContext context, Object value);
    }
}

using System;
using SelleZo.Sequence.Design.Web;
using System.ComponentModel;
using SelleZo.Sequence.Net.Email;
using System.Web.UI;
using SelleZo.Sequence.Design.Data.Forms;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using System.Web.UI.WebControls;


namespace SelleZo.Sequence.Net.Email.Design.Web.UI.Editors
{
    /// <summary>
    /// Represents the EmailMessage designer within the property grid
    /// </summary>
    public class EmailMessageWebUITypeEditor : WebUITypeEditor
    {
        /// <summary>
        /// Initializes an instance of the property editor control
        /// </summary>
        /// <param name="context">The descriptor context that can be used to gain additional information about the environment</param>
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new EmailMessagePropertyGridItem(context);
        }

        /// <summary>
        /// Property grid item for the EmailMessageWebUITypeEditor.
        /// </summary>
        private class EmailMessagePropertyGridItem : PropertyGridWindowOpenItem
        {
            public EmailMessagePropertyGridItem(ITypeDescriptorContext context)
                : base(context) { }

            /// <summary>
            /// Options are set before base.OnPreRender so the base item renders with them; a
            /// read-only property keeps no window options.
            /// </summary>
            protected override void OnPreRender(EventArgs e)
            {
                if (!IsPropertyReadOnly)
                {
                    // Instance is cast to Activity, so this editor is only meant for properties on
                    // an Activity.
                    OpenWindowOptions = new EmailMessageOpenWindowOptions((SelleZo.Sequence.Activity)Instance, this);
                }

                base.OnPreRender(e);
            }
        }
    }
}

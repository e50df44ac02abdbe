using System;
using System.ComponentModel;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Web.UI;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI.Editors
{
    /// <summary>
    /// Represents the SMTPConnection designer within the property grid
    /// </summary>
    public class SMTPConnectionWebUITypeEditor : WebUITypeEditor
    {
        /// <summary>
        /// Initializes an instance of the property editor control
        /// </summary>
        /// <param name="context">The descriptor context that can be used to gain additional information about the environment</param>
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new HttpConsumerPropertyGridItem(context);
        }

        /// <summary>
        /// Property grid item for the SMTPConnectionWebUITypeEditor.
        /// </summary>
        private class HttpConsumerPropertyGridItem : PropertyGridShowModalDialogItem
        {
            public HttpConsumerPropertyGridItem(ITypeDescriptorContext context)
                : base(context) { }

            protected override void OnPreRender(EventArgs e)
            {
                if (!IsPropertyReadOnly)
                {
                    // Options are set only when the property can be edited, so a read-only
                    // property gets no wizard.
                    this.Options = new SmtpConnectionsWizardOptions(this);
                    // Value may be null, in which case the wizard has no client control to write
                    // its result into.
                    this.Options.ClientValueControl = Value?.ClientID;
                    this.Options.CancelPostBack = false;
                }

                base.OnPreRender(e);
            }

            public override void RenderControl(HtmlTextWriter writer)
            {
                // The text box is made read-only at render time so the connection name is only
                // changed through the wizard.
                if (Value is System.Web.UI.WebControls.TextBox)
                    ((System.Web.UI.WebControls.TextBox)Value).ReadOnly = true;
                base.RenderControl(writer);
            }
        }
    }
}

/*
 * Edits a REST consumer method binding through a modal dialog wizard. On an editable property it
 * builds RestServiceConsumersWizardOptions at pre-render, so the dialog writes its result into the
 * value control. At render it makes a text-box value control read-only.
 */
using SelleZo.Sequence.Design.Web.UI.ServiceModel;
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebControls = SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    /// <summary>
    /// Designer for RestConsumerServiceMethodBinding TypeDescriptor used at design time.
    /// </summary>
    public class RestConsumerWebUITypeEditor : WebUITypeEditor
    {
        /// <summary>
        /// Creates the value control.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new RestConsumerPropertyGridItem(context);
        }

        class RestConsumerPropertyGridItem : WebControls.PropertyGridShowModalDialogItem
        {
            public RestConsumerPropertyGridItem(ITypeDescriptorContext context) : base(context) { }

            protected override void OnPreRender(EventArgs e)
            {
                // For a read-only property no options are built, so Options keeps its previous
                // value.
                if (!IsPropertyReadOnly)
                {
                    Options = new RestServiceConsumersWizardOptions(this);
                    // When Value is null, ClientValueControl is set to null instead of throwing.
                    Options.ClientValueControl = this.Value?.ClientID;
                    Options.CancelPostBack = false;
                }

                base.OnPreRender(e);
            }

            /// <summary>
            /// Renders the control.
            /// </summary>
            /// <param name="writer">The writer.</param>
            public override void RenderControl(HtmlTextWriter writer)
            {
                // This is set during rendering, after pre-render, so it applies to the markup
                // whether or not the property is read-only.
                if (this.Value is TextBox)
                {
                    ((TextBox)Value).ReadOnly = true;
                }

                base.RenderControl(writer);
            }
        }
    }
}

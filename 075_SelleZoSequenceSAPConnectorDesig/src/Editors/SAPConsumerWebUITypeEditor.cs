/*
 * Provides a property grid editor for SAP consumer values. The editable item opens the SAP
 * consumers wizard as a modal dialog tied to the item's client-side value control. A text box
 * value is rendered read-only, so the value changes through that dialog rather than by typing.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Models;

namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Editors
{

    public sealed class SAPConsumerWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new SAPConsumerPropertyGridItem(context);
        }

        private class SAPConsumerPropertyGridItem : PropertyGridShowModalDialogItem
        {
            public SAPConsumerPropertyGridItem(ITypeDescriptorContext context)
                : base(context)
            {
            }

            protected override void OnPreRender(EventArgs e)
            {
                // Dialog options are created only for editable items, and postback after the
                // dialog is not cancelled.
                if (!this.IsReadOnly)
                {
                    this.Options = new SAPConsumersWizardOptions(this);
                    this.Options.ClientValueControl = this.Value.ClientID;
                    this.Options.CancelPostBack = false;
                }

                base.OnPreRender(e);
            }

            public override void RenderControl(HtmlTextWriter writer)
            {
                if (this.Value is TextBox)
                {
                    ((TextBox)this.Value).ReadOnly = true;
                }

                base.RenderControl(writer);
            }
        }
    }
}

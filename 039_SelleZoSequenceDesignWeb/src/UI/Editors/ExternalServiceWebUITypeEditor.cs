/*
 * Presents an external-service property as a read-only text box with a modal dialog for the
 * external assemblies wizard. For an editable property, OnPreRender creates the wizard options,
 * bound to the value control's client id, before the base pre-render runs.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI.Externals;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class ExternalServiceWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new WsListenerPropertyGridItem(context);
        }

        private class WsListenerPropertyGridItem : PropertyGridShowModalDialogItem
        {
            public WsListenerPropertyGridItem(ITypeDescriptorContext context) : base(context)
            { }

            protected override void OnPreRender(System.EventArgs e)
            {
                if (!IsPropertyReadOnly)
                {
                    this.Options = new ExternalAssembliesWizardOptions(this);
                    // When Value is null, no client value control is named.
                    this.Options.ClientValueControl = Value?.ClientID;
                    this.Options.CancelPostBack = false;
                }
                base.OnPreRender(e);
            }

            public override void RenderControl(HtmlTextWriter writer)
            {
                // Re-applied at each render so the text cannot be typed in directly.
                if (Value is TextBox)
                    ((TextBox)Value).ReadOnly = true;
                base.RenderControl(writer);
            }

        }
    }
}

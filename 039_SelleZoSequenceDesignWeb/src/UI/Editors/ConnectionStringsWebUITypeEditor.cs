/*
 * Shows a connection-string property in the grid as a read-only text value beside a modal dialog
 * that runs the connection strings wizard. For an editable property, OnPreRender attaches the
 * wizard options before the base pre-render, naming the value control's client id and leaving
 * CancelPostBack false.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI.Data;
    using SelleZo.Sequence.Data;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class ConnectionStringsWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new CredentialPropertyGridItem(context);
        }

        private class CredentialPropertyGridItem: PropertyGridShowModalDialogItem
        {
            public CredentialPropertyGridItem(ITypeDescriptorContext context) : base(context)
            { }

            /// <summary>
            /// An empty or null value is displayed as the default connection name instead of a
            /// blank.
            /// </summary>
            protected override string GetValueText()
            {
                string text = base.GetValueText();
                if (string.IsNullOrEmpty(text))
                {
                    text = DbConnectionDefinition.DefaultConnectionName;
                }
                return text;
            }

            protected override void OnPreRender(System.EventArgs e)
            {
                // Read-only properties get no wizard options from this item. Options are set
                // before base.OnPreRender runs, so the base sees them.
                if (!IsPropertyReadOnly)
                {
                    this.Options = new ConnectionStringsWizardOptions(this);
                    this.Options.ClientValueControl = Value?.ClientID;
                    this.Options.CancelPostBack = false;
                }
                base.OnPreRender(e);
            }

            public override void RenderControl(HtmlTextWriter writer)
            {
                // Making the text box read-only at each render stops the value being typed in
                // directly.
                if (Value is TextBox)
                    ((TextBox)Value).ReadOnly = true;
                base.RenderControl(writer);
            }
        }
    }
}

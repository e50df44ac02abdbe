using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.Design;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using System.Drawing.Drawing2D;
using SelleZo.Sequence.Design.Web.UI;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core
{
    /// <summary>
    /// Provides an editor for Virtual Path using a modal dialog.
    /// </summary>
    public sealed class VirtualPathWebUITypeEditor : Design.Web.WebUITypeEditor
    {
        /// <summary>
        /// Path field whose dialog opens in the folder of the current value, or of the designed
        /// document when the value is empty.
        /// </summary>
        private class VirtualPathPropertyGridShowModalDialogItem : PropertyGridShowModalDialogItem
        {
            public VirtualPathPropertyGridShowModalDialogItem(ITypeDescriptorContext context)
                : base(context)
            {
                this.Options = new VirtualPathWizardShowModalDialogOptions(this);
            }

            protected override void OnTextChanged(object sender, EventArgs e)
            {
                base.OnTextChanged(sender, e);
                // Recomputed after each edit so the dialog opens at the newly typed path.
                this.SetDefaultUrl();
            }

            protected override void OnPreRender(EventArgs e)
            {
                if (!this.IsPropertyReadOnly)
                {
                    // A read-only property gets no client control, so the dialog cannot write a
                    // value back.
                    this.Options.ClientValueControl = this.Value.ClientID;
                }
                this.SetDefaultUrl();
                base.OnPreRender(e);
            }

            void SetDefaultUrl()
            {
                IDesignerHost host = (IDesignerHost)(this.Instance as IComponent).Site.GetService(typeof(IDesignerHost));
                WebFormsRootDesigner designer = (WebFormsRootDesigner)host.GetDesigner(host.RootComponent);
                string url = this.GetValueText();
                VirtualPathWizardShowModalDialogOptions options = (VirtualPathWizardShowModalDialogOptions)this.Options;
                if (string.IsNullOrEmpty(url))
                {
                    options.DefaultUrl = VirtualPathUtility.GetDirectory(designer.DocumentUrl);
                }
                else
                {
                    options.DefaultUrl = url;
                }

                // Paths are relative to the designed document's folder, and the document itself is
                // excluded from the choices.
                options.BaseUrl = VirtualPathUtility.GetDirectory(designer.DocumentUrl);
                options.ExcludeUrl = designer.DocumentUrl;
            }
        }

        /// <summary>
        /// When overridden in a derived class, creates a control to display and modify a value of the type supported by the editor.
        /// </summary>
        /// <param name="context">A type descriptor context that can be used to gain additional context information.</param>
        /// <returns>A control to display and modify values of the type supported by this editor.</returns>
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new VirtualPathPropertyGridShowModalDialogItem(context);
        }
    }
}

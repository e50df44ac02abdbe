using Control = System.Web.UI.Control;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Base of the input controls' editor dialogs (mask editors): holds a preview copy of the
    /// control the dialog works on (Component) and is titled after the control.
    /// </summary>
    public class RadInputEditorDialog : Form
    {
        private readonly Control previewControl;

        public RadInputEditorDialog(Control previewControl, string title)
        {
            this.previewControl = previewControl;
            Text = title;
        }

        /// <summary>The copy of the control the dialog previews its settings on.</summary>
        protected Control Component
        {
            get { return previewControl; }
        }
    }
}

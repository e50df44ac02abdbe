using System.Drawing;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>Base of the flat-styled design dialogs (the list view's edit form): a fixed dialog centred on its owner.</summary>
    public class FlatItemEditor : Form
    {
        public FlatItemEditor()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = SystemColors.Window;
        }
    }
}

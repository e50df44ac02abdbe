using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Dialog of the floated tiles layout's advanced settings: edits a copy of the tile style
    /// (size, margins, overflow); OK makes the copy the form's FloatedTileItemStyle.
    /// </summary>
    public class RadListViewAdvancedLayoutForm : Form
    {
        private readonly RadListViewAdvancedLayoutControl layoutControl;

        public RadListViewAdvancedLayoutForm()
        {
            layoutControl = new RadListViewAdvancedLayoutControl();
            Button okButton = new Button();
            Button cancelButton = new Button();
            layoutControl.Location = new Point(8, 8);
            layoutControl.Size = new Size(360, 260);
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(212, 276);
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(293, 276);
            Controls.Add(layoutControl);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(376, 308);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Advanced Layout Settings";
        }

        /// <summary>The edited tile style.</summary>
        public RadListViewFloatedTileItemStyle FloatedTileItemStyle
        {
            get { return layoutControl.FloatedTileItemStyle; }
        }

        /// <summary>Edits a copy of the style; true when closed with OK.</summary>
        public bool ShowForm(RadListViewDesigner listViewDesigner, RadListViewFloatedTileItemStyle style)
        {
            RadListViewFloatedTileItemStyle copy = new RadListViewFloatedTileItemStyle();
            if (style != null)
            {
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(style))
                {
                    if (!property.IsReadOnly)
                    {
                        property.SetValue(copy, property.GetValue(style));
                    }
                }
            }
            layoutControl.FloatedTileItemStyle = copy;
            return ShowDialog() == DialogResult.OK;
        }
    }
}

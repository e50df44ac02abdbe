using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelleZo.Rad.Charting
{
    /// <summary>
    /// A list box with Add, Remove, Up and Down buttons, used by the chart wizards for series, axis
    /// items and labels. The wizard handles the buttons' clicks itself; the control keeps the
    /// buttons enabled as the selection allows (while <see cref="EnableButtons"/> holds): Remove
    /// for a selected item, Up above the first, Down below the last.
    /// </summary>
    public class ManagedListBox : UserControl
    {
        private readonly ListBox listBox;
        private readonly Button addButton;
        private readonly Button removeButton;
        private readonly Button upButton;
        private readonly Button downButton;
        private bool enableButtons = true;

        public ManagedListBox()
        {
            listBox = new ListBox();
            addButton = new Button();
            removeButton = new Button();
            upButton = new Button();
            downButton = new Button();
            SuspendLayout();
            listBox.Location = new Point(0, 0);
            listBox.Size = new Size(150, 120);
            listBox.IntegralHeight = false;
            listBox.SelectedIndexChanged += ListBoxSelectedIndexChanged;
            addButton.Text = "Add";
            addButton.Location = new Point(0, 124);
            addButton.Size = new Size(48, 23);
            removeButton.Text = "Remove";
            removeButton.Location = new Point(50, 124);
            removeButton.Size = new Size(56, 23);
            upButton.Text = "Up";
            upButton.Location = new Point(154, 0);
            upButton.Size = new Size(40, 23);
            downButton.Text = "Down";
            downButton.Location = new Point(154, 26);
            downButton.Size = new Size(40, 23);
            Controls.Add(listBox);
            Controls.Add(addButton);
            Controls.Add(removeButton);
            Controls.Add(upButton);
            Controls.Add(downButton);
            Size = new Size(196, 150);
            ResumeLayout(false);
            UpdateButtons();
        }

        public ListBox ListBox
        {
            get { return listBox; }
        }

        public Button AddButton
        {
            get { return addButton; }
        }

        public Button RemoveButton
        {
            get { return removeButton; }
        }

        public Button UpButton
        {
            get { return upButton; }
        }

        public Button DownButton
        {
            get { return downButton; }
        }

        /// <summary>Whether the control enables the buttons after the selection; false leaves them to the owner.</summary>
        public bool EnableButtons
        {
            get { return enableButtons; }
            set
            {
                enableButtons = value;
                UpdateButtons();
            }
        }

        /// <summary>Whether the control takes the look of the wizard's skin.</summary>
        public bool IsSkinned { get; set; }

        /// <summary>Called by the owner after it changed the list's items, so the buttons follow.</summary>
        public void listBox_ItemsChanged(ListBox list)
        {
            UpdateButtons();
        }

        private void ListBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            if (!enableButtons)
            {
                return;
            }
            int index = listBox.SelectedIndex;
            removeButton.Enabled = index >= 0;
            upButton.Enabled = index > 0;
            downButton.Enabled = index >= 0 && index < listBox.Items.Count - 1;
        }
    }
}

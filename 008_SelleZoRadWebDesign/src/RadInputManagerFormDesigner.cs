/*
 * Wizard form for editing an input manager's input settings and the controls each setting targets.
 * EditProperties copies the manager's settings into a working list, which the settings list box,
 * the add combo box and the remove button all edit. The manager's own collection is rewritten from
 * that list only when the form closes with OK. Selecting a setting shows it in the property grid
 * and rebuilds a checkbox tree of the page's controls. In that tree, checking a node adds a target
 * to the selected setting and unchecking it removes the target.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI.Design;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;
using Control = System.Web.UI.Control;

namespace SelleZo.Rad.Web.Design
{
    public class RadInputManagerFormDesigner : WizardTabControl
    {
        public override string Title
        {
            get { return "RadInputManager"; }
        }

        #region Fields

        private UI.RadInputManager inputManager;
        /// <summary>
        /// Working list that the form edits, copied back into the manager's collection only on OK.
        /// </summary>
        private List<InputSetting> listInputSetting;
        private ControlDesigner _designer;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.ListBox listSettings;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.TreeView treeView;
        private System.Windows.Forms.Panel panel1;

        #endregion

        public RadInputManagerFormDesigner(ControlDesigner designer) :
            base("General settings", designer)
        {
            _designer = designer;
            InitializeComponent();
        }

        public bool EditProperties(Control control)
        {
            inputManager = (UI.RadInputManager)control;

            listInputSetting = new List<InputSetting>();
            foreach (InputSetting item in inputManager.InputSettings)
            {
                listInputSetting.Add(item);
            }

            PopulateForm();
            // On OK the manager's collection is cleared and refilled in working-list order, so
            // additions, removals and order all take effect. On any other result the collection is
            // not rewritten and false is returned.
            if (ShowDialog() == DialogResult.OK)
            {
                inputManager.InputSettings.Clear();
                foreach (InputSetting setting in listInputSetting)
                {
                    inputManager.InputSettings.Add(setting);
                }
                return true;
            }
            return false;
        }

        private void PopulateForm()
        {
            PopulateSettingChooserComboBox();
            PopulateListSettings();
        }

        private void PopulateSettingChooserComboBox()
        {
            // Index 0 is a placeholder, and the other entries are matched by name in
            // comboBox1_SelectedIndexChanged.
            comboBox1.DataSource = new string[]
            {
                "-- Add Setting --",
                "DateInputSetting",
                "DatePickerSetting",
                "MaskedTextBoxSetting",
                "NumericTextBoxSetting",
                "RegExpTextBoxSetting",
                "TextBoxSetting"
            };
            // Resetting to the placeholder after each addition lets the same setting type be
            // chosen again.
            comboBox1.SelectedIndex = 0;
        }

        private void PopulateListSettings()
        {
            listSettings.ClearSelected();
            // Assigning null first forces the list box to rebind, so it shows items added to or
            // removed from the same list instance.
            listSettings.DataSource = null;
            listSettings.DataSource = listInputSetting;
        }

        private TargetInput AddTargetInput(int settingIndex, string controlID)
        {
            // The lookup reads the list box's selected setting, not settingIndex, and both come
            // from the same selection at every call site. An existing target is returned as is, so
            // a control is never added twice.
            TargetInput target = GetTargetInputByControlID(controlID);
            if (target == null)
            {
                target = new TargetInput(controlID, true);
                listInputSetting[settingIndex].TargetControls.Add(target);
            }
            return target;
        }

        private void RemoveTargetInput(int settingIndex, string controlID)
        {
            // There is nothing to remove when the control is not targeted.
            TargetInput target = GetTargetInputByControlID(controlID);
            if (target != null)
            {
                listInputSetting[settingIndex].TargetControls.Remove(target);
            }
        }

        private TargetInput GetTargetInputByControlID(string controlID)
        {
            if (listSettings.SelectedIndex == -1)
            {
                return null;
            }

            foreach (TargetInput target in listInputSetting[listSettings.SelectedIndex].TargetControls)
            {
                if (target.ControlID == controlID)
                {
                    return target;
                }
            }
            return null;
        }

        private void PopulateTreeview()
        {
            //Popula a Tree View inicialmente
            TreeNode root = new TreeNode("CONTROLS:");
            treeView.Nodes.Clear();
            treeView.Nodes.Add(root);
            // Starts from the manager's naming container, so only controls within it appear, and a
            // null container leaves just the root.
            RecursivePopulateTreeView(inputManager.NamingContainer, root);

            //Expande a Tree View
            treeView.ExpandAll();
        }

        private void RecursivePopulateTreeView(Control parent, TreeNode node)
        {
            if (parent == null)
            {
                return;
            }

            foreach (Control control in parent.Controls)
            {
                TreeNode newNode = new TreeNode();
                // IDs that are null, empty or only whitespace do not count as IDs.
                bool hasID = !String.IsNullOrEmpty(control.ID) && control.ID.Trim().Length > 0;
                if (hasID)
                {
                    newNode.Text = control.ID;
                    // Pre-checks the nodes that the selected setting already targets.
                    if (GetTargetInputByControlID(control.ID) != null)
                    {
                        newNode.Checked = true;
                    }
                    node.Nodes.Add(newNode);
                }

                // Children of a control without an ID are never visited, so they do not appear in
                // the tree.
                if (control.HasControls() && hasID)
                {
                    RecursivePopulateTreeView(control, newNode);
                }
            }
        }

        #region ControlEvents

        private void btnClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// The placeholder entry matches no setting name, so nothing is added and the form is left as it is.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (comboBox1.SelectedValue.ToString())
            {
                case "TextBoxSetting":
                    listInputSetting.Add(new TextBoxSetting());
                    break;
                case "NumericTextBoxSetting":
                    listInputSetting.Add(new NumericTextBoxSetting());
                    break;
                case "RegExpTextBoxSetting":
                    listInputSetting.Add(new RegExpTextBoxSetting());
                    break;
                case "DateInputSetting":
                    listInputSetting.Add(new DateInputSetting());
                    break;
                case "MaskedTextBoxSetting":
                    listInputSetting.Add(new MaskedTextBoxSetting());
                    break;
                case "DatePickerSetting":
                    listInputSetting.Add(new DatePickerSetting());
                    break;
                default:
                    return;
            }
            // PopulateForm resets the combo box to the placeholder, and any change event that
            // raises takes the default case and returns, so no second setting is added.
            PopulateForm();
        }

        private void listSettings_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With nothing selected, the tree is disabled and the grid is cleared. Either way the
            // tree is rebuilt so its checkboxes show the new selection's targets.
            if(listSettings.SelectedIndex == -1)
            {
                propertyGrid1.SelectedObject = null;
                treeView.Enabled = false;
            }
            else
            {
                propertyGrid1.SelectedObject = listInputSetting[listSettings.SelectedIndex];
                treeView.Enabled = true;
            }
            propertyGrid1.Refresh();

            PopulateTreeview();
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            treeViewActions(e.Node, false);
        }

        private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            treeViewActions(e.Node, true);
        }

        private void treeViewActions(TreeNode node, bool isAfterCheck)
        {
            // The root node stands for no control.
            if(node.Text.Equals("CONTROLS:"))
            {
                return;
            }

            if(listSettings.SelectedIndex == -1)
            {
                return;
            }

            // Checking a node adds or reuses a target and shows it, and selecting a checked node
            // shows its target. Any unchecked node clears the grid and drops the target for that
            // ID if one exists.
            if (node.Checked && isAfterCheck)
            {
                propertyGrid1.SelectedObject = AddTargetInput(listSettings.SelectedIndex, node.Text);
            }
            else if (node.Checked && !isAfterCheck)
            {
                propertyGrid1.SelectedObject = GetTargetInputByControlID(node.Text);
            }
            else
            {
                propertyGrid1.SelectedObject = null;
                RemoveTargetInput(listSettings.SelectedIndex, node.Text);
            }
            propertyGrid1.Refresh();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (listSettings.SelectedIndex == -1)
            {
                return;
            }

            // Removing shifts later settings down by one index, and PopulateForm rebinds the list
            // so the shown indices match the working list again.
            listInputSetting.RemoveAt(listSettings.SelectedIndex);
            PopulateForm();
        }

        #endregion

        #region HeaderImage

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Draws a 50-pixel band across the top of the form in a fixed RGB colour after the
            // base painting, and disposes the brush on each paint.
            using (Brush brush = new SolidBrush(Color.FromArgb(45, 45, 48)))
            {
                e.Graphics.FillRectangle(brush, 0, 0, this.Width, 50);
            }
        }

        #endregion

        #region Buttons

        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Besides creating its own controls, this repositions the inherited wizard controls and
        /// hides tabControl and applyButton. The form then shows the panel, combo box, remove
        /// button, okButton and cancelFormButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.btnRemove = new System.Windows.Forms.Button();
            this.listSettings = new System.Windows.Forms.ListBox();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.treeView = new System.Windows.Forms.TreeView();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Location = new System.Drawing.Point(15, 266);
            this.tabControl.Margin = new System.Windows.Forms.Padding(6, 7, 6, 7);
            this.tabControl.Padding = new System.Windows.Forms.Padding(185, 1, 1, 1);
            this.tabControl.Size = new System.Drawing.Size(76, 249);
            this.tabControl.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(759, 14);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(6, 7, 6, 7);
            this.pictureBox1.Size = new System.Drawing.Size(206, 54);
            // 
            // cancelFormButton
            // 
            this.cancelFormButton.Location = new System.Drawing.Point(705, 542);
            this.cancelFormButton.Margin = new System.Windows.Forms.Padding(3);
            this.cancelFormButton.Size = new System.Drawing.Size(150, 30);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(549, 542);
            this.okButton.Margin = new System.Windows.Forms.Padding(3);
            this.okButton.Size = new System.Drawing.Size(150, 30);
            // 
            // applyButton
            // 
            this.applyButton.Location = new System.Drawing.Point(320, 517);
            this.applyButton.Margin = new System.Windows.Forms.Padding(6, 7, 6, 7);
            this.applyButton.Size = new System.Drawing.Size(160, 51);
            this.applyButton.Visible = false;
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Location = new System.Drawing.Point(12, 542);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(150, 30);
            this.comboBox1.TabIndex = 16;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(168, 542);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(150, 30);
            this.btnRemove.TabIndex = 17;
            this.btnRemove.Text = "Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // listSettings
            // 
            this.listSettings.BackColor = System.Drawing.SystemColors.Control;
            this.listSettings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listSettings.FormattingEnabled = true;
            this.listSettings.ItemHeight = 22;
            this.listSettings.Location = new System.Drawing.Point(12, 5);
            this.listSettings.Name = "listSettings";
            this.listSettings.Size = new System.Drawing.Size(258, 442);
            this.listSettings.TabIndex = 19;
            this.listSettings.SelectedIndexChanged += new System.EventHandler(this.listSettings_SelectedIndexChanged);
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.BackColor = System.Drawing.SystemColors.Control;
            this.propertyGrid1.CommandsBackColor = System.Drawing.SystemColors.Control;
            this.propertyGrid1.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.propertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGrid1.Location = new System.Drawing.Point(571, 3);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(284, 452);
            this.propertyGrid1.TabIndex = 4;
            this.propertyGrid1.ViewBackColor = System.Drawing.SystemColors.Control;
            // 
            // treeView
            // 
            this.treeView.BackColor = System.Drawing.SystemColors.Control;
            this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView.CheckBoxes = true;
            this.treeView.Enabled = false;
            this.treeView.HideSelection = false;
            this.treeView.Location = new System.Drawing.Point(276, 5);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(289, 452);
            this.treeView.TabIndex = 2;
            this.treeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCheck);
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.propertyGrid1);
            this.panel1.Controls.Add(this.listSettings);
            this.panel1.Controls.Add(this.treeView);
            this.panel1.Location = new System.Drawing.Point(0, 67);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(871, 470);
            this.panel1.TabIndex = 26;
            // 
            // RadInputManagerFormDesigner
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 22F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(867, 584);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.btnRemove);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadInputManagerFormDesigner";
            this.Controls.SetChildIndex(this.btnRemove, 0);
            this.Controls.SetChildIndex(this.comboBox1, 0);
            this.Controls.SetChildIndex(this.tabControl, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.cancelFormButton, 0);
            this.Controls.SetChildIndex(this.okButton, 0);
            this.Controls.SetChildIndex(this.applyButton, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}

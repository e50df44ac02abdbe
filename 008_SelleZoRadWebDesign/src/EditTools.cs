using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web;
using SelleZo.Rad.Web.UI;
using System.Windows.Forms;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI.Editor;
using System.Xml;

namespace SelleZo.Rad.Web.Design
{
    public class EditTools : WizardPage, IWizardPage
    {
        protected SelleZo.Rad.Web.UI.RadEditor editor;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private System.Windows.Forms.TreeView treeView;
        private RadImageButton addToolGroupButton;
        private RadImageButton addToolButton;
        private RadImageButton removeButton;
        private RadImageButton moveUpButton;
        private RadImageButton moveDownButton;
        private System.Windows.Forms.ComboBox comboBox1;
        private RadImageButton addSeparatorButton;
        private ToolTip toolTip;
        private Label lblDisabled;

        public EditTools()
        {
            this.InitializeComponent();
        }

        private bool ToolsFileIsSet
        {
            get
            {
                return editor != null && (this.editor.ToolsFile != "" || this.editor.GetType().Name == "AccessibleRadEditor");
            }
        }

        private void addToolGroupButton_Click(object sender, EventArgs e)
        {
            TreeNode nodeToAdd = new TreeNode();
			nodeToAdd.Text = "Tools group";
            EditorToolGroup toolGroup = new EditorToolGroup();
            nodeToAdd.Tag = toolGroup;
            TreeNode foundNode = this.treeView.SelectedNode;
            if (foundNode != null)
            {
                this.treeView.Nodes.Insert(foundNode.Parent != null ? foundNode.Parent.Index + 1 : foundNode.Index + 1, nodeToAdd);
            }
            else
            {
                this.treeView.Nodes.Add(nodeToAdd);
            }
            this.treeView.SelectedNode = nodeToAdd;
            this.treeView.Select();
            this.SelectToolsSetsComboDefaultLabel();
        }

        private void FillTreeNodes(EditorToolGroupCollection toolGroupCollection, TreeNodeCollection nodesToFill)
        {
            if (!ToolsFileIsSet)
            {
                this.treeView.Nodes.Clear();
                foreach (EditorToolGroup group in toolGroupCollection)
                {
                    TreeNode groupNode = new TreeNode("Tools group");
                    foreach (EditorToolBase tool in group.Tools)
                    {
                        TreeNode newToolNode = new TreeNode();
                        if (tool.Type == EditorToolType.Separator)
                        {
                            newToolNode.Text = "Separator";
                            newToolNode.Tag = new EditorSeparator();
                        }
                        else
                        {
                            switch (tool.Type)
                            {
                                case EditorToolType.DropDown:
                                    EditorDropDown dropDown = (EditorDropDown)tool;
                                    newToolNode.Text = dropDown.Name;
                                    newToolNode.Tag = dropDown;
                                    break;
                                case EditorToolType.SplitButton:
                                    EditorSplitButton splitButton = (EditorSplitButton)tool;
                                    newToolNode.Text = splitButton.Name;
                                    newToolNode.Tag = splitButton;
                                    break;
                                case EditorToolType.ToolStrip:
                                    EditorToolStrip toolStrip = (EditorToolStrip)tool;
                                    newToolNode.Text = toolStrip.Name;
                                    newToolNode.Tag = toolStrip;
                                    break;
                                default:
                                    newToolNode = GenerateNodeByEditorTool((EditorTool)tool);
                                    break;
                            }
                        }
                        groupNode.Nodes.Add(newToolNode);
                    }
                    groupNode.Tag = group;
                    nodesToFill.Add(groupNode);
                }
            }
        }

        private TreeNode GenerateNodeByEditorTool(EditorTool tool)
        {
            TreeNode newToolNode = new TreeNode();
            switch (tool.Name.ToLowerInvariant())
            {
                case "zoom":
                case "insertcustomlink":
                case "formatblock":
                case "fontsize":
                case "fontname":
                case "realfontsize":
                case "applyclass":
                    EditorDropDown dropDown = new EditorDropDown();
                    dropDown.Name = tool.Name;
                    newToolNode.Tag = dropDown;
                    break;
                case "undo":
                case "redo":
                case "modulemanager":
                case "insertsnippet":
				case "forecolor":
				case "backcolor":
				case "insertsymbol":
                    EditorSplitButton splitButton = new EditorSplitButton();
                    splitButton.Name = tool.Name;
                    newToolNode.Tag = splitButton;
                    break;
                case "inserttable":
                case "formatstripper":
                case "insertformelement":
				    case "pastestrip":
                    EditorToolStrip toolStrip = new EditorToolStrip();
                    toolStrip.Name = tool.Name;
                    newToolNode.Tag = toolStrip;
                    break;
                default:
                    newToolNode.Tag = tool;
                    break;
            }
            newToolNode.Text = tool.Name;
            return newToolNode;
        }

        public void Save()
        {
            if (!ToolsFileIsSet)
            {
                this.editor.Tools.Clear();
                if (this.treeView.Nodes.Count > 0)
                {
                    foreach (TreeNode groupNode in this.treeView.Nodes)
                    {
                        EditorToolGroup group = (EditorToolGroup)groupNode.Tag;
                        group.Tools.Clear();
                        foreach (TreeNode toolNode in groupNode.Nodes)
                        {
                            switch (((EditorToolBase)toolNode.Tag).Type)
                            {
                                case EditorToolType.Separator:
                                    group.Tools.Add((EditorSeparator)toolNode.Tag);
                                    break;
                                case EditorToolType.DropDown:
                                    group.Tools.Add((EditorDropDown)toolNode.Tag);
                                    break;
                                case EditorToolType.SplitButton:
                                    group.Tools.Add((EditorSplitButton)toolNode.Tag);
                                    break;
                                case EditorToolType.ToolStrip:
                                    group.Tools.Add((EditorToolStrip)toolNode.Tag);
                                    break;
                                default:
                                    group.Tools.Add((EditorTool)toolNode.Tag);
                                    break;
                            }
                        }
                        this.editor.Tools.Add(group);
                    }
                }
                if(this.treeView.Nodes.Count == 0)
                {
                    this.editor._toolsFileLoaded = false;
                }
            }
        }

        public void Initialize()
        {
            this.editor = (RadEditor)this.Component;
        }

        private void EditTools_Load(object sender, EventArgs e)
        {
            this.lblDisabled.Visible = false;
            this.SelectToolsSetsComboDefaultLabel();
            this.editor = (RadEditor)this.Component;
            if (this.editor != null)
            {
                if (!ToolsFileIsSet)
                {
                    FillTreeNodes(this.editor.Tools, this.treeView.Nodes);
                }
                else
                {
                    DisableControls();
                }
            }
        }

        private void DisableControls()
        {
            foreach (Control c in this.Controls)
            {
                c.Enabled = false;
            }
            this.lblDisabled.Enabled = true;
            this.lblDisabled.Visible = true;
            if (this.editor.GetType().Name == "AccessibleRadEditor")
            {
                this.lblDisabled.Text += " It is predefined for " + "\n" + "AccessibleRadEditor.";
            }
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.propertyGrid.SelectedObject = e.Node.Tag;
            this.propertyGrid.Update();
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            TreeNode foundNode = this.treeView.SelectedNode;
            if (foundNode == null)
            {
                return;
            }
            foundNode.Remove();
            if (this.treeView.Nodes.Count == 0)
            {
                this.propertyGrid.SelectedObject = null;
                this.propertyGrid.Update();
            }
            this.SelectToolsSetsComboDefaultLabel();
            this.treeView.Select();
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            if (e.ChangedItem.Label == "Name")
            {
                this.treeView.SelectedNode.Text = (string)e.ChangedItem.Value;
            }
            this.SelectToolsSetsComboDefaultLabel();
        }

        private void treeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Node.Parent != null && e.Label != string.Empty && e.Label != null)
            {
                ((EditorTool)e.Node.Tag).Name = e.Label;
                e.Node.Text = e.Label;
                this.propertyGrid.SelectedObject = (EditorTool)e.Node.Tag;
                this.propertyGrid.Update();
            }
            this.SelectToolsSetsComboDefaultLabel();
        }

        private void treeView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F2 && this.treeView.SelectedNode != null && this.treeView.SelectedNode.Parent != null
                && this.treeView.SelectedNode.Tag.GetType().FullName != "SelleZo.Rad.Web.UI.EditorSeparator")
            {
                this.treeView.SelectedNode.BeginEdit();
                e.Handled = true;
            }
        }

        private void treeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Node.Parent == null || e.Node.Tag.GetType().FullName == "SelleZo.Rad.Web.UI.EditorSeparator")
            {
                e.CancelEdit = true;
            }
        }

        private void moveUpButton_Click(object sender, EventArgs e)
        {
            TreeNode foundNode = this.treeView.SelectedNode;
            if (foundNode != null)
            {
                TreeNode prevNode = foundNode.PrevNode;
                TreeNodeCollection parentCollection = this.treeView.Nodes;
                if (foundNode.Parent != null)
                {
                    parentCollection = foundNode.Parent.Nodes;
                }
                if (prevNode != null)
                {
                    foundNode.Remove();
                    parentCollection.Insert(prevNode.Index, foundNode);
                    this.treeView.SelectedNode = foundNode;
                }
                else if (foundNode.Parent != null)
                {
                    TreeNode beyondParentNode = foundNode.Parent.PrevNode;
                    if (beyondParentNode != null)
                    {
                        foundNode.Remove();
                        beyondParentNode.Nodes.Add(foundNode);
                        this.treeView.SelectedNode = foundNode;
                    }
                }
            }
            this.SelectToolsSetsComboDefaultLabel();
            this.treeView.Select();
        }

        private void moveDownButton_Click(object sender, EventArgs e)
        {
            TreeNode foundNode = this.treeView.SelectedNode;
            if (foundNode != null)
            {
                TreeNode nextNode = foundNode.NextNode;
                TreeNodeCollection parentCollection = this.treeView.Nodes;
                if (foundNode.Parent != null)
                {
                    parentCollection = foundNode.Parent.Nodes;
                }
                if (nextNode != null)
                {
                    foundNode.Remove();
                    parentCollection.Insert(nextNode.Index + 1, foundNode);
                    this.treeView.SelectedNode = foundNode;
                }
                else if (foundNode.Parent != null)
                {
                    TreeNode beyondParentNode = foundNode.Parent.NextNode;
                    if (beyondParentNode != null)
                    {
                        foundNode.Remove();
                        beyondParentNode.Nodes.Insert(0, foundNode);
                        this.treeView.SelectedNode = foundNode;
                    }
                }
            }
            this.SelectToolsSetsComboDefaultLabel();
            this.treeView.Select();
        }

        private void addToolButton_Click(object sender, EventArgs e)
        {
            TreeNode foundNode = this.treeView.SelectedNode;
            if (foundNode != null)
            {
                TreeNode nodeToAdd = new TreeNode();
                nodeToAdd.Text = "New tool";
                EditorTool tool = new EditorTool();
                tool.Name = "New tool";
                nodeToAdd.Tag = tool;

                if (foundNode.Parent != null)
                {
                    foundNode.Parent.Nodes.Insert(foundNode.Index + 1, nodeToAdd);
                }
                else
                {
                    foundNode.Nodes.Add(nodeToAdd);
                }
                this.treeView.SelectedNode = nodeToAdd;
                nodeToAdd.BeginEdit();
                this.SelectToolsSetsComboDefaultLabel();
                this.treeView.Select();
            }
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            XmlDocument toolsFile = new XmlDocument();
            string toolsFileName = "";

            switch (this.comboBox1.SelectedItem.ToString())
            {
                case "Basic":
                    toolsFileName = "BasicTools.xml";
                    break;
                case "Default":
                    toolsFileName = "ToolsFile.xml";
                    break;
                case "Full":
                    toolsFileName = "FullSetOfTools.xml";
                    break;
                case "Clear":
                    this.treeView.Nodes.Clear();
                    this.propertyGrid.SelectedObject = null;
                    this.propertyGrid.Update();
                    break;
            }

            if (toolsFileName != "")
            {
                toolsFile.Load(new XmlTextReader(typeof(RadEditor).Assembly.GetManifestResourceStream("SelleZo.Rad.Web.UI.Editor.Resources."
                    + toolsFileName)));
                RadEditor toolsReader = new RadEditor();
                toolsReader.LoadToolsFile(toolsFile);

                this.FillTreeNodes(toolsReader.Tools, this.treeView.Nodes);
            }
            this.treeView.Select();
        }

        private void addSeparatorButton_Click(object sender, EventArgs e)
        {
            TreeNode foundNode = this.treeView.SelectedNode;
            if (foundNode != null)
            {
                TreeNode nodeToAdd = new TreeNode();
                nodeToAdd.Text = "Separator";
                EditorSeparator separator = new EditorSeparator();
                nodeToAdd.Tag = separator;

                if (foundNode.Parent != null)
                {
                    foundNode.Parent.Nodes.Insert(foundNode.Index + 1, nodeToAdd);
                }
                else
                {
                    foundNode.Nodes.Add(nodeToAdd);
                }
                this.treeView.SelectedNode = nodeToAdd;
                this.SelectToolsSetsComboDefaultLabel();
                this.treeView.Select();
            }
        }

        private void SelectToolsSetsComboDefaultLabel()
        {
            this.comboBox1.SelectedItem = this.comboBox1.Items[0];
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.treeView = new System.Windows.Forms.TreeView();
            this.addToolGroupButton = new RadImageButton();
            this.addToolButton = new RadImageButton();
            this.removeButton = new RadImageButton();
            this.moveUpButton = new RadImageButton();
            this.moveDownButton = new RadImageButton();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.addSeparatorButton = new RadImageButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.lblDisabled = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.propertyGrid.Location = new System.Drawing.Point(275, 6);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(240, 318);
            this.propertyGrid.TabIndex = 9;
            this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Control;
            this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            // 
            // treeView
            // 
            this.treeView.BackColor = System.Drawing.SystemColors.Control;
            this.treeView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView.LabelEdit = true;
            this.treeView.Location = new System.Drawing.Point(3, 33);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(265, 291);
            this.treeView.TabIndex = 8;
            this.treeView.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView_BeforeLabelEdit);
            this.treeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView_AfterLabelEdit);
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            this.treeView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView_KeyUp);
            // 
            // addToolGroupButton
            // 
            this.addToolGroupButton.BackgroundImageSrc = "addRoot.png";
            this.addToolGroupButton.ClickImageSrc = "addRootPress.png";
            this.addToolGroupButton.DisabledImageSrc = "addRootDisabled.png";
            this.addToolGroupButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addToolGroupButton.HoverImageSrc = "addRootHover.png";
            this.addToolGroupButton.Location = new System.Drawing.Point(3, 5);
            this.addToolGroupButton.Name = "addToolGroupButton";
            this.addToolGroupButton.Size = new System.Drawing.Size(25, 25);
            this.addToolGroupButton.TabIndex = 1;
            this.toolTip.SetToolTip(this.addToolGroupButton, "Add a tools group");
            this.addToolGroupButton.UseVisualStyleBackColor = true;
            this.addToolGroupButton.Click += new System.EventHandler(this.addToolGroupButton_Click);
            // 
            // addToolButton
            // 
            this.addToolButton.BackgroundImageSrc = "addChild.png";
            this.addToolButton.ClickImageSrc = "addChildPress.png";
            this.addToolButton.DisabledImageSrc = "addChildDisabled.png";
            this.addToolButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addToolButton.HoverImageSrc = "addChildHover.png";
            this.addToolButton.Location = new System.Drawing.Point(34, 5);
            this.addToolButton.Name = "addToolButton";
            this.addToolButton.Size = new System.Drawing.Size(25, 25);
            this.addToolButton.TabIndex = 2;
            this.toolTip.SetToolTip(this.addToolButton, "Add a tool");
            this.addToolButton.UseVisualStyleBackColor = true;
            this.addToolButton.Click += new System.EventHandler(this.addToolButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.BackgroundImageSrc = "remove.png";
            this.removeButton.ClickImageSrc = "removePress.png";
            this.removeButton.DisabledImageSrc = "removeDisabled.png";
            this.removeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.removeButton.HoverImageSrc = "removeHover.png";
            this.removeButton.Location = new System.Drawing.Point(96, 5);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(25, 25);
            this.removeButton.TabIndex = 4;
            this.toolTip.SetToolTip(this.removeButton, "Remove");
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // moveUpButton
            // 
            this.moveUpButton.BackgroundImageSrc = "moveUp.png";
            this.moveUpButton.ClickImageSrc = "moveUpPress.png";
            this.moveUpButton.DisabledImageSrc = "moveUpDisabled.png";
            this.moveUpButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.moveUpButton.HoverImageSrc = "moveUpHover.png";
            this.moveUpButton.Location = new System.Drawing.Point(127, 5);
            this.moveUpButton.Name = "moveUpButton";
            this.moveUpButton.Size = new System.Drawing.Size(25, 25);
            this.moveUpButton.TabIndex = 5;
            this.toolTip.SetToolTip(this.moveUpButton, "Move up");
            this.moveUpButton.UseVisualStyleBackColor = true;
            this.moveUpButton.Click += new System.EventHandler(this.moveUpButton_Click);
            // 
            // moveDownButton
            // 
            this.moveDownButton.BackgroundImageSrc = "moveDown.png";
            this.moveDownButton.ClickImageSrc = "moveDownPress.png";
            this.moveDownButton.DisabledImageSrc = "moveDownDisabled.png";
            this.moveDownButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.moveDownButton.HoverImageSrc = "moveDownHover.png";
            this.moveDownButton.Location = new System.Drawing.Point(157, 5);
            this.moveDownButton.Name = "moveDownButton";
            this.moveDownButton.Size = new System.Drawing.Size(25, 25);
            this.moveDownButton.TabIndex = 6;
            this.toolTip.SetToolTip(this.moveDownButton, "Move down");
            this.moveDownButton.UseVisualStyleBackColor = true;
            this.moveDownButton.Click += new System.EventHandler(this.moveDownButton_Click);
            // 
            // comboBox1
            // 
            this.comboBox1.BackColor = System.Drawing.SystemColors.Control;
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "Tools Sets",
            "Clear",
            "Basic",
            "Default",
            "Full"});
            this.comboBox1.Location = new System.Drawing.Point(187, 6);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(81, 23);
            this.comboBox1.TabIndex = 7;
            this.toolTip.SetToolTip(this.comboBox1, "Select predefined tools set");
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // addSeparatorButton
            // 
            this.addSeparatorButton.BackgroundImageSrc = "addSeparator.png";
            this.addSeparatorButton.ClickImageSrc = "addSeparatorPress.png";
            this.addSeparatorButton.DisabledImageSrc = "addSeparatorDisabled.png";
            this.addSeparatorButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addSeparatorButton.HoverImageSrc = "addSeparatorHover.png";
            this.addSeparatorButton.Location = new System.Drawing.Point(65, 5);
            this.addSeparatorButton.Name = "addSeparatorButton";
            this.addSeparatorButton.Size = new System.Drawing.Size(25, 25);
            this.addSeparatorButton.TabIndex = 3;
            this.toolTip.SetToolTip(this.addSeparatorButton, "Add a separator");
            this.addSeparatorButton.UseVisualStyleBackColor = true;
            this.addSeparatorButton.Click += new System.EventHandler(this.addSeparatorButton_Click);
            // 
            // lblDisabled
            // 
            this.lblDisabled.AutoSize = true;
            this.lblDisabled.BackColor = System.Drawing.SystemColors.Control;
            this.lblDisabled.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDisabled.Location = new System.Drawing.Point(4, 44);
            this.lblDisabled.Name = "lblDisabled";
            this.lblDisabled.Size = new System.Drawing.Size(260, 30);
            this.lblDisabled.TabIndex = 10;
            this.lblDisabled.Visible = false;
            // 
            // EditTools
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.lblDisabled);
            this.Controls.Add(this.addSeparatorButton);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.moveDownButton);
            this.Controls.Add(this.moveUpButton);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.addToolButton);
            this.Controls.Add(this.addToolGroupButton);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.propertyGrid);
            this.Name = "EditTools";
            this.Load += new System.EventHandler(this.EditTools_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}

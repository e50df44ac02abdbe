/*
 * Edits, inside a Windows Forms designer dialog, the AJAX settings of a RadAjaxManager or
 * RadAjaxManagerProxy by listing the controls of its naming container in two checkbox trees.
 * EditProperties must run first: it records the edited component and fills the initiator tree,
 * checking each control that already has a setting. Selecting an initiator builds, once, a private
 * TreeView of update targets stored in that node's Tag, and copies clones of it into the visible
 * update tree; changes there are copied back after each selection. Save empties the component's
 * AjaxSettings and rebuilds them from the checked nodes of these cached trees.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Web.UI;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web;

using Control = System.Web.UI.Control;
using TreeView = System.Windows.Forms.TreeView;
using TreeNode = System.Windows.Forms.TreeNode;
using Label = System.Windows.Forms.Label;

namespace SelleZo.Rad.Web.Design
{
    public class RadAjaxManagerAjaxSettingsControl : RadAjaxManagerWizardControl
    {
        /// <summary>
        /// The component passed to EditProperties; its NamingContainer is the root whose controls
        /// fill every tree.
        /// </summary>
        Control editedControl;

        /// <summary>
        /// Only one of these two is expected to be set; every lookup tries the manager first and
        /// falls back to the proxy.
        /// </summary>
        RadAjaxManager ajaxManager;
        RadAjaxManagerProxy ajaxManagerProxy;
        private System.ComponentModel.IContainer components;

        public RadAjaxManagerAjaxSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be called before the control is used, since the tree handlers and PopulateTreeview
        /// read editedControl and the two component fields.
        /// </summary>
        public void EditProperties(Control control)
        {
            editedControl = control;

            if(control is RadAjaxManager)
                ajaxManager = (RadAjaxManager)control;
            if(control is RadAjaxManagerProxy)
                ajaxManagerProxy = (RadAjaxManagerProxy)control;

            PopulateTreeview(tvInitiators);
        }

        private void tvInitiators_AfterSelect(object sender, TreeViewEventArgs e)
        {                       
           // The root node is recognised by its text; it stands for the container, not a control,
           // so it cannot be checked and gets no cached tree.
           if(e.Node.Text.Equals("CONTROLS:"))
           {
               if(e.Node.Checked)
               {
                   MessageBox.Show("This node can't be checked!");
                   e.Node.Checked = false;
                   return;
               }
           }
           else
           {
                // The cached tree is created on first selection only, so later selections reuse
                // the state copied back into it by UpdateTagTreeview.
                TreeView tv = e.Node.Tag as TreeView;
                if (tv == null)
                {
                    tv = new TreeView();
                    PopulateTreeview(tv);
                    e.Node.Tag = tv;
                    AjaxSetting ajaxSetting = GetAjaxSetting(e.Node.Text);
                    
                    if (ajaxSetting != null)
                    {
                        RecursivePopulateAjaxUpdateControls(tv, ajaxSetting);
                    }
                }

               // tvUpdated only ever holds copies of the cached nodes; the cache is refreshed from
               // it in UpdateTagTreeview.
               tvUpdated.Nodes.Clear();  
               foreach (TreeNode node in tv.Nodes)
               {
                   tvUpdated.Nodes.Add(node.Clone() as TreeNode);
               }
               tvUpdated.ExpandAll();

               // Update targets stay read-only until the initiator is checked, and the grid is
               // cleared because the AjaxUpdatedControl it showed belongs to the previous
               // selection.
               tvUpdated.Enabled = e.Node.Checked;
               propertyGrid1.SelectedObject = null;
               propertyGrid1.Refresh();
           }
        }

        private void tvUpdated_AfterSelect(object sender, TreeViewEventArgs e)
        {            
            if(e.Node.Text.Equals("CONTROLS:"))
                return;

            // An unchecked node with no Tag leaves auc null, which empties the property grid; a
            // checked node without one gets a new AjaxUpdatedControl named after the node and
            // given the edited component's Site.
            AjaxUpdatedControl auc = e.Node.Tag as AjaxUpdatedControl;
            if (e.Node.Checked && auc == null)
            {
                auc = new AjaxUpdatedControl();
                auc.ControlID = e.Node.Text;
                if(ajaxManager != null)
                    auc.Site = ajaxManager.Site;
                else if (ajaxManagerProxy != null)
                    auc.Site = ajaxManagerProxy.Site;
                e.Node.Tag = auc;
            }

            propertyGrid1.SelectedObject = auc;
            propertyGrid1.Refresh();

            // Copies the visible tree, with its new Tag and check states, back into the selected
            // initiator's cache so the choices survive switching to another initiator.
            UpdateTagTreeview();
            
        }

        private void tvUpdated_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Checking a node that is not selected moves the selection, which raises AfterSelect
            // to do the work; checking the node that is already selected raises no AfterSelect, so
            // the handler is called directly.
            if (tvUpdated.SelectedNode != e.Node)
            {
                tvUpdated.SelectedNode = e.Node;
                return;
            }
            this.tvUpdated_AfterSelect(sender, e);
        }

        private void PopulateTreeview(TreeView tv)
        {
            TreeNode root = new TreeNode("CONTROLS:");
            tv.Nodes.Clear();
            tv.Nodes.Add(root);

            // Only controls under the edited component's naming container are listed.
            RecursivePopulateTreeView(this.editedControl.NamingContainer, root);
            tv.ExpandAll();
        }

        private void UpdateTagTreeview()
        {
            // Does nothing when the selected node has no cached TreeView, as with the root. The
            // cache exists after tvInitiators_AfterSelect has run for an initiator.
            TreeView tv = tvInitiators.SelectedNode.Tag as TreeView;
            if (tv == null)
                return;

            tv.Nodes.Clear();
            foreach (TreeNode node in tvUpdated.Nodes)
            {
                tv.Nodes.Add(node.Clone() as TreeNode);
            }           
        }

        private void RecursivePopulateAjaxUpdateControls(TreeView tv, AjaxSetting ajaxSetting)
        {
            // Only the root sits at the top level; UpdateNodes walks everything below it.
            foreach (TreeNode childNode in tv.Nodes)
            {
                UpdateNodes(childNode, ajaxSetting);
            }
        }

        private void RecursivePopulateTreeView(Control parent, TreeNode node)
        {
            foreach (Control control in parent.Controls)
            {
                // Content, proxies and loading panels are never listed. The initiator tree also
                // leaves out Labels and validators, while update trees leave out RadAjaxManager; a
                // skipped control's children are skipped too.
                if (control is Content || control is RadAjaxManagerProxy || (node.TreeView == tvInitiators && (control is System.Web.UI.WebControls.Label || control is BaseValidator)) || control is RadAjaxLoadingPanel || (control is RadAjaxManager && node.TreeView != tvInitiators))
                {
                    continue;
                }
                // Controls with a null, empty or whitespace ID get no node, and because the
                // recursion below sits inside this branch, their child controls are not listed
                // either.
                if (control.ID != null && control.ID != string.Empty && control.ID.Trim().Length > 0)
                {
                    TreeNode tempNode = new TreeNode();
                    tempNode.Text = control.ID;
                    node.Nodes.Add(tempNode);
                    if (node.TreeView == tvInitiators)
                    {
                        // An existing initiator is selected before its cached tree is built
                        // because PopulateTreeview on tv1 calls IsForUpdate, which reads
                        // tvInitiators.SelectedNode to find this initiator's updated controls.
                        if (IsSelected(control.ID))
                        {
                            tempNode.Checked = true;
                            tempNode.TreeView.SelectedNode = tempNode;
                            TreeView tv1 = tempNode.Tag as TreeView;
                            if (tv1 == null)
                            {
                                tv1 = new TreeView();
                                PopulateTreeview(tv1);
                                tempNode.Tag = tv1;
                                AjaxSetting ajaxSetting = GetAjaxSetting(tempNode.Text);
                                if (ajaxSetting != null)
                                {
                                    RecursivePopulateAjaxUpdateControls(tv1, ajaxSetting);
                                }

                            }
                        }
                    }
                    else
                    {
                        // Nodes of an update tree are pre-checked when the currently selected
                        // initiator already lists that control as updated.
                        if (IsForUpdate(control.ID)) 
                        {
                            tempNode.Checked = true;
                        }
                    }
                    RecursivePopulateTreeView(control, tempNode);
                }
            }
        }

        /// <summary>
        /// Depth-first search for the first setting whose ControlID equals the node text. A matched
        /// node's children are searched as well.
        /// </summary>
        private void UpdateNodes(TreeNode node, AjaxSetting ajaxSetting)
        {
            // The node's Tag becomes the very AjaxUpdatedControl held by the setting, and Save
            // later adds these Tag objects to the rebuilt setting.
            foreach (AjaxUpdatedControl auc in ajaxSetting.UpdatedControls)
            {
                if (auc.ControlID == node.Text)
                {
                    node.Checked = true;                    
                    node.Tag = auc;
                    if (ajaxManager != null)
                        auc.Site = ajaxManager.Site;
                    else if(ajaxManagerProxy != null)
                        auc.Site = ajaxManagerProxy.Site;
                    break;
                }
            }

            foreach (TreeNode childNode in node.Nodes)
            {
                UpdateNodes(childNode, ajaxSetting);
            }
        }

        private bool IsForUpdate(string updatedControlID)
        {
            // With the root selected there is no initiator, so nothing is pre-checked. Example:
            // with Button1 selected and a setting Button1 updating Panel1, IsForUpdate("Panel1")
            // is true and IsForUpdate("Label2") is false.
            if(!tvInitiators.SelectedNode.Text.Equals("CONTROLS:"))
            {
                if (ajaxManager != null)
                {
                    foreach (AjaxSetting asetting in ajaxManager.AjaxSettings)
                    {
                        if (asetting.AjaxControlID.Equals(tvInitiators.SelectedNode.Text))
                        {
                            foreach (AjaxUpdatedControl auc in asetting.UpdatedControls)
                            {
                                if (auc.ControlID.Equals(updatedControlID))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                else if (ajaxManagerProxy != null)
                {
                    foreach (AjaxSetting asetting in ajaxManagerProxy.AjaxSettings)
                    {
                        if (asetting.AjaxControlID.Equals(tvInitiators.SelectedNode.Text))
                        {
                            foreach (AjaxUpdatedControl auc in asetting.UpdatedControls)
                            {
                                if (auc.ControlID.Equals(updatedControlID))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    
                }
            }
            return false;
        }

        private bool IsSelected(string controlID)
        {
            // True when any setting names controlID as its AjaxControlID; the string comparison is
            // case-sensitive.
            if (ajaxManager != null)
            {
                foreach (AjaxSetting asetting in ajaxManager.AjaxSettings)
                {
                    if (controlID.Equals(asetting.AjaxControlID))
                    {
                        return true;
                    }
                }
            }
            else if (ajaxManagerProxy != null)
            {
                foreach (AjaxSetting asetting in ajaxManagerProxy.AjaxSettings)
                {
                    if (controlID.Equals(asetting.AjaxControlID))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private AjaxSetting GetAjaxSetting(string controlID)
        {
            // Returns the first setting for controlID, or null when there is none or when neither
            // component is set.
            if (ajaxManager != null)
            {
                
                foreach (AjaxSetting setting in ajaxManager.AjaxSettings)
                {
                    if (setting.AjaxControlID == controlID)
                    {
                        return setting;
                    }
                }
            }
            else if (ajaxManagerProxy != null)
            {
                foreach (AjaxSetting setting in ajaxManagerProxy.AjaxSettings)
                {
                    if (setting.AjaxControlID == controlID)
                    {
                        return setting;
                    }
                }
            }
            return null;
        }

        public override void Save()
        {
            // The settings are rebuilt from the trees before base.Save runs.
            this.GetControls();
            base.Save();
        }
        public void GetControls()
        {
            // The collection is emptied first, so any setting not represented by a checked node in
            // tvInitiators is dropped on save.
            if (ajaxManager != null)
                ajaxManager.AjaxSettings.Clear();
            else if(ajaxManagerProxy != null)
                ajaxManagerProxy.AjaxSettings.Clear();
            foreach (TreeNode node in tvInitiators.Nodes)
            {
                if (ajaxManager != null)
                {
                    this.ParseRecursive(node, ajaxManager.AjaxSettings);
                }
                else if (ajaxManagerProxy != null)
                {
                    this.ParseRecursive(node, ajaxManagerProxy.AjaxSettings);
                }
            }
        }

        private void ParseRecursive(TreeNode node, AjaxSettingsCollection ajaxSettings)
        {
            // A checked node is saved and its descendants are still visited, so a checked control
            // inside a checked initiator is saved as an initiator too.
            if (node.Checked)
            {
                AjaxSetting ajaxSetting = new AjaxSetting();
                ajaxSetting.AjaxControlID = node.Text;

                // A checked initiator with no cached tree yields a setting with no updated
                // controls.
                TreeView ajaxUpdatedControls = node.Tag as TreeView;
                
                if (ajaxUpdatedControls != null)
                {   
                    foreach (TreeNode updatedControl in ajaxUpdatedControls.Nodes)
                    {
                        GetUpdatedControlsRecursive(updatedControl, ajaxSetting.UpdatedControls);
                    }
                }
                // Example: a checked Button1 whose cached tree has Panel1 checked gives one
                // setting with AjaxControlID "Button1" and one updated control for Panel1.
                ajaxSettings.Add(ajaxSetting);
            }
            foreach (TreeNode childNode in node.Nodes)
            {
                this.ParseRecursive(childNode, ajaxSettings);
            }
        }

        private void GetUpdatedControlsRecursive(TreeNode node, AjaxUpdatedControlsCollection updatedControls)
        {
            // As with initiators, a checked node is taken and its subtree is still visited. Tag
            // holds the AjaxUpdatedControl created or matched earlier.
            if (node.Checked)
            {
                updatedControls.Add(node.Tag as AjaxUpdatedControl);
            }
            foreach (TreeNode childNode in node.Nodes)
            {
                GetUpdatedControlsRecursive(childNode, updatedControls);
            }
        }
        private void tvInitiators_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (tvInitiators.SelectedNode != e.Node)
            {
                tvInitiators.SelectedNode = e.Node;
                return;
            }
            this.tvInitiators_AfterSelect(sender, e);
        }
        protected override void  Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tvInitiators = new System.Windows.Forms.TreeView();
            this.tvUpdated = new System.Windows.Forms.TreeView();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // tvInitiators
            // 
            this.tvInitiators.BackColor = System.Drawing.SystemColors.Control;
            this.tvInitiators.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvInitiators.CheckBoxes = true;
            this.tvInitiators.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.tvInitiators.HideSelection = false;
            this.tvInitiators.Location = new System.Drawing.Point(15, 46);
            this.tvInitiators.Name = "tvInitiators";
            this.tvInitiators.Size = new System.Drawing.Size(231, 394);
            this.tvInitiators.TabIndex = 3;
            this.tvInitiators.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvInitiators_AfterCheck);
            this.tvInitiators.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvInitiators_AfterSelect);
            // 
            // tvUpdated
            // 
            this.tvUpdated.BackColor = System.Drawing.SystemColors.Control;
            this.tvUpdated.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvUpdated.CheckBoxes = true;
            this.tvUpdated.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.tvUpdated.HideSelection = false;
            this.tvUpdated.Location = new System.Drawing.Point(252, 46);
            this.tvUpdated.Name = "tvUpdated";
            this.tvUpdated.Size = new System.Drawing.Size(241, 394);
            this.tvUpdated.TabIndex = 4;
            this.tvUpdated.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvUpdated_AfterCheck);
            this.tvUpdated.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvUpdated_AfterSelect);
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.BackColor = System.Drawing.SystemColors.Control;
            this.propertyGrid1.CommandsBackColor = System.Drawing.SystemColors.Control;
            this.propertyGrid1.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.propertyGrid1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.propertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGrid1.Location = new System.Drawing.Point(499, 46);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(270, 397);
            this.propertyGrid1.TabIndex = 5;
            this.propertyGrid1.ViewBackColor = System.Drawing.SystemColors.Control;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(242, 39);
            this.label1.TabIndex = 6;
            this.label1.Text = "Select the controls that will initiate AJAX requests";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(252, 4);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(241, 39);
            this.label2.TabIndex = 7;
            this.label2.Text = "Select the controls that need to updated by the respective AJAX initiator";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(499, 4);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(270, 39);
            this.label3.TabIndex = 8;
            this.label3.Text = "Set additional properties for the updated control";
            // 
            // RadAjaxManagerAjaxSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.propertyGrid1);
            this.Controls.Add(this.tvUpdated);
            this.Controls.Add(this.tvInitiators);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.Name = "RadAjaxManagerAjaxSettingsControl";
            this.Size = new System.Drawing.Size(781, 443);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Each initiator node that has been selected, or was loaded with an existing setting,
        /// caches its update-target TreeView in Tag.
        /// </summary>
        private TreeView tvInitiators;
        /// <summary>
        /// Shows clones of the selected initiator's cached tree; node Tags hold AjaxUpdatedControl
        /// objects.
        /// </summary>
        private TreeView tvUpdated;
        /// <summary>
        /// Shows the AjaxUpdatedControl of the selected update node, or nothing.
        /// </summary>
        private PropertyGrid propertyGrid1;
        private Label label1;
        private Label label2;
        private Label label3;
    }
}

/*
 * Edits a RadSocialShare control's CompactButtons collection on a wizard page. Each button becomes
 * a tree node whose Tag holds the button and whose text is its SocialNetType name. The Load
 * handler takes the component as the share and fills the tree. Label edits and property-grid edits
 * keep node text and button type in step, and Save writes the nodes back in tree order.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class CompactButtons : WizardCollectionEditor, IWizardPage
    {
        /// <summary>
        /// Set from Component by Initialize and by the Load handler; Save and FillTreeNodes both
        /// use it.
        /// </summary>
        private RadSocialShare share;
        private System.ComponentModel.IContainer components = null;

        public CompactButtons()
        {
            InitializeComponent();
        }

        public void Save()
        {
            // Clearing and then re-adding makes the collection follow the tree's node order, so
            // moves and removals in the tree carry over.
            share.CompactButtons.Clear();
            foreach (TreeNode node in treeViewItems.Nodes)
            {
                RadSocialButton button = (RadSocialButton)node.Tag;
                share.CompactButtons.Add(button);
            }
        }

        public void Initialize()
        {
            share = (RadSocialShare)Component;
        }

        private void CompactButtons_Load(object sender, EventArgs e)
        {
            share = (RadSocialShare)Component;
            FillTreeNodes();
        }

        private void FillTreeNodes()
        {
            treeViewItems.Nodes.Clear();
            if (share != null)
            {
                foreach (RadSocialButton button in share.CompactButtons)
                {
                    TreeNode tn = new TreeNode(button.SocialNetType.ToString());
                    tn.Tag = button;
                    treeViewItems.Nodes.Add(tn);
                }
            }

        }

        private void treeViewItems_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // A label counts only if it is an exact SocialNetType name and not one of the seven
            // types listed here. For example, "GoogleBookmarks" passes, while "Twitter" is refused
            // even though it is a valid name.
            bool socialNetTypeLabel =  Array.IndexOf(Enum.GetNames(typeof(SocialNetType)), e.Label) >= 0 
                && e.Label != SocialNetType.FacebookLike.ToString() 
                && e.Label != SocialNetType.FacebookSend.ToString() 
                && e.Label != SocialNetType.FacebookShare.ToString() 
                && e.Label != SocialNetType.FacebookRecommend.ToString() 
                && e.Label != SocialNetType.Twitter.ToString()
                && e.Label != SocialNetType.GooglePlusOne.ToString()
                && e.Label != SocialNetType.LinkedInButton.ToString();
            // A null or empty label, or a name refused above, cancels the edit, so the node keeps
            // its old text.
            if (e.Label != string.Empty && e.Label != null && socialNetTypeLabel)
            {
                ((RadSocialButton)e.Node.Tag).SocialNetType = (SocialNetType)Enum.Parse(typeof(SocialNetType), e.Label);
                e.Node.Text = e.Label;
                propertyGrid.SelectedObject = (RadSocialButton)e.Node.Tag;
                propertyGrid.Update();
            }
            else
            {
                e.CancelEdit = true;
            }
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
            // The grid row is matched by its label text, and the new type name is written to the
            // currently selected node.
            if (e.ChangedItem.Label == "SocialNetType")
            {
                treeViewItems.SelectedNode.Text = e.ChangedItem.Value.ToString();
            }
        }

        protected override TreeNode CreateNewTreeNode()
        {
            TreeNode tn = new TreeNode();
            RadSocialButton b = new RadSocialButton();
            // New buttons start as GoogleBookmarks, and the node text is set to the same enum
            // name.
            b.SocialNetType = SocialNetType.GoogleBookmarks;
            tn.Text = "GoogleBookmarks";
            tn.Tag = b;
            tn.EndEdit(false);

            return tn;
        }

        protected override void Dispose(bool disposing)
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
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.Control;
            this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            // 
            // treeViewItems
            // 
            this.treeViewItems.BackColor = System.Drawing.SystemColors.Control;
            this.treeViewItems.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeViewItems.LineColor = System.Drawing.Color.Black;
            this.treeViewItems.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewItems_AfterLabelEdit);
            // 
            // addButton
            // 
            this.addButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // removeButton
            // 
            this.removeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // moveUpButton
            // 
            this.moveUpButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // moveDownButton
            // 
            this.moveDownButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // CompactButtons
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "CompactButtons";
            this.Load += new System.EventHandler(this.CompactButtons_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}

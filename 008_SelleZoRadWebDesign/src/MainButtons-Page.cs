/*
 * Edits the main buttons of a RadSocialShare as a wizard page. On load, each button in the
 * control's MainButtons collection becomes a top-level tree node; the node's Tag is the button
 * object and its text is the button's SocialNetType. Selecting a node shows its Tag in the
 * property grid, where edits change that object directly. The add buttons append new objects,
 * label edits swap a node's object for a fresh one, and the move and remove buttons reorder the
 * tree. Save rebuilds MainButtons from the tree, and it needs share set by Initialize or Load
 * first.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public partial class MainButtons : WizardPage, IWizardPage
    {
        public MainButtons()
        {
            InitializeComponent();
        }

        #region IWizardPage Members

        /// <summary>
        /// Rewrites MainButtons in tree order. The collection is cleared first, so an empty tree
        /// leaves it empty. Only top-level nodes are read, so a node moved under another node by
        /// the move buttons is not written. The Tag objects themselves are added, so edits made in
        /// the property grid are kept.
        /// </summary>
        public void Save()
        {
            share.MainButtons.Clear();
            if (treeViewItems.Nodes.Count > 0)
            {
                foreach (TreeNode TR in treeViewItems.Nodes)
                {
                    RadSocialButtonBase type = (RadSocialButtonBase)TR.Tag;

                    // Each case adds the same object, so the switch only checks the Tag's runtime
                    // type against its SocialNetType; a Tag that doesn't match its case's cast
                    // throws InvalidCastException.
                    switch (type.SocialNetType)
                    {
                        case SocialNetType.FacebookLike:
                        case SocialNetType.FacebookSend:
                        case SocialNetType.FacebookShare:
                        case SocialNetType.FacebookRecommend:
                            share.MainButtons.Add((RadFacebookButton)type);
                            break;
                        case SocialNetType.Twitter:
                            share.MainButtons.Add((RadTwitterButton)type);
                            break;
                        case SocialNetType.GooglePlusOne:
                            share.MainButtons.Add((RadGoogleButton)type);
                            break;
                        case SocialNetType.CompactButton:
                            share.MainButtons.Add((RadCompactButton)type);
                            break;
                        case SocialNetType.LinkedInShare:
                            share.MainButtons.Add((RadLinkedInButton)type);
                            break;
                        default:
                            share.MainButtons.Add((RadSocialButton)type);
                            break;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets share for Save; Load sets it again from the same Component.
        /// </summary>
        public void Initialize()
        {
            share = (UI.RadSocialShare)Component;
        }


        private void MainButtons_Load(object sender, EventArgs e)
        {
            share = (UI.RadSocialShare)Component;
            // Rebuilds the tree from the control's current buttons and discards any nodes already
            // present.
            FillTreeNodes(share.MainButtons);
        }

        private void treeViewItems_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // A label counts only if it exactly matches a SocialNetType member name. Array.IndexOf
            // returns -1 for a null label, so the null check can run after this line.
            bool IsValidSocialNetType = Array.IndexOf(Enum.GetNames(typeof(SocialNetType)), e.Label) >= 0;
            // Label is null when the edit is cancelled. That case, an empty label and any unknown
            // name all cancel the edit, which keeps the old text and Tag.
            if (e.Label != string.Empty && e.Label != null && IsValidSocialNetType)
            {
                // A valid name replaces the node's Tag with a new default object of the matching
                // class, so property values set on the old object are dropped. Facebook names pass
                // the label on to be parsed as a FacebookNetType. The Twitter, Google, compact and
                // LinkedIn cases pass an empty string, so no type is set. Any other name becomes
                // the SocialNetType of a plain RadSocialButton.
                switch (e.Label)
                {
                    case "FacebookLike":
                    case "FacebookSend":
                    case "FacebookShare":
                    case "FacebookRecommend":
                        ParseLabel<RadFacebookButton>(e.Label, e.Node);
                        break;
                    case "Twitter":
                        ParseLabel<RadTwitterButton>(string.Empty, e.Node);
                        break;
                    case "GooglePlusOne":
                        ParseLabel<RadGoogleButton>(string.Empty, e.Node);
                        break;
                    case "CompactButton":
                        ParseLabel<RadCompactButton>(string.Empty, e.Node);
                        break;
                    case "LinkedInShare":
                        ParseLabel<RadLinkedInButton>(string.Empty, e.Node);
                        break;
                    default:
                        ParseLabel<RadSocialButton>(e.Label, e.Node);
                        break;
                }
            }
            else
            {
                e.CancelEdit = true;
            }
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Keeps the selected node's text in step with the type shown in the grid: a change to
            // SocialNetType, or to ButtonType on a Facebook button, writes the new value's name as
            // the node text.
            if (e.ChangedItem.Label == "SocialNetType" || e.ChangedItem.Label == "ButtonType")
            {
                treeViewItems.SelectedNode.Text = e.ChangedItem.Value.ToString();
            }
        }

        /// <summary>
        /// Creates one top-level node per button, in collection order; the node text is the
        /// SocialNetType name and the Tag is the button object itself.
        /// </summary>
        private void FillTreeNodes(UI.SocialShare.GenericSocialButtonsCollection<RadSocialButtonBase> mainButtons)
        {
            treeViewItems.Nodes.Clear();

            foreach (RadSocialButtonBase RSB in mainButtons)
            {
                TreeNode n = new TreeNode();
                n.Text = RSB.SocialNetType.ToString();

                // Each case assigns the same reference; the casts only check the runtime type and
                // throw InvalidCastException if a button's class doesn't match its SocialNetType.
                switch(RSB.SocialNetType)
                {
                    case SocialNetType.FacebookLike:
                    case SocialNetType.FacebookSend:
                    case SocialNetType.FacebookShare:
                    case SocialNetType.FacebookRecommend:
                        n.Tag = (RadFacebookButton)RSB;
                        break;
                    case SocialNetType.Twitter:
                        n.Tag = (RadTwitterButton)RSB;
                        break;
                    case SocialNetType.GooglePlusOne:
                        n.Tag = (RadGoogleButton)RSB;
                        break;
                    case SocialNetType.CompactButton:
                        n.Tag = (RadCompactButton)RSB;
                        break;
                    case SocialNetType.LinkedInShare:
                        n.Tag = (RadLinkedInButton)RSB;
                        break;
                    default:
                        n.Tag = (RadSocialButton)RSB;
                        break;
                }

                treeViewItems.Nodes.Add(n);
            }
        }

        /// <summary>
        /// Builds a new T for a node, sets its type from the text, and shows it in the grid. The
        /// first cast goes through object because C# has no direct conversion from T to a derived
        /// class.
        /// </summary>
        protected void ParseLabel<T>(string type, TreeNode node) where T : RadSocialButtonBase, new()
        {
            T t = new T();

            // The branch is chosen by the class's short name. For Facebook buttons the text sets
            // ButtonType through Enum.Parse, which throws ArgumentException for a name
            // FacebookNetType lacks. Other classes get a SocialNetType only when the text is
            // non-empty.
            if (typeof(T).Name == "RadFacebookButton")
            {
                ((RadFacebookButton)(object)t).ButtonType = (FacebookNetType)Enum.Parse(typeof(FacebookNetType), type);
            }
            else if (type != string.Empty)
            {
                ((RadSocialButtonBase)(object)t).SocialNetType = (SocialNetType)Enum.Parse(typeof(SocialNetType), type);
            }

            // Save finds this object through Tag. The grid is pointed at it here because a label
            // edit doesn't fire AfterSelect.
            node.Tag = t;
            propertyGrid.SelectedObject = t;

            propertyGrid.Update();
        }

        /// <summary>
        /// Each add handler appends a top-level node holding a new default object, then selects it,
        /// which fires AfterSelect and shows the object in the grid. The node text is set by the
        /// handler, not read from the object.
        /// </summary>
        private void addSocialBtn_Click(object sender, EventArgs e)
        {
            TreeNode newNode = new TreeNode();
            RadSocialButton RSB = new RadSocialButton();
            newNode.Text = "GoogleBookmarks";
            newNode.Tag = RSB;
            treeViewItems.Nodes.Add(newNode);
            treeViewItems.SelectedNode = newNode;
            // Gives focus back to the tree, since the click moved it to the button.
            treeViewItems.Select();
        }
        
        private void treeViewItems_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The grid edits the node's Tag in place, and that is the object Save later writes.
            propertyGrid.SelectedObject = e.Node.Tag;

            propertyGrid.Update();
        }

        private void addFBBtn_Click(object sender, EventArgs e)
        {
            TreeNode newNode = new TreeNode();
            RadFacebookButton RSB = new RadFacebookButton();
            newNode.Text = "FacebookLike";
            newNode.Tag = RSB;
            treeViewItems.Nodes.Add(newNode);
            treeViewItems.SelectedNode = newNode;
            treeViewItems.Select();
        }

        private void addTwitterBtn_Click(object sender, EventArgs e)
        {
            TreeNode newNode = new TreeNode();
            RadTwitterButton RSB = new RadTwitterButton();
            newNode.Text = "Twitter";
            newNode.Tag = RSB;
            treeViewItems.Nodes.Add(newNode);
            treeViewItems.SelectedNode = newNode;
            treeViewItems.Select();
        }

        private void addGoogleBtn_Click(object sender, EventArgs e)
        {
            TreeNode newNode = new TreeNode();
            RadGoogleButton RSB = new RadGoogleButton();
            newNode.Text = "GooglePlusOne";
            newNode.Tag = RSB;
            treeViewItems.Nodes.Add(newNode);
            treeViewItems.SelectedNode = newNode;
            treeViewItems.Select();
        }

        private void addCompactBtn_Click(object sender, EventArgs e)
        {
            TreeNode newNode = new TreeNode();
            RadCompactButton RSB = new RadCompactButton();
            newNode.Text = "CompactButton";
            newNode.Tag = RSB;
            treeViewItems.Nodes.Add(newNode);
            treeViewItems.SelectedNode = newNode;
            treeViewItems.Select();
        }

        /// <summary>
        /// Moves the selected node one place up among its siblings. A first child instead becomes
        /// the last child of its parent's previous sibling, and the first top-level node stays put.
        /// </summary>
        private void moveUpButton_Click(object sender, EventArgs e)
        {
            TreeNode node = treeViewItems.SelectedNode;

            if (null != node)
            {
                TreeNode prevnode = node.PrevNode;
                // No previous node? try to move it as child  of parent.preNode
                TreeNodeCollection insertnodes = treeViewItems.Nodes;
                // The sibling collection is captured before Remove, which detaches the node from
                // its parent.
                if (null != node.Parent)
                {
                    insertnodes = node.Parent.Nodes;
                }
                if(null != prevnode)
                {
                    node.Remove();
                    // After Remove, the previous sibling keeps its index, so inserting there puts
                    // the node just before it. For example, with A at 0 and B at 1, moving B
                    // removes it and inserts it at 0, giving B, A.
                    insertnodes.Insert(prevnode.Index, node);
                    treeViewItems.SelectedNode = node;
                }
                else
                {
                    if (null != node.Parent)
                    {
                        TreeNode prevnodetoParent = node.Parent.PrevNode;
                        if (null != prevnodetoParent)
                        {
                            node.Remove();
                            prevnodetoParent.Nodes.Add(node);
                            treeViewItems.SelectedNode = node;
                        }
                    }
                }
            }
            treeViewItems.Select();
        }

        /// <summary>
        /// Moves the selected node one place down among its siblings. A last child instead goes
        /// into the first slot of its parent's next sibling, and the last top-level node stays put.
        /// </summary>
        private void moveDownButton_Click(object sender, EventArgs e)
        {
            TreeNode node = treeViewItems.SelectedNode;
            if (null != node)
            {
                TreeNode nextnode = node.NextNode;
                TreeNodeCollection insertnodes = treeViewItems.Nodes;
                if (null != node.Parent)
                {
                    insertnodes = node.Parent.Nodes;
                }
                if(null != nextnode)
                {
                    node.Remove();
                    // The next sibling's index is read after Remove, when it has dropped by one,
                    // so adding one places the node after it. For example, with A, B, C, moving A
                    // leaves B at 0, and inserting at 1 gives B, A, C.
                    insertnodes.Insert(nextnode.Index + 1, node);
                    treeViewItems.SelectedNode = node;
                }
                else
                {
                    // Try to move as first child into the next node of the parent node
                    if (null != node.Parent)
                    {
                        TreeNode nextnodetoparent = node.Parent.NextNode;
                        if (null != nextnodetoparent)
                        {
                            node.Remove();
                            nextnodetoparent.Nodes.Insert(0, node);
                            treeViewItems.SelectedNode = node;
                        }
                    }
                }
            }
            treeViewItems.Select();
        }

        /// <summary>
        /// Removes the selected node along with any children; the object leaves MainButtons only
        /// when Save runs.
        /// </summary>
        private void removeButton_Click(object sender, EventArgs e)
        {
            TreeNode node = treeViewItems.SelectedNode;

            if (null == node) return;
            
            node.Remove();
            // With no nodes left, the grid would still show the removed object, so it is cleared.
            if (treeViewItems.Nodes.Count == 0)
            {
                propertyGrid.SelectedObject = null;
                propertyGrid.Update();
            }

            treeViewItems.Select();
        }

        private void addLinkedInButton_Click(object sender, EventArgs e)
        {
            TreeNode newNode = new TreeNode();
            RadLinkedInButton RSB = new RadLinkedInButton();
            newNode.Text = "LinkedInShare";
            newNode.Tag = RSB;
            treeViewItems.Nodes.Add(newNode);
            treeViewItems.SelectedNode = newNode;
            treeViewItems.Select();
        }
    }
}

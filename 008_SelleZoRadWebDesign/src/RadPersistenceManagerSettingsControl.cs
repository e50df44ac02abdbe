/*
 * Lets the user pick, from a tree of check boxes, which controls a persistence manager or proxy
 * saves, and writes those picks back into its PersistenceSettings. EditProperties records the
 * edited control and fills the tree from the controls in its naming container, pre-checking those
 * already in the settings. Save, or checking the root node, empties the settings and rebuilds them
 * from the checked nodes, so the tree alone decides the new list. EditProperties must run before
 * Save, because it sets the manager or proxy that Save writes to.
 */
#region

using System;

using System.Windows.Forms;


using SelleZo.Rad.Web.UI;

using System.Web.UI;
using System.Web.UI.Design;

using System.Windows.Forms.Design;

using Control = System.Web.UI.Control;
#endregion

namespace SelleZo.Rad.Web.Design
{
    public partial class RadPersistenceManagerSettingsControl : RadPersistenceManagerWizardControl
    {
        /// <summary>
        /// Root node text; ParseRecursive and the AfterCheck handler recognise the root by
        /// comparing with this string.
        /// </summary>
        private static readonly string FirstNode = "Supported Controls:";
        
        /// <summary>
        /// Within one EditProperties call, at most one of _manager and _proxy is set; wherever the
        /// code checks both, the manager is used first.
        /// </summary>
        private Control _editedControl;
        private RadPersistenceManager _manager;
        private RadPersistenceManagerProxy _proxy;
        public RadPersistenceManagerSettingsControl()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If the control is neither a manager nor a proxy, this call sets no typed reference, so
        /// no settings are read here.
        /// </summary>
        public void EditProperties(Control control)
        {
            _editedControl = control;
            if (control is RadPersistenceManager)
            {
                _manager = (RadPersistenceManager)control;
            }

            if (control is RadPersistenceManagerProxy)
            {
                _proxy = (RadPersistenceManagerProxy)control;
            }

            PopulateTreeview(tvPersistedControls);
        }

        /// <summary>
        /// The walk starts at the edited control's naming container, so the list offers the
        /// controls that sit beside it.
        /// </summary>
        private void PopulateTreeview(TreeView tv)
        {
            TreeNode firstNode = new TreeNode(FirstNode);

            tv.Nodes.Clear();
            tv.Nodes.Add(firstNode);
            PopulateTreeViewRecursively(_editedControl.NamingContainer, firstNode);
            tv.ExpandAll();
        }

        /// <summary>
        /// Every recursive call passes the same node, so controls found at any depth become direct
        /// children of the root. The tree is therefore two levels deep, which ParseRecursive and
        /// the AfterCheck handler rely on.
        /// </summary>
        private void PopulateTreeViewRecursively(Control parent, TreeNode node)
        {
            foreach (Control child in parent.Controls)
            {
                // Content controls, proxies and controls without a non-blank ID are skipped
                // together with everything inside them, since a setting is keyed by ID.
                if (child is System.Web.UI.WebControls.Content || child is RadPersistenceManagerProxy || child.ID == null || string.IsNullOrEmpty(child.ID.Trim()))
                    continue;
                if (GetIsSupportedControl(child))
                {
                    TreeNode childNode = new TreeNode();
                    childNode.Text = child.ID;

                    node.Nodes.Add(childNode);

                    // Pre-checks controls already present in the settings.
                    if (node.TreeView == tvPersistedControls && IsSelected(child.ID))
                    {
                        childNode.Checked = true;
                        childNode.TreeView.SelectedNode = childNode;
                        GetSetting(childNode.Text);
                    }

                    // Only these Rad container types are searched further; other supported
                    // controls are not entered.
                    if (GetIsSupportedContainerControl(child))
                        PopulateTreeViewRecursively(child, node);

                }
                else if (!(child is INamingContainer))
                {
                    // Plain controls that are not naming containers are searched through, e.g. a
                    // Panel holding a RadGrid. An unsupported naming container is not entered.
                    PopulateTreeViewRecursively(child, node);
                }
            }
        }

        private bool GetIsSupportedContainerControl(Control control)
        {
            return (control is RadPane)
                || (control is RadPageView)
                || (control is RadSlidingPane)
                || (control is RadSlidingZone);
        }

        /// <summary>
        /// A control appears in the tree only if it is one of these types.
        /// </summary>
        private bool GetIsSupportedControl(Control control)
        {
            return (control is RadTreeView)
                || (control is RadButton)
                || (control is RadSlider)
                || (control is RadPane)
                || (control is RadSlidingPane)
                || (control is RadSlidingZone)
                || (control is RadDock)
                || (control is RadColorPicker)
                || (control is RadComboBox)
                || (control is RadDropDownList)
                || (control is RadListBox)
                || (control is RadMenu)
                || (control is RadOrgChart)
                || (control is RadPanelBar)
                || (control is RadScheduler)
                || (control is RadTabStrip)
                || (control is RadGrid)
                || (control is RadCalendar)
                || (control is RadListView)
                || (control is RadSkinManager)
                || (control is RadDataPager)
                || (control is RadTreeList)
                || (control is RadToolBar)
                || (control is RadRibbonBar)
                || (control is RadFilter)
                || (control is RadPivotGrid);
        }

        /// <summary>
        /// Case-sensitive ID match against the manager's settings, or against the proxy's if there
        /// is no manager. Returns false when neither is set.
        /// </summary>
        private bool IsSelected(string controlID)
        {
            if (_manager != null)
            {
                foreach (PersistenceSetting setting in this._manager.PersistenceSettings)
                {
                    if (controlID.Equals(setting.ControlID))
                        return true;
                }
            }
            else if (_proxy != null)
            {
                foreach (PersistenceSetting setting in this._proxy.PersistenceSettings)
                {
                    if (controlID.Equals(setting.ControlID))
                        return true;
                }
            }

            return false;
        }

        private PersistenceSetting GetSetting(string controlID)
        {
            if (_manager != null)
            {
                foreach (PersistenceSetting setting in this._manager.PersistenceSettings)
                {
                    if (setting.ControlID == controlID)
                        return setting;
                }
            }
            else if (_proxy != null)
            {
                foreach (PersistenceSetting setting in this._proxy.PersistenceSettings)
                {
                    if (setting.ControlID == controlID)
                        return setting;
                }
            }

            return null;
        }

        #region IWizardPage Members
        public override void Save()
        {
            GetControls();
            base.Save();
        }
        

        #endregion

        /// <summary>
        /// The target collection is emptied first, so unchecked nodes drop out. Then one setting is
        /// added for each checked node under the root.
        /// </summary>
        public void GetControls()
        {
            if (_manager != null)
            {
                _manager.PersistenceSettings.Clear();
            }
            else if (_proxy != null)
            {
                _proxy.PersistenceSettings.Clear();
            }

            foreach (TreeNode node in tvPersistedControls.Nodes)
            {
                if (_manager != null)
                {
                    ParseRecursive(node, _manager.PersistenceSettings);
                }
                else if (_proxy != null)
                {
                    ParseRecursive(node, _proxy.PersistenceSettings);
                }
            }
        }

        /// <summary>
        /// A checked node other than the root yields a new setting that holds only its ID. The
        /// root, checked or not, falls through to its children.
        /// </summary>
        private void ParseRecursive(TreeNode node, SelleZo.Rad.Web.UI.PersistenceFramework.PersistenceSettingsCollection settings)
        {
            if (node.Checked && !node.Text.Equals(FirstNode))
            {
                PersistenceSetting persistenceSetting = new PersistenceSetting();
                persistenceSetting.ControlID = node.Text;

                settings.Add(persistenceSetting);
            }
            else
            {
                foreach (TreeNode childNode in node.Nodes)
                {
                    ParseRecursive(childNode, settings);
                }
            }
        }

        /// <summary>
        /// Toggling the root copies its state to every child and saves at once. Toggling a single
        /// control only changes the tree until Save runs. Setting Checked on a child raises
        /// AfterCheck again, but a child's text does not match the root text, so nothing more
        /// happens.
        /// </summary>
        private void tvPersistedControls_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Text.Equals(FirstNode))
            {
                foreach (TreeNode childNode in e.Node.Nodes)
                {
                    childNode.Checked = e.Node.Checked;
                }
                Save();
            }
        }
    }
}

/*
 * Defines the three permission levels and the tree-view context menu that carries its node GUID or
 * node value and its permission level. All three are kept in ViewState, so they persist across
 * postbacks.
 */
using System;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Studio.Administration
{
    /// <summary>
    /// The builders compare these values as bytes, so the order matters: a higher number means more
    /// items pass the filter.
    /// </summary>
    [Serializable]
    internal enum MenuPermissions : byte
    {
        LimitedAccess = 0,
        Contribute = 1,
        FullControl = 2
    }

    internal partial class AdministrationTreeViewContextMenu : RadTreeViewContextMenu
    {
        #region Construct
        public AdministrationTreeViewContextMenu() { }

        public AdministrationTreeViewContextMenu(string id, Guid treeNodeType)
        {
            this.ID = id;
            this.TreeNodeType = treeNodeType;
        }

        public AdministrationTreeViewContextMenu(string id, string treeNodeValue)
        {
            this.ID = id;
            this.TreeNodeValue = treeNodeValue;
        }
        #endregion

        #region Overrides
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Set on every load so each menu routes item clicks to the same client-side handler.
            OnClientItemClicking = "onClientContextMenuItemClicking";
        }
        #endregion

        #region Properties
        public Guid TreeNodeType
        {
            get { return this.ViewState.Get<Guid>("TreeNodeType"); }
            private set { this.ViewState.Set<Guid>("TreeNodeType", value); }
        }

        public string TreeNodeValue
        {
            get { return this.ViewState.Get<string>("TreeNodeValue"); }
            private set { this.ViewState.Set<string>("TreeNodeValue", value); }
        }

        public MenuPermissions Permission
        {
            // A menu whose permission was never set reads as FullControl.
            get { return this.ViewState.Get<MenuPermissions>("Permission", MenuPermissions.FullControl); }
            set { this.ViewState.Set<MenuPermissions>("Permission", value); }
        }
        #endregion
    }
}

/*
 * Dashboard context menu that stores an item type GUID or an item value and a permission level in
 * ViewState, so they persist across postbacks. The dashboard builder creates it only through the
 * GUID constructor.
 */
using System;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Studio.Administration
{
    internal class ListDashboardViewContextMenu : RadContextMenu
    {
        #region Construct
        public ListDashboardViewContextMenu() { }

        public ListDashboardViewContextMenu(string id, Guid itemTypeId)
        {
            this.ID = id;
            this.ItemTypeId = itemTypeId;
        }

        public ListDashboardViewContextMenu(string id, string itemValue)
        {
            this.ID = id;
            this.ItemValue = itemValue;
        }
        #endregion

        #region Overrides
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Set on every load so item clicks go to the shared client-side handler.
            OnClientItemClicking = "onClientContextMenuItemClicking";
        }
        #endregion

        #region Properties
        public Guid ItemTypeId
        {
            get { return this.ViewState.Get<Guid>("ItemTypeId"); }
            private set { this.ViewState.Set<Guid>("ItemTypeId", value); }
        }

        public string ItemValue
        {
            get { return this.ViewState.Get<string>("ItemValue"); }
            private set { this.ViewState.Set<string>("ItemValue", value); }
        }

        public MenuPermissions Permission
        {
            // Reads as FullControl until a permission is assigned.
            get { return this.ViewState.Get<MenuPermissions>("Permission", MenuPermissions.FullControl); }
            set { this.ViewState.Set<MenuPermissions>("Permission", value); }
        }
        #endregion

    }
}

/*
 * A list-style context menu that keeps its selection keys and permission level in ViewState, so
 * they survive postbacks. The constructors that take an id set either ItemTypeId or ItemValue. The
 * generic builder uses the parameterless constructor and fills NodeTypeId and NodeValue. The two
 * pairs use separate ViewState keys, so setting one pair does not change the other. On load it
 * names a client-side handler for item clicks.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Utility;
using System;

namespace SelleZo.Sequence.Design.Web.UI
{
    class AdministrationListContextMenu : RadContextMenu, IAdministrationContextMenu
    {
        #region Constructors

        /// <summary>
        /// Needed by the new() constraint of AdministrationContextMenuBuilder&lt;T&gt;.
        /// </summary>
        public AdministrationListContextMenu() 
        {
        }

        public AdministrationListContextMenu(string id, Guid itemTypeId)
        {
            ID = id;
            ItemTypeId = itemTypeId;
        }

        public AdministrationListContextMenu(string id, string itemValue)
        {
            ID = id;
            ItemValue = itemValue;
        }
        #endregion

        #region Overrides

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Assigned on every load after the base handler runs, so the client handler name is
            // set for every request, postbacks included.
            OnClientItemClicking = "onClientContextMenuItemClicking";
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets its proper menu is selected base on the type.
        /// </summary>        
        public Guid ItemTypeId
        {
            get 
            {
                return ViewState.Get<Guid>("ItemTypeId");
            }
            // Private, so only the constructors can set the item type.
            private set 
            {
                ViewState.Set("ItemTypeId", value); 
            }
        }

        /// <summary>
        /// Gets or sets its proper menu is selected based on a specific value.
        /// </summary>        
        public String ItemValue
        {
            get 
            {
                return ViewState.Get<String>("ItemValue");
            }
            private set 
            {
                ViewState.Set("ItemValue", value);
            }
        }

        /// <summary>
        /// Gets or sets the permissions the current control allows to display.
        /// </summary>        
        public Security.MenuPermissions Permission
        {
            get 
            {
                // LimitedAccess is passed as the fallback for when no permission has been stored.
                return ViewState.Get<Security.MenuPermissions>("Permission", Security.MenuPermissions.LimitedAccess);
            }
            set 
            {
                ViewState.Set("Permission", value);
            }
        }

        public Guid NodeTypeId
        {
            get { return ViewState.Get<Guid>("NodeTypeId"); }
            set { ViewState.Set("NodeTypeId", value); }
        }

        public String NodeValue
        {
            get { return ViewState.Get<String>("NodeValue"); }
            set { ViewState.Set("NodeValue", value); }
        }

        public String RequiredAction
        {
            get { return ViewState.Get<String>("RequiredAction"); }
            set { ViewState.Set("RequiredAction", value); }
        }

        #endregion
    }
}

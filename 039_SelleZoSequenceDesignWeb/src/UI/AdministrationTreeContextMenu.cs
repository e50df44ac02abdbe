/*
 * Tree-view variant of the administration context menu, storing node type, node value and required
 * action in ViewState so they persist across postbacks.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Utility;
using System;

namespace SelleZo.Sequence.Design.Web.UI
{
    class AdministrationTreeContextMenu : RadTreeViewContextMenu, IAdministrationContextMenu
    {
        #region Constructors

        /// <summary>
        /// Needed by the new() constraint of AdministrationContextMenuBuilder&lt;T&gt;; the builder
        /// then fills NodeTypeId and NodeValue through the public setters.
        /// </summary>
        public AdministrationTreeContextMenu()
        {
        }

        /// <summary>
        /// Unlike the list menu, these constructors write the same NodeTypeId and NodeValue
        /// properties that the builder fills.
        /// </summary>
        public AdministrationTreeContextMenu(string id, Guid nodeTypeId)
        {
            ID = id;
            NodeTypeId = nodeTypeId;
        }

        public AdministrationTreeContextMenu(string id, string nodeValue)
        {
            ID = id;
            NodeValue = nodeValue;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets its proper menu is selected base on the type.
        /// </summary>        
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

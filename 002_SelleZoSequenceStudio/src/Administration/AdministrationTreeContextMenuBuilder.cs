/*
 * Builds the administration tree's context menus from the shared menu XML, making one menu for
 * each Menu element at each permission level. A menu is keyed to its node by a NodeTypeId GUID or,
 * failing that, a NodeValue string. It receives only the items its level allows, skipping any item
 * with a ViewType attribute. BuildContextMenus fills the list that GetContextMenus returns, and
 * each call appends to that list without clearing it.
 */
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Utility;
using System.Xml.Linq;
using SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Administration {
    internal class AdministrationTreeContextMenuBuilder : ContextMenuBuilder<RadTreeViewContextMenu> {
        #region Fields
        private List<RadTreeViewContextMenu> contextMenus = new List<RadTreeViewContextMenu>();
        #endregion

        #region Construct
        internal AdministrationTreeContextMenuBuilder(IWorkflowEngine engine) : base(engine) {
        }

        internal override void BuildContextMenus() {
            var menus = ContextMenusXml.Element("Menus").Elements("Menu");
            foreach (var menu in menus) {
                foreach (MenuPermissions perm in Enum.GetValues(typeof(MenuPermissions))) {
                    AdministrationTreeViewContextMenu adminTreeContextMenu = null;
                    // The numeric permission is appended so the menus for one Menu element get
                    // distinct IDs; for example, Id "Root" at FullControl (2) becomes "Root2".
                    string id = menu.Attribute("Id").Value + ((byte)perm).ToString();
                    Guid treeNodeType;
                    // A parsable NodeTypeId wins over NodeValue; when neither is usable, no menu
                    // is created for this permission level.
                    if (menu.Attribute("NodeTypeId") != null && GuidUtil.TryParse(menu.Attribute("NodeTypeId").Value, out treeNodeType)) {
                        adminTreeContextMenu = new AdministrationTreeViewContextMenu(id, treeNodeType);
                    }
                    else if (menu.Attribute("NodeValue") != null) {
                        adminTreeContextMenu = new AdministrationTreeViewContextMenu(id, menu.Attribute("NodeValue").Value);
                    }

                    if (!(adminTreeContextMenu is null)) {
                        adminTreeContextMenu.Permission = perm;
                        // An item without a Permission attribute counts as 0, so it shows at every
                        // level; an item with Permission="1" shows in the Contribute and
                        // FullControl menus but not LimitedAccess. byte.Parse throws on a
                        // non-numeric value, and a missing Value or Text attribute throws when the
                        // query is enumerated.
                        var items = menu.Elements("Item").Where(i => (byte)perm >= ((i.Attribute("Permission") != null) ? byte.Parse(i.Attribute("Permission").Value) : 0)).Where(t => t.Attribute("ViewType") == null).Select(item => new { Value = item.Attribute("Value").Value, Text = item.Attribute("Text").Value });
                        foreach (var item in items) {
                            RadMenuItem radMenuItem = new RadMenuItem();
                            // Text is first treated as a resource key, falling back to the literal
                            // Text when the resource manager returns null.
                            radMenuItem.Text = RsMenuItems.ResourceManager.GetString(item.Text) ?? item.Text;
                            radMenuItem.Value = item.Value;
                            adminTreeContextMenu.Items.Add(radMenuItem);
                        }
                        contextMenus.Add(adminTreeContextMenu);
                    }
                }
            }
        }

        internal override List<RadTreeViewContextMenu> GetContextMenus() {
            return contextMenus;
        }
        #endregion
    }
}

/*
 * Builds the organization tree's context menus from the shared menu XML. It uses only the Menu
 * elements whose Id is RootNodeContextMenu or NodeContextMenu. Each one becomes a single menu with
 * every listed item, with no permission filtering or ID suffix. The results accumulate in the list
 * that GetContextMenus returns.
 */
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using SelleZo.Rad.Web.UI;
using System.Xml.Linq;
using SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Administration {
    internal class OrganizationTreeMenuBuilder : ContextMenuBuilder<RadTreeViewContextMenu> {
        #region Fields
        private List<RadTreeViewContextMenu> contextMenus = new List<RadTreeViewContextMenu>();
        #endregion

        #region Construct
        internal OrganizationTreeMenuBuilder(IWorkflowEngine engine) : base(engine) {
        }

        internal override void BuildContextMenus() {
            var menus = ContextMenusXml.Element("Menus").Elements("Menu");
            foreach (var menu in menus) {
                var id = menu.Attribute("Id").Value;
                // Every other Menu element in the shared XML is skipped, and a missing Id
                // attribute throws here.
                if (id == "RootNodeContextMenu" || id == "NodeContextMenu") {
                    RadTreeViewContextMenu organizationTreeContextMenu = 
                        new RadTreeViewContextMenu() {ID = id};
                    var items = menu.Elements("Item");
                    
                        foreach (var item in items) {
                            // Both Value and Text attributes are required; a missing one throws a
                            // NullReferenceException.
                            string value = item.Attribute("Value").Value;
                            string text = item.Attribute("Text").Value;
                            RadMenuItem organizationMenuItem = new RadMenuItem();
                            // Text is tried as a resource key before the literal is used.
                            organizationMenuItem.Text = RsMenuItems.ResourceManager.GetString(text) ?? text;
                            organizationMenuItem.Value = value;
                            organizationTreeContextMenu.Items.Add(organizationMenuItem);
                        }
                        
                    contextMenus.Add(organizationTreeContextMenu);
                }
            }
        }

        internal override List<RadTreeViewContextMenu> GetContextMenus() {
            return contextMenus;
        }
        #endregion
    }
}

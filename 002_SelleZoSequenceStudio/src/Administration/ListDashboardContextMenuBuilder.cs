/*
 * Builds list dashboard context menus from the shared menu XML, using only the Menu elements whose
 * NodeTypeId matches one of three node type IDs. Each matching menu is built once per permission
 * level, with the items that level allows. Unlike the tree builder, it does not skip items that
 * have a ViewType attribute. Each menu is kept only when the current user's role permits its
 * level, and repeated builds append to the same list.
 */
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Administration
{
    internal class ListDashboardContextMenuBuilder : ContextMenuBuilder<RadContextMenu>
    {
        #region Fields
        private List<RadContextMenu> contextMenus = new List<RadContextMenu>();
        #endregion

        #region Construct
        internal ListDashboardContextMenuBuilder(IWorkflowEngine engine)
            : base(engine)
        {
        }

        internal override void BuildContextMenus()
        {
            IEnumerable<XElement> menus = ContextMenusXml.Element("Menus").Elements("Menu");
            foreach (XElement menu in menus)
            {
                Guid treeNodeType;
                // Menus keyed only by NodeValue, or with a GUID that does not parse, are ignored
                // here.
                if (menu.Attribute("NodeTypeId") != null && GuidUtil.TryParse(menu.Attribute("NodeTypeId").Value, out treeNodeType))
                {
                    // Only these three node type IDs get dashboard menus.
                    if (treeNodeType == Cm.WorkspaceNodeTypeId || treeNodeType == Cm.CategoryNodeTypeId || treeNodeType == Cm.SolutionNodeTypeId)
                    {
                        foreach (MenuPermissions perm in Enum.GetValues(typeof(MenuPermissions)))
                        {
                            ListDashboardViewContextMenu listDashboardContextMenu = null;
                            // The permission byte is appended so each level gets its own ID, for
                            // example "Solution" at LimitedAccess becomes "Solution0".
                            string id = menu.Attribute("Id").Value + ((byte)perm).ToString();
                            listDashboardContextMenu = new ListDashboardViewContextMenu(id, treeNodeType);
                            if (!(listDashboardContextMenu is null))
                            {
                                listDashboardContextMenu.Permission = perm;
                                // An item without a Permission attribute defaults to 0 and appears
                                // at every level; byte.Parse throws on a non-numeric value.
                                var items = menu.Elements("Item").Where(i => (byte)perm >= ((i.Attribute("Permission") != null) ? byte.Parse(i.Attribute("Permission").Value) : 0)).Select(item => new { Value = item.Attribute("Value").Value, Text = item.Attribute("Text").Value });
                                foreach (var item in items)
                                {
                                    RadMenuItem radMenuItem = new RadMenuItem();
                                    // The resource lookup falls back to the literal Text when no
                                    // resource is found.
                                    radMenuItem.Text = RsMenuItems.ResourceManager.GetString(item.Text) ?? item.Text;
                                    radMenuItem.Value = item.Value;
                                    listDashboardContextMenu.Items.Add(radMenuItem);
                                }
                                // An administrator keeps all three levels. A developer who is not
                                // an administrator keeps LimitedAccess (0) and Contribute (1) but
                                // not FullControl (2). Any other user gets no dashboard menus.
                                if (user.IsAdministrator || (user.IsDeveloper && (listDashboardContextMenu.Permission == MenuPermissions.Contribute || listDashboardContextMenu.Permission == MenuPermissions.LimitedAccess)))
                                {
                                    contextMenus.Add(listDashboardContextMenu);
                                }
                            }
                        }
                    }
                }
            }
        }

        internal override List<RadContextMenu> GetContextMenus()
        {
            return contextMenus;
        }
        #endregion

    }
}

/*
 * Builds the organization tree's context menus from the administration menu XML, keeping only the
 * menus with the IDs "RootNodeContextMenu" and "NodeContextMenu", the IDs the tree assigns to its
 * nodes. BuildContextMenus, run through Construct, must run before GetContextMenus, or the
 * returned list is empty.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
	internal class OrganizationTreeContextMenuBuilder : ContextMenuBuilder<RadTreeViewContextMenu>
	{
		private List<RadTreeViewContextMenu> contextMenus = new List<RadTreeViewContextMenu>();

		internal OrganizationTreeContextMenuBuilder(IWorkflowEngine engine)
			: base(engine)
		{
		}

		internal override void BuildContextMenus()
		{
			foreach (XElement node in this.ContextMenusXml.Element("Menus").Elements("Menu"))
			{
				String id = node.Attribute("Id").Value;

				// Every other menu in the XML is skipped.
				if (id == "RootNodeContextMenu" || id == "NodeContextMenu")
				{
					RadTreeViewContextMenu contextMenu = new RadTreeViewContextMenu { ID = id };

					foreach (XElement menuItemNode in node.Elements("Item"))
					{
						string value = menuItemNode.Attribute("Value").Value;
						string text = menuItemNode.Attribute("Text").Value;

						// The Text attribute is tried as a resource key, with the raw text as the
						// fallback caption.
						RadMenuItem menuItem = new RadMenuItem
						{
							Text = RsMenuItems.ResourceManager.GetString(text) ?? text,
							Value = value
						};

						contextMenu.Items.Add(menuItem);
					}

					this.contextMenus.Add(contextMenu);
				}
			}
		}

		internal override List<RadTreeViewContextMenu> GetContextMenus()
		{
			return this.contextMenus;
		}
	}
}

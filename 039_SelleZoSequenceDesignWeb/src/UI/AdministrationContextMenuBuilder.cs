/*
 * Turns an XML menu definition into context menu controls of type T. A subclass supplies the
 * document through ContextMenusXDocument. BuildContextMenus reads each Menu element under the
 * Menus root and creates a T with its id, node type and node value. It adds one RadMenuItem per
 * Item child and appends the menu to ContextMenus. The list is not cleared first, so a second call
 * on one instance adds every menu again.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace SelleZo.Sequence.Design.Web.UI
{
    abstract class AdministrationContextMenuBuilder<T> where T : RadContextMenu, IAdministrationContextMenu, new()
    {
        abstract internal XDocument ContextMenusXDocument { get; }

        public virtual List<T> ContextMenus { get; } = new List<T>();

        internal virtual void BuildContextMenus()
        {
            var contextMenusXml = ContextMenusXDocument;

            var contextMenus = contextMenusXml.Element("Menus").Elements("Menu").ToList();

            contextMenus.ForEach(menu =>
            {
                var contextMenu = new T();
                var nodeTypeId = new Guid();
                contextMenu.ID = menu.Attribute("Id")?.Value;
                // A missing or malformed NodeTypeId leaves Guid.Empty in nodeTypeId instead of
                // throwing.
                Guid.TryParse(menu.Attribute("NodeTypeId")?.Value, out nodeTypeId);
                contextMenu.NodeTypeId = nodeTypeId;
                contextMenu.NodeValue = menu.Attribute("NodeValue")?.Value;

                var menuItems = menu.Elements("Item").ToList();
                menuItems.ForEach(item =>
                {
                    var menuItem = new RadMenuItem();
                    // Text is tried first as a resource key and is shown as written when no
                    // resource has that name. The Text and Value attributes must be present,
                    // because their Value is read without a null check.
                    menuItem.Text = RsMenuItems.ResourceManager.GetString(item.Attribute("Text").Value) ?? item.Attribute("Text").Value;
                    menuItem.Value = item.Attribute("Value").Value;
                    menuItem.Attributes.Add("RequiredAccess", item.Attribute("RequiredAccess")?.Value);
                    menuItem.Attributes.Add("HideDisabledItem", item.Attribute("HideDisabledItem")?.Value);
                    contextMenu.Items.Add(menuItem);
                });
                ContextMenus.Add(contextMenu);
            });
        }
    }
}

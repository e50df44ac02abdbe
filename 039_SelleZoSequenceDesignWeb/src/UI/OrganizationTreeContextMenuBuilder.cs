/*
 * Supplies the organization tree's menu XML to AdministrationContextMenuBuilder; OrganizationTree
 * uses it when EnableContextMenu is on.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Utility;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;

namespace SelleZo.Sequence.Design.Web.UI
{
    class OrganizationTreeContextMenuBuilder: AdministrationContextMenuBuilder<AdministrationTreeContextMenu>
    {
        private static XDocument ReadMenuXml()
        {
            using (var read =
                    XmlReaderUtil.CreateSafeXmlReader(
                        HostingEnvironment.MapPath("~/Administration/Resources/OrganizationTree/Menus/OrganizationTreeMenus.xml")))
            {
                return XDocument.Load(read);
            }
        }

        /// <summary>
        /// Read once at construction. The menus' Id attributes must match RootNodeContextMenu and
        /// NodeContextMenu, the IDs OrganizationTree assigns to its nodes.
        /// </summary>
        internal override XDocument ContextMenusXDocument { get; } = ReadMenuXml();
    }
}

/*
 * Supplies the administration tree's menu XML to AdministrationContextMenuBuilder. It reads the
 * XML from a file under the application's Administration resources through
 * XmlReaderUtil.CreateSafeXmlReader.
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
    class AdministrationTreeContextMenuBuilder : AdministrationContextMenuBuilder<AdministrationTreeContextMenu>
    {
        private static XDocument ReadMenuXml()
        {
            using (var read =
                    XmlReaderUtil.CreateSafeXmlReader(
                        HostingEnvironment.MapPath("~/Administration/Resources/AdministrationTree/Menus/AdministrationTreeMenus.xml")))
            {
                return XDocument.Load(read);
            }
        }

        /// <summary>
        /// Evaluated once per builder instance when it is constructed, so each new builder reads
        /// the file again.
        /// </summary>
        internal override XDocument ContextMenusXDocument { get; } = ReadMenuXml();
    }
}

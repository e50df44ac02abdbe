/*
 * Toolbar button variant whose default CSS class is xstbTextButton instead of xstbButton.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    internal class XmlSchemaTreeToolbarTextButton : XmlSchemaTreeToolbarButton
    {
        protected override string DefaultCssClass
        {
            get { return "xstbTextButton"; }
        }
    }
}

/*
 * Settings for opening the schema code editor dialog. The owner-only constructor points at the
 * wizard page with a fixed 650 by 615 pixel, resizable, non-scrolling window; the query
 * constructor rebuilds options passed to that page.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    public class XmlSchemaCodeEditorWizardOptions : ShowModalDialogOptions
    {
        public XmlSchemaCodeEditorWizardOptions(Control owner)
            : base(owner)
        {
            Url = "~/Web/UI/Xml/Schemas/XmlSchemaCodeEditorWizard.aspx";
            Width = Unit.Pixel(650);
            Height = Unit.Pixel(615);
                
            Scrollable = false;
            ShowStatusBar = false;
            Resizable = true;
        }

        public XmlSchemaCodeEditorWizardOptions(Control owner, string query)
            : base(owner, query)
        {
        }
    }
}

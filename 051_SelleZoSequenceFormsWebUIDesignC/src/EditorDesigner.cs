/*
 * Designer for the editor control that adds nothing to its base designer.
 */
using System.Web;
using System.Web.UI;
using System.ComponentModel.Design;


namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls
{
    public class EditorDesigner : Rad.Web.Design.RadEditorDesigner
    {
        public EditorDesigner()
            : base()
        { }
    }
}

/*
 * Code-behind for a form page that declares only its form and adds no behavior.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI.Forms;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class frmTollbar : FormPage
    {
        protected HtmlForm Form1;
    }
}

/*
 * Declares the wizard form and its template page for the font dialog. The behaviour is in the
 * FontInfo.cs part of this partial class.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SelleZo.Sequence.Design.Web.UI.Common.Pages
{
    public partial class FontInfo : SecuredSequencePageBase
    {
        protected WebControls.WizardForm WizardForm;
        protected WebControls.WizardTemplatedPage FontInfoPage;
    }
}

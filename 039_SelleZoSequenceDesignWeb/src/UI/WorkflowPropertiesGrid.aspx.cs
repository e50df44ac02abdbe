/*
 * A page whose only code is the protected fields form1 and Pg, which ASP.NET binds to the markup
 * controls with those IDs.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Design.Web.UI.Forms;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class WorkflowPropertiesGrid : WorkflowPage
    {
        protected HtmlForm form1;
        protected WorkflowElementPropertiesGrid Pg;
    }
}

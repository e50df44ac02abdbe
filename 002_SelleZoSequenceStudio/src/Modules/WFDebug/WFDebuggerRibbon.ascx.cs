/*
 * Declares the debugger's ribbon user control, adding only header, environment and help-link
 * control fields to the Ribbon base class, which supplies all the behavior.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Common.UserControls;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
    public class WFDebuggerRibbon : Ribbon
    {
        protected HtmlGenericControl RibbonHeader;
        protected HtmlGenericControl RibbonEnvironment;
        protected HelpLinkButton helpLinkButton;
    }
}

/*
 * Renders the error page without any master page. It fills its labels from localized resources at
 * pre-render and shows the ErrorId query value HTML-encoded. PreInit clears the master file before
 * the control tree is built. PreRender then sets the text direction and the three texts.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Error
{
    using SelleZo.Sequence.Extensions;
    using SelleZo.Sequence.Globalization;
    using SelleZo.Sequence.UI;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Web;
    using SelleZo.Sequence.Web.Security;
    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;



    public class CustomError : PortalBasePage
    {
        // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
        protected HtmlControl HtmlTag;

        protected HtmlGenericControl bodyTag;

        protected HtmlForm form1;

        protected Label errorTitle;

        protected Label error;

        protected HyperLink goToHomePage;

        private string ErrorId
        {
            // Empty when the query string carries no ErrorId, so the format below still receives a
            // string.
            get { return Request.QueryString["ErrorId"] ?? string.Empty; }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // This has to happen in PreInit, because ASP.NET throws if MasterPageFile is changed
            // after that stage.
            this.MasterPageFile = string.Empty;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // HtmlTag is null when no server control has that ID, and then the dir attribute is
            // skipped.
            if (HtmlTag != null && GlobalizationInfo.Current.IsRightToLeft)
            {
                HtmlTag.Attributes["dir"] = "rtl";
            }

            // Only the ErrorId is encoded; the resource format string goes in as is. A missing
            // resource becomes an empty format, which leaves the label empty.
            error.Text = string.Format(ResourceManager.GetString("ErrorPage") ?? string.Empty, AntiXss.HtmlEncode(ErrorId));
            errorTitle.Text = AntiXss.HtmlEncode(ResourceManager.GetString("SomethingWentWrong"));
            goToHomePage.Text = AntiXss.HtmlEncode(ResourceManager.GetString("GoToHomePage"));
        }
    }
}

/*
 * Base user control for the dashboard views that, during pre-render, adds a fixed set of style
 * sheets and script includes to the page: jQuery, jQuery UI, Kendo, the dashboard scripts and
 * FusionCharts with its theme. Derived views override OnPreRender and call this version,
 * registering their own resources before or after it, and they all use RegisterStyleSheet. Every
 * URL passes through UrlUtility.GetFingerprint before it is emitted. Style sheets go into the page
 * header as link controls when a server-side head exists, and otherwise into a keyed script block
 * that holds the link tag.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Composite;
using SelleZo.Sequence.Design.Web.UI.Data;
using SelleZo.Sequence.Design.Web.UI.Shell;

using SelleZo.Sequence.Repository.Expressions;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.DataStreams.Design.Views
{
    public class DashboardCommonViews : SequenceUserControl
    {
        /// <summary>
        /// Each include is keyed, so a second registration with the same key in one request is
        /// ignored. The calls put jQuery before jQuery UI and the FusionCharts core before its
        /// charts, widgets and theme files.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            RegisterStyleSheet(
                "jqueryui1816custom",
                PathUtil.SharedResourcesVirtualPath + "styles/jquery-ui-1.8.16.custom.css");

            RegisterStyleSheet(
                "dashboardtilescustom",
                "~/Web/UI/Analytics/Resources/Styles/Tiles.css");

            RegisterStyleSheet(
                "dashboardstyles",
                PathUtil.SharedResourcesVirtualPath + "Components/DataStreams/Themes/Default/Dahboard.css");

            Page.ClientScript.RegisterClientScriptInclude(
               "jquery191minjs",
                UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "js/jquery/jquery-1.9.1.min.js"));

            Page.ClientScript.RegisterClientScriptInclude(
               "jqueryuijs",
                 UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "js/jquery/jquery-ui.js"));

            Page.ClientScript.RegisterClientScriptInclude(
               "kendocustomjs",
                UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/kendo/kendo.custom.min.js"));

            Page.ClientScript.RegisterClientScriptInclude(
               "dashboardjs",
                UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/DataStreams/js/dashboard.min.js"));

            Page.ClientScript.RegisterClientScriptInclude(
               "dashboarddesignertransportjs",
                UrlUtility.GetFingerprint("~/Web/UI/Analytics/Resources/JavaScript/dashboard.data.transport.min.js"));

            Page.ClientScript.RegisterClientScriptInclude(
               "fusionchartsjs",
                 UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Fusioncharts/Js/fusioncharts.js"));

            Page.ClientScript.RegisterClientScriptInclude(
               "fusionchartschartsjs",
                 UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Fusioncharts/Js/fusioncharts.charts.js"));

            Page.ClientScript.RegisterClientScriptInclude(
               "fusionchartswidgetsjs",
                 UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Fusioncharts/Js/fusioncharts.widgets.js"));

            Page.ClientScript.RegisterClientScriptInclude(
               "fusionchartsthemejs",
                 UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Fusioncharts/Js/themes/fusioncharts.theme.fint.js"));
        }

        /// <summary>
        /// Fingerprints the path once, then picks a target. With a server-side head the sheet
        /// becomes an HtmlLink child of the header. Without one it falls back to a script block, so
        /// the sheet still reaches pages whose head is not a server control.
        /// </summary>
        protected void RegisterStyleSheet(string name, string virtualPath)
        {
            string url = UrlUtility.GetFingerprint(virtualPath);

            if (Page.Header != null)
            {
                // The name becomes the control ID, so a name already added to the page is
                // skipped to keep IDs unique.
                if (Page.Header.FindControl(name) != null)
                {
                    return;
                }

                HtmlLink link = new HtmlLink();
                link.ID = name;
                link.Href = url;
                link.Attributes["rel"] = "stylesheet";
                link.Attributes["type"] = "text/css";
                Page.Header.Controls.Add(link);
            }
            else
            {
                // With addScriptTags set to false the string is written as-is, so the raw link tag
                // lands in the page; the name is the block key, so each name registers once per
                // request on this path too.
                ScriptManager.RegisterClientScriptBlock(
                    Page,
                    typeof(Page),
                    name,
                    "<link href=\"" + url + "\" type=\"text/css\" rel=\"stylesheet\" />",
                    false);
            }
        }
    }
}

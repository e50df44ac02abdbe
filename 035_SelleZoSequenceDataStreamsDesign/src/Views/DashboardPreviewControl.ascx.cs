/*
 * Dashboard preview control that adds the Kendo and theme style sheets, then the shared dashboard
 * resources, then Kendo culture support for the current user and the preview scripts. Where the
 * culture name is null or empty, no culture script or culture call is registered.
 */
using System;
using System.Web.UI;

using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.DataStreams.Design.Views
{
    public class DashboardPreviewControl : DashboardCommonViews
    {
        protected override void OnPreRender(EventArgs e)
        {
            // These sheets are registered before base.OnPreRender, so their links go into the
            // header ahead of the shared dashboard sheets, and on equal specificity the later
            // shared rules win.
            RegisterStyleSheet(
                "kendocss",
                 PathUtil.SharedResourcesVirtualPath + "Themes/Common/Kendo/kendo.css");

            RegisterStyleSheet(
                "kendoCustomcss",
                PathUtil.ThemePath + "Flowtime/kendo.custom.css");

            RegisterStyleSheet(
               "flowtimecss",
               PathUtil.ThemePath + "Flowtime/flowtime.css");

            base.OnPreRender(e);

            // Runs after base.OnPreRender, so the Kendo script include from the base is already
            // registered when the culture file and the kendo.culture call are added. Both keys
            // contain the culture name; for example "de-DE" gives the keys "kendoculturede-DE" and
            // "kendocultureassignde-DE".
            string cultureName = this.CurrentUser.CurrentUserInfo.Culture.Name;
            if (!string.IsNullOrEmpty(cultureName))
            {
                Page.ClientScript.RegisterClientScriptInclude(
                    "kendoculture" + cultureName,
                    UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/kendo/cultures/kendo.culture." + cultureName + ".min.js"));

                Page.ClientScript.RegisterClientScriptBlock(
                    typeof(Page),
                    "kendocultureassign" + cultureName,
                    ";(function() { kendo.culture(" + JsUtil.EncloseJsValueString(cultureName) + ") })();",
                    true);
            }
            
            Page.ClientScript.RegisterClientScriptInclude(
              "dashboardpreviewjs",
               UrlUtility.GetFingerprint("~/Web/UI/Analytics/Resources/JavaScript/designer.preview.min.js"));

            Page.ClientScript.RegisterClientScriptInclude(
              "generaljs",
               UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/general.min.js"));
        }
    }
}

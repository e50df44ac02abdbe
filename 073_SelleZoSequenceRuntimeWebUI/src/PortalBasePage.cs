/*
 * Base page for portal screens. It picks a default master page from app settings and redirects
 * users without a signed-in account to the access denied page before load runs. During pre-render
 * it fills the master's title label and icon from ResourceTitle and IconId, and it registers the
 * theme's portal stylesheets at pre-render complete. SetTitle reads ResourceTitle and IconId after
 * base pre-render, so pages must set them before that point.
 */
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Runtime.Web.UI.Localization;
using SelleZo.Sequence.Runtime.Web.UI.Themes;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Utility;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System;
using System.Resources;

namespace SelleZo.Sequence.Runtime.Web.UI
{
    public class PortalBasePage : RuntimeBasePage
    {
        /// <summary>
        /// Caches the global resource manager; it is filled on the first access to ResourceManager
        /// and reused for the rest of the page's life.
        /// </summary>
        private ResourceManager resourceManager;

        public string DefaultPortalPrefix => ConfigurationManager.AppSettings["SelleZo.Sequence.Runtime.Web.UI.Masters.Portal"] ?? "Portal";
        public string DefaultPageTitlePrefix => ConfigurationManager.AppSettings["SelleZo.Sequence.Runtime.Web.UI.Masters.PortalTitlePrefix"] ?? "Portal";
        /// <summary>
        /// With no app setting, the prefix Portal gives ~/Layouts/Masters/Portal.master.
        /// </summary>
        public string DefaultMasterPageFile => $"~/Layouts/Masters/{DefaultPortalPrefix}.master";
        public string MenuId { get; set; }

        protected internal virtual ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = ((IServiceProviderEx)Engine).GetService<IResourceManagerProvider>()
                        .GetGlobalResourceManager();
                }

                return resourceManager;
            }
        }

        public string SelectedMenuItemId { get; set; }
        public string SubMenuId { get; set; }
        public string SelectedSubMenuItemId { get; set; }
        public string ResourceTitle { get; set; }
        public string IconId { get; set; }

        /// <summary>
        /// Virtual so that pages reachable without a user can skip the check; Logoff overrides it
        /// to do nothing.
        /// </summary>
        protected virtual void EnsureAuthenticatedUser()
        {
            if (sequenceAuthenticated == null)
            {
                var url = ResolveUrl("~/AccessDenied.aspx");
                // Passing true ends the response at once through ThreadAbortException, so no
                // further page events run and no page content is rendered.
                Response.Redirect(url, true);
                System.Web.HttpContext.Current.ApplicationInstance.CompleteRequest();
            }
        }

        protected virtual void SetTitle()
        {
            // Does nothing unless the master has a Label with ID Title and ResourceTitle is set.
            // ResourceTitle is a resource key, so with the default prefix the browser title
            // becomes "Portal - " followed by the localized text.
            if (Master?.FindControl("Title") is Label titleLabel)
            {
                if (ResourceTitle != null)
                {
                    titleLabel.Text = RsManager.GetString(ResourceTitle);
                    Page.Title = $"{DefaultPageTitlePrefix} - {RsManager.GetString(ResourceTitle)}";
                }
            }

            if (Master?.FindControl("Icon") is HtmlGenericControl iconControl)
            {
                // The icon is hidden when IconId is null; otherwise its markup references the SVG
                // symbol whose id equals IconId.
                iconControl.Visible = IconId != null;
                iconControl.AddCssClass(IconId);
                iconControl.InnerHtml = $"<use xlink:href=\"#{IconId}\"></use>";
            }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Only a page with no master set gets the default. A subclass can still clear it after
            // calling base, as Logoff does.
            if (string.IsNullOrWhiteSpace(Page.MasterPageFile))
            {
                Page.MasterPageFile = DefaultMasterPageFile;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The user check runs before base.OnLoad so that, when a redirect happens, subclass
            // load logic is not reached.
            EnsureAuthenticatedUser();
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SetTitle();
        }

        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);

            ThemeStyleSheetProviderFactory.GetThemeStylesheetsProvider(global::SelleZo.Sequence.Web.Utility.PathUtil.ThemeName).GetPortalStylesheets()
                        .ToList().ForEach(RegisterStyleSheet);
        }
    }
}

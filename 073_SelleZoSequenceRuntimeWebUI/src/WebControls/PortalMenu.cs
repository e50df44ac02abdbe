/*
 * Renders the menu named by MenuId in the shared command manager as a ul of li and a elements.
 * When no MenuId is stored in view state, the control's ID is used. The command manager provider
 * is built once, lazily and under a lock, for all instances. Each item's link comes from its
 * command: a window command gives a URL and a target, a dialog command gives only a URL, and any
 * other command renders "#".
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Runtime.Web.UI.Commands;
using SelleZo.Sequence.Runtime.Web.UI.Localization;
using SelleZo.Sequence.UI.Commands;

namespace SelleZo.Sequence.Runtime.Web.UI.WebControls
{
    /// <summary>
    /// A menu of the portal's master pages: the menu that MenuId names in the portal command set
    /// (the .Config documents of the portal commands folder), rendered as a list of links.
    /// </summary>
    public class PortalMenu : WebControl
    {
        /// <summary>
        /// Guards creation of the static provider, which every PortalMenu instance shares.
        /// </summary>
        private static readonly object lockObj = new object();
        private static PortalCommandManagerProvider provider;

        public PortalMenu() : base(HtmlTextWriterTag.Ul)
        {
        }

        public string MenuId
        {
            // Setting null removes the stored value, so the getter falls back to the control's ID
            // again.
            get { return (string)ViewState["MenuId"] ?? ID; }
            set { ViewState["MenuId"] = value; }
        }

        private static PortalCommandManagerProvider Provider
        {
            get
            {
                // Every read takes the lock, so concurrent first requests can't build two
                // providers.
                lock (lockObj)
                {
                    if (provider == null)
                    {
                        provider = new PortalCommandManagerProvider(RsManager.Current);
                    }
                    return provider;
                }
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            SelleZo.Sequence.UI.Commands.Menu menu = Provider.DefaultCommandManager.GetMenu(MenuId);
            // An unknown menu id renders no items, leaving an empty ul from the base WebControl.
            if (menu == null)
            {
                return;
            }
            foreach (var item in menu.Items)
            {
                // AddAttribute applies to the next RenderBeginTag, so the class must be added
                // before the li starts.
                if (!string.IsNullOrEmpty(item.CssClass))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, item.CssClass);
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Li);

                string url = null;
                string target = null;
                var openWindow = item.Command as OpenWindowCommand;
                if (openWindow != null)
                {
                    url = openWindow.Url;
                    target = openWindow.Name;
                }
                // A dialog command sets only the URL, so its link has no target attribute.
                var openDialog = item.Command as OpenDialogCommand;
                if (openDialog != null)
                {
                    url = openDialog.Url;
                }
                // ResolveUrl maps app-relative paths such as "~/page.aspx" for the browser; an
                // empty URL gives "#".
                writer.AddAttribute(HtmlTextWriterAttribute.Href, string.IsNullOrEmpty(url) ? "#" : ResolveUrl(url));
                if (!string.IsNullOrEmpty(target))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Target, target);
                }
                if (!string.IsNullOrEmpty(item.Tooltip))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, item.Tooltip);
                }
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                // The text is HTML-encoded, and a null text gives an empty link.
                writer.WriteEncodedText(item.Text ?? string.Empty);
                writer.RenderEndTag();

                // Closes the li after the a, in the reverse order of opening.
                writer.RenderEndTag();
            }
        }
    }
}

/*
 * Adds frame-busting markup to pages during PreRender unless ClickjackingProtection whitelists the
 * page's app-relative path and query-string keys. The constructor subscribes to the page's Init,
 * PreRender and Unload events, and OnUnload detaches them again. The injected style hides the
 * body. The script removes that style only when the page is the top-level window; otherwise it
 * sets the top window's location to this page's location.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Web.UI.Security
{
	internal class ClickjackingProtectionPageAdapter : SequencePageAdapter
	{
        protected internal override string Name
        {
            get { return "ClickjacingkProtectionPageAdapter"; }
        }

		public ClickjackingProtectionPageAdapter(SequencePageBase page)
			: base(page)
		{
			Page.Init += OnInit;
			Page.PreRender += OnPreRender;
			Page.Unload += OnUnload;
		}

		protected internal override void OnPreRender(object sender, System.EventArgs e)
		{
			if (!IsPageWhitelisted(Page))
			{
				RegisterClickjackingProtectionScript();
			}
		}

		protected internal override void OnUnload(object sender, System.EventArgs e)
		{
			Page.Init -= OnInit;
			Page.PreLoad -= OnPreLoad;
			Page.PreRender -= OnPreRender;
			Page.Unload -= OnUnload;
		}

		protected internal void RegisterClickjackingProtectionScript()
		{
			// Page.Header is null when the page has no server-side head element, so the markup is
			// skipped and the page renders without this protection.
			if (Page.Header == null)
			{
				return;
			}

			var style = new HtmlGenericControl("style");
			var script = new HtmlGenericControl("script");

			style.Attributes["id"] = "cjp";
			style.InnerHtml = "body{display:none !important;}";

			script.Attributes["type"] = "text/javascript";
			script.InnerHtml = "if (self == top) {\r\n           var cjp = document.getElementById(\"cjp\");\r\n           cjp.parentNode.removeChild(cjp);\r\n           } else {\r\n           top.location = self.location;\r\n           }";

			Page.Header.Controls.Add(style);
			Page.Header.Controls.Add(script);
		}

		private bool IsPageWhitelisted(SequencePageBase page)
		{
			string path = page.AppRelativeVirtualPath;
			string[] queryKeys = page.Request.QueryString.AllKeys;
			return ClickjackingProtection.IsWhitelisted(path, queryKeys);
		}
	}
}

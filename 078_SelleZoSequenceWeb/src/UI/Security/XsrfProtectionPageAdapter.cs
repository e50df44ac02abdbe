/*
 * Issues and checks anti-forgery tokens for pages. In PreRender it reads or creates a base token
 * held in an HttpOnly cookie named from the application path. It then copies that token with the
 * nonce and current user name and writes the serialized copy to a hidden field. On postback, Init
 * hands the page to XsrfProtectionTokenValidator. The two settings decide separately whether
 * tokens are emitted and whether postbacks are validated.
 */
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Web.Configuration;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Web.UI.Security
{
	internal class XsrfProtectionPageAdapter : SequencePageAdapter
	{
		/// <summary>
		/// These configuration values are read once per application domain, when the type is first
		/// used.
		/// </summary>
		private static readonly string hiddenFieldName = WebConfigurationSection.Current.Security.XsrfProtection.HiddenFieldName;
		private static readonly bool enabledOnPages = WebConfigurationSection.Current.Security.XsrfProtection.EnabledOnPages;
		private static readonly bool enabledOnService = WebConfigurationSection.Current.Security.XsrfProtection.EnabledOnServices;
		private XsrfProtectionTokenPageSerializer serializer;
	    private string nonce = string.Empty;

	    protected internal override string Name
	    {
	        get { return "XsrfProtectionPageAdapter"; }
	    }

	    public XsrfProtectionPageAdapter(SequencePageBase page) : base(page)
		{
			serializer = new XsrfProtectionTokenPageSerializer();
			Page.Init += OnInit;
			Page.PreRender += OnPreRender;
			Page.Unload += OnUnload;
		}

		protected internal override void OnInit(object sender, System.EventArgs e)
		{
			// Validation runs in Init, before view state and postback data are processed, and only
			// for postbacks when page protection is on.
			if (Page.IsPostBack && enabledOnPages)
			{
				XsrfProtectionTokenValidator.Validate(Page, nonce);
			}
		}

		protected internal override void OnPreRender(object sender, System.EventArgs e)
		{
			if (enabledOnPages || enabledOnService)
			{
			    string token = GetXsrfTokenAndSetCookie();
				ScriptManager.RegisterHiddenField(Page, hiddenFieldName, token);
			}
		}

		protected internal override void OnUnload(object sender, System.EventArgs e)
		{
			Page.Init -= OnInit;
			Page.PreLoad -= OnPreLoad;
			Page.PreRender -= OnPreRender;
			Page.Unload -= OnUnload;
		}

		private string GetXsrfTokenAndSetCookie()
		{
		    XsrfProtectionToken xsrfToken;
			string cookieName = XsrfProtectionToken.GetTokenName(Page.Request.ApplicationPath);
			HttpCookie cookie = Page.Request.Cookies[cookieName];

			// An existing cookie is reused as is, so its token persists across requests; only a
			// missing cookie produces a new token and a Set-Cookie.
			if (cookie != null)
			{
				xsrfToken = serializer.Deserialize(cookie.Value);
			}
			else
			{
                xsrfToken = XsrfProtectionToken.NewToken();
				string cookieValue = serializer.Serialize(xsrfToken);
				HttpCookie cookieNew = new HttpCookie(cookieName, cookieValue) { HttpOnly = true };
				Page.Response.Cookies.Set(cookieNew);
			}

		    XsrfProtectionToken pageToken = new XsrfProtectionToken(xsrfToken)
		    {
		        Nonce = nonce,
		        UserName = XsrfProtectionToken.GetAuthenticatedUserName()
		    };

            return serializer.Serialize(pageToken);
		}
	}
}

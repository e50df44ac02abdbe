/*
 * Sends the browser to a WS-Federation identity provider taken from the claims authentication
 * configuration. OnInit picks a provider, either the only configured one or the one named in the
 * provider query value, and redirects to it, which ends the request. When no provider is picked,
 * OnPreRender binds every configured provider to the repeater. ItemDataBound turns each provider
 * into a link back to this page that carries provider and any ReturnUrl, and following that link
 * reaches the OnInit redirect. A failedSignin value shows the failure literal and turns off the
 * single-provider shortcut.
 */
namespace SelleZo.Sequence.Studio
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Engine;
    using SelleZo.Sequence.Security.Configuration;
    using SelleZo.Sequence.Utility;

    using System.IdentityModel.Services; // WIF's FederatedAuthentication (Microsoft.IdentityModel.Web in WIF 3.5)

    public class ClaimsLogin : Page
    {
		private const string ReturnUrlKey = "ReturnUrl";

        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Literal WelcomeLiteral;
        protected Repeater IdentityProvidersRepeater;
        protected Literal SignInFailedLiteral;

        /// <summary>
        /// True when failedSignin has any non-empty value; the value itself is never inspected.
        /// </summary>
        private bool FailedSignIn
        {
            get
            {
                return !string.IsNullOrEmpty(this.Request.QueryString["failedSignin"]);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var providers = ConfigUtil.GetAuthentication().Claims.IdentityProviders.Cast<ClaimsIdentityProviderConfigurationElement>().ToList();

            ClaimsIdentityProviderConfigurationElement provider = null;

            // Auto-selection needs exactly one provider, no signout value and no failed sign-in.
            // Request also checks form, cookies and server variables for signout. With two or more
            // providers nothing is picked here.
            if (providers.Count == 1 && string.IsNullOrEmpty(Request["signout"]) && !this.FailedSignIn)
            {
                provider = providers[0];
            }

            var providerName = Request.QueryString["provider"];

            if (!string.IsNullOrEmpty(providerName))
            {
                // An explicit name overrides the auto-pick. An unknown name yields null and so no
                // redirect, and two providers with the same name make SingleOrDefault throw.
                provider = providers.SingleOrDefault(p => p.Name == providerName);
            }

            if (provider != null)
            {
                this.RedirectToProvider(provider.UniqueIdentifier, provider.HomeRealm, provider.Url);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            var productName = ConfigurationManager.AppSettings["ProductName"];

            if (!string.IsNullOrEmpty(productName))
            {
                this.WelcomeLiteral.Text += productName;
            }

            if (!this.IsPostBack)
            {
                var providers = new List<ClaimsIdentityProviderConfigurationElement>();
                providers = ConfigUtil.GetAuthentication().Claims.IdentityProviders.Cast<ClaimsIdentityProviderConfigurationElement>().ToList();
                this.IdentityProvidersRepeater.DataSource = providers;
                this.IdentityProvidersRepeater.DataBind();
            }

            if (this.FailedSignIn)
            {
                this.SignInFailedLiteral.Visible = true;
            }
        }

        protected void IdentityProvidersRepeater_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            var providerLink = e.Item.FindControl<HyperLink>("ProviderLink");
        }

        protected void IdentityProvidersRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            var providerLink = e.Item.FindControl<HyperLink>("ProviderLink");

            if (providerLink != null)
            {
                var identityProvider = e.Item.DataItem as ClaimsIdentityProviderConfigurationElement;

                if (identityProvider != null)
                {
                    // The link keeps the current URL but replaces its whole query, so failedSignin
                    // and signout are dropped. For example, ?failedSignin=1&ReturnUrl=/x becomes
                    // ?provider=P&ReturnUrl=%2fx.
                    var builder = new UriBuilder(this.Request.Url.OriginalString);
                    var queryAppend = string.Format("provider={0}", identityProvider.Name);
					if (!string.IsNullOrEmpty(this.Request.QueryString[ReturnUrlKey]))
					{
						queryAppend += string.Format("&{0}={1}", ReturnUrlKey, HttpUtility.UrlEncode(this.Request.QueryString[ReturnUrlKey]));
					}
                    builder.Query = queryAppend;
                    providerLink.NavigateUrl = builder.ToString();
                    providerLink.Text = identityProvider.Name;
                }
            }
        }

        private void RedirectToProvider(string uniqueId, string homeRealm, string url)
        {
            var requestMessage = FederatedAuthentication.WSFederationAuthenticationModule.CreateSignInRequest(uniqueId, string.Empty, true);
            requestMessage.HomeRealm = uniqueId;
            requestMessage.BaseUri = new Uri(url);
            requestMessage.Realm = homeRealm;
            if(!string.IsNullOrEmpty(this.Request.QueryString[ReturnUrlKey]))
            {
                requestMessage.Context += "&ReturnUrl=" + HttpUtility.UrlEncode(Request.Url.GetLeftPart(UriPartial.Authority) + this.Page.ResolveUrl(this.Request.QueryString[ReturnUrlKey]));
            }
            // With endResponse true the redirect ends the response, so no later page stage runs.
            this.Response.Redirect(requestMessage.RequestUrl, true);
        }
    }
}

/*
 * Runs authentication for ASP.NET requests through the workflow engine's authentication service.
 * OnAuthenticateRequest first resumes a session named by a cookie. It then either skips sign-in
 * (resources, scripts, a user still valid, disabled authentication, or the login, logout and
 * access-denied pages) or calls Login, which redirects or sends a Basic challenge. The signed-in
 * user sits in HttpContext.Items under "AuthenticatedUser", next to a "SequenceSessionActionState"
 * mark that OnEndRequest turns into a session cookie. AuthenticationContext wraps one request and
 * its configuration, and its extension methods pick URLs from whichever of forms or claims
 * authentication is enabled alone.
 */
using System;
using System.Web;
using System.Web.Script.Services;
using System.Web.UI;
using System.Security;
using System.Web.Compilation;
using System.Reflection;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.Configuration;
using SelleZo.Sequence.Security.Tokens;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Configuration;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Web
{
    /// <summary>
    /// Wraps one request's HttpContext for the helpers below. The authentication section is fetched
    /// from ConfigUtil on first use of Config and kept for the life of this instance.
    /// </summary>
    sealed class AuthenticationContext
    {
        /// <summary>
        /// Items keys under which a redirect target for after sign-in or sign-out may be stored for
        /// the request. The extension methods below redirect to them only when the item is present
        /// and non-empty.
        /// </summary>
        internal const string PostAuthenticateRedirectUrlKey = "__sqPostAuthenticateRedirectUrl";
        internal const string PostLogoutRedirectUrlKey = "__sqPostLogoutRedirectUrl";

        HttpContext httpContext;
        AuthenticationConfigurationSection config;

        internal AuthenticationContext(HttpContext httpContext)
        {
            this.httpContext = httpContext;
        }

        internal HttpApplication HttpApplication
        {
            get { return httpContext.ApplicationInstance; }
        }

        internal HttpContext HttpContext
        {
            get { return httpContext; }
        }

        internal IHttpHandler HttpHandler
        {
            get { return httpContext.Handler; }
        }
        
        internal HttpRequest HttpRequest
        {
            get { return httpContext.Request; }
        }

        internal HttpResponse HttpResponse
        {
            get { return httpContext.Response; }
        }

        internal AuthenticationConfigurationSection Config
        {
            get
            {
                if (config == null)
                {
                    config = ConfigUtil.GetAuthentication();
                }
                return config;
            }
        }
    }

    static class AuthenticationExtensions
    {
        /// <summary>
        /// Does nothing when the item is missing or empty. Otherwise it redirects and ends the
        /// request, subject to the local-URL check in Redirect.
        /// </summary>
        internal static void RedirectToPostAuthenticateUrlIfSet(this AuthenticationContext context)
        {
            if (context.HttpContext.Items[AuthenticationContext.PostAuthenticateRedirectUrlKey] != null)
            {
                string postAuthenticateRedirectUrl = (string)context.HttpContext.Items[AuthenticationContext.PostAuthenticateRedirectUrlKey];
                if (!string.IsNullOrEmpty(postAuthenticateRedirectUrl))
                {
                    Redirect(context.HttpContext, postAuthenticateRedirectUrl, true);
                }
            }
        }
        internal static void RedirectToPostLogoutUrlIfSet(this AuthenticationContext context)
        {
            if (context.HttpContext.Items[AuthenticationContext.PostLogoutRedirectUrlKey] != null)
            {
                string postLogoutRedirectUrl = (string)context.HttpContext.Items[AuthenticationContext.PostLogoutRedirectUrlKey];
                if (!string.IsNullOrEmpty(postLogoutRedirectUrl))
                {
                    Redirect(context.HttpContext, postLogoutRedirectUrl, true);
                }
            }
        }
        /// <summary>
        /// Returns the forms login URL when only forms is enabled and the claims login URL when
        /// only claims is enabled. Both or neither give an empty string, which callers treat as no
        /// login page.
        /// </summary>
        internal static string GetLoginUrlFromConfiguration(this AuthenticationContext context)
        {
            if (context.Config.Forms.Enabled && !context.Config.Claims.Enabled)
            {
                return context.Config.Forms.Web.LoginUrl;
            }
            else if (context.Config.Claims.Enabled && !context.Config.Forms.Enabled)
            {
                return context.Config.Claims.LoginUrl;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns false when no login URL applies, so the caller can fall back to something else;
        /// otherwise it redirects and ends the request. Throws before anything else if forms and
        /// claims are both enabled.
        /// </summary>
        internal static bool RedirectToLoginPageIfConfigured(this AuthenticationContext context, bool appendReturnUrl, string returnUrlKey)
        {
            ValidateConfiguration(context.Config);

            // With claims on but single sign-on off, the response gets a bare 401 and is ended
            // instead of being sent to a login page.
            if (context.Config.Claims.Enabled && context.Config.Claims.SsoEnabled == false)
            {
                context.HttpResponse.StatusCode = 401;
                context.HttpResponse.End();
            }

            string loginUrl = GetLoginUrlFromConfiguration(context);

            if (string.IsNullOrEmpty(loginUrl))
            {
                return false;
            }

            // Example: "~/Login.aspx" in an application at "/app", requested from
            // "/app/Orders.aspx" with appendReturnUrl true, becomes
            // "/app/Login.aspx?ReturnUrl=%2fapp%2fOrders.aspx".
            string url = ResolveUrl(loginUrl, appendReturnUrl, returnUrlKey);

            Redirect(context.HttpContext, url, true);

            return true;
        }

        /// <summary>
        /// Makes the same forms-or-claims choice as the login URL, but reads the access-denied
        /// settings.
        /// </summary>
        internal static string GetAccessDeniedUrlFromConfiguration(this AuthenticationContext context)
        {
            if (context.Config.Forms.Enabled && !context.Config.Claims.Enabled)
            {
                return context.Config.Forms.Web.AccessDeniedUrl;
            }
            else if (context.Config.Claims.Enabled && !context.Config.Forms.Enabled)
            {
                return context.Config.Claims.AccessDeniedUrl;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Always appends the return URL to the target. Returns false when no access-denied URL
        /// applies, in which case nothing is sent.
        /// </summary>
        internal static bool RedirectToAccessDeniedPageIfConfigured(this AuthenticationContext context, string returnUrlKey)
        {
            ValidateConfiguration(context.Config);

            string accessDeniedUrl = GetAccessDeniedUrlFromConfiguration(context);

            if (string.IsNullOrEmpty(accessDeniedUrl))
            {
                return false;
            }

            string url = ResolveUrl(accessDeniedUrl, true, returnUrlKey);

            Redirect(context.HttpContext, url, true);

            return true;
        }
        /// <summary>
        /// Matches when the request path is the resolved logout path, ignoring case.
        /// </summary>
        internal static bool IsLogoutPageRequest(this AuthenticationContext context)
        {
            string logoutUrl = GetLogoutUrlFromConfiguration(context);

            if (!string.IsNullOrEmpty(logoutUrl))
            {
                // Path-encoded so it compares against the encoded form in Url.AbsolutePath, for
                // example a space becomes %20.
                logoutUrl = HttpUtility.UrlPathEncode(ResolveUrl(logoutUrl, false, "ReturnUrl")).Split('?')[0];

                // Only the path part of the configured URL is compared, so a query string on the
                // logout URL doesn't prevent a match.
                if (string.Equals(context.HttpRequest.Url.AbsolutePath, logoutUrl, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Under claims, an unset logout URL falls back to "~/Logoff.aspx". Forms returns its
        /// setting even when it is empty, and both or neither enabled give an empty string.
        /// </summary>
        private static string GetLogoutUrlFromConfiguration(AuthenticationContext context)
        {
            if ((context.Config.Forms.Enabled) && (!context.Config.Claims.Enabled))
            {
                return context.Config.Forms.Web.LogoutUrl;
            }
            else if ((context.Config.Claims.Enabled) && (!context.Config.Forms.Enabled))
            {
                string url = string.Empty;

                if (string.IsNullOrEmpty(context.Config.Claims.LogoutUrl))
                {
                    url = "~/Logoff.aspx";
                }
                else
                {
                    url = context.Config.Claims.LogoutUrl;
                }

                return url;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Either method alone, or neither, passes; only both enabled throws.
        /// </summary>
        private static void ValidateConfiguration(AuthenticationConfigurationSection config)
        {
            if ((config.Claims.Enabled) && (config.Forms.Enabled))
            {
                throw new InvalidOperationException("Both Forms and Claims-Based authentication is enabled. Only one can be used for login");
            }
        }
        /// <summary>
        /// Redirects only to URLs that UrlUtility.IsLocalUrl accepts; any other URL raises
        /// SecurityException instead of redirecting.
        /// </summary>
        private static void Redirect(HttpContext context, string url, bool endRequest)
        {
            if (UrlUtility.IsLocalUrl(url))
            {
                context.Response.Redirect(url, endRequest);
            }
            else
            {
                throw new SecurityException();
            }
        }
        /// <summary>
        /// App-relative paths ("~/...") become absolute, and other URLs pass through unchanged.
        /// Without a current HttpContext, or when no return URL is wanted, that is the result.
        /// </summary>
        private static string ResolveUrl(string relativeUrl, bool appendReturnUrl, string returnUrlKey)
        {
            string url = VirtualPathUtility.IsAppRelative(relativeUrl) ? VirtualPathUtility.ToAbsolute(relativeUrl) : relativeUrl;

            if (HttpContext.Current == null || appendReturnUrl == false)
            {
                return url;
            }

            // Uses "&" when the URL already has a query, so "/app/Login.aspx?x=1" becomes
            // "/app/Login.aspx?x=1&ReturnUrl=...".
            if (url.IndexOf('?') == -1)
            {
                url += "?";
            }
            else
            {
                url += "&";
            }

            // A return URL already on the current request is carried over as read from
            // QueryString, so a chain of redirects keeps pointing at the first page. Otherwise the
            // URL-encoded raw URL of this request is used.
            string originalUrl = HttpContext.Current.Request.QueryString[returnUrlKey];
            if (string.IsNullOrEmpty(originalUrl))
            {
                url += returnUrlKey + "=" + HttpUtility.UrlEncode(HttpContext.Current.Request.RawUrl);
            }
            else
            {
                url += returnUrlKey + "=" + originalUrl;
            }

            return url;
        }
    }

    /// <summary>
    /// Handles the authentication.
    /// </summary>
    public static class AuthenticationManager
    {
        /// <summary>
        /// Fallback used by RedirectFromLoginPage when the forms default URL is empty.
        /// </summary>
        const string DefaultDefaultUrl = "~/Default.aspx";
        const string DefaultLoginUrl = "~/Login.aspx";
        internal const string DefaultLogoffUrl = "~/Logoff.aspx";
        /// <summary>
        /// Fallback used by the private RedirectToAccessDeniedPage when no access-denied URL
        /// applies.
        /// </summary>
        const string DefaultAccessDeniedUrl = "~/AccessDenied.aspx";
        const string OriginalUserNameKey = "SqOriginalUserName";
        /// <summary>
        /// Query key for the return URL; the two-argument ResolveUrl below writes the same name
        /// literally.
        /// </summary>
        internal const string ReturnUrlKey = "ReturnUrl";
        const string PostAuthenticateRedirectUrlKey = "__sqPostAuthenticateRedirectUrl";

        /// <summary>
        /// Occurs when authentication token was issued (user logged in).
        /// </summary>
        public static event EventHandler LoggedIn;
        /// <summary>
        /// Occurs when authentication token was revoked (user logged out).
        /// </summary>
        public static event EventHandler LoggedOut;
        /// <summary>
        /// Occurs when delegation state changed.
        /// </summary>
        public static event EventHandler DelegationChanged;

        /// <summary>
        /// Looked up by name in the assembly that defines ScriptServiceAttribute.
        /// IsRestClientProxyRequest matches handlers whose type is nested in this type.
        /// </summary>
        static readonly Type scriptHandlerFactoryType = typeof(ScriptServiceAttribute).Assembly.GetType("System.Web.Script.Services.ScriptHandlerFactory");
        /// <summary>
        /// Read once when the type initializes: login redirects carry a return URL only when claims
        /// is enabled and forms is not. Configuration changes made after that point are not seen.
        /// </summary>
        static bool appendReturnUrl = ConfigUtil.GetAuthentication().Claims.Enabled && !ConfigUtil.GetAuthentication().Forms.Enabled;

        static string scriptResourceAbsolutePath;
        /// <summary>
        /// Absolute path of the script resource handler, resolved on first use and then cached;
        /// IsScriptResourceRequest compares FilePath against it.
        /// </summary>
        static string ScriptResourceAbsolutePath
        {
            get
            {
                if (scriptResourceAbsolutePath == null)
                {
                    scriptResourceAbsolutePath = VirtualPathUtility.ToAbsolute("~/ScriptResource.axd");
                }
                return scriptResourceAbsolutePath;
            }
        }
        static string webResourceAbsolutePath;
        /// <summary>
        /// The web resource handler path, cached the same way for IsWebResourceRequest.
        /// </summary>
        static string WebResourceAbsolutePath
        {
            get
            {
                if (webResourceAbsolutePath == null)
                {
                    webResourceAbsolutePath = VirtualPathUtility.ToAbsolute("~/WebResource.axd");
                }
                return webResourceAbsolutePath;
            }
        }

        /// <summary>
        /// Gets the logged in user.
        /// </summary>
        /// <value>The logged in user.</value>
        public static AuthenticatedUser LoggedInUser
        {
            get { return GetLoggedInUser(); }
        }

        /// <summary>
        /// Tries to login current HttpContext.
        /// </summary>
        /// <returns>True if login was successful.</returns>
        public static bool Login()
        {
            HttpContext context = HttpContext.Current;

            // Without a current request, sign-in fails with false rather than throwing.
            if (context == null)
            {
                return false;
            }

            return Login(new AuthenticationContext(context));
        }

        /// <summary>
        /// Tries to login with username and password.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns>True if login was successful.</returns>
        public static bool Login(string username, string password)
        {
            return Login(username, password, false);
        }
        /// <summary>
        /// Tries to login with username and password creating cookie with/without expiration.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="isPersistent">if set to true [is persistent].</param>
        /// <returns>True if login was successful</returns>
        public static bool Login(string username, string password, bool isPersistent)
        {
            HttpContext context = HttpContext.Current;

            if (context == null)
            {
                return false;
            }

            return Login(username, password, isPersistent, new AuthenticationContext(context));
        }

        /// <summary>
        /// Logs out.
        /// </summary>
        public static void Logout()
        {
            // Without a current request this method does nothing.
            if (HttpContext.Current == null)
            {
                return;
            }

            Logout(new AuthenticationContext(HttpContext.Current));
        }

        /// <summary>
        /// Sets the delegation.
        /// </summary>
        /// <param name="userInfo">The user info.</param>
        /// <exception cref="System.InvalidOperationException">Delegation service not loaded.</exception>
        public static void SetDelegate(IUserInfo userInfo)
        {
            SetDelegationAction(() => DelegationServiceSetDelegate(userInfo));
        }
        /// <summary>
        /// Resets the delegation.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Delegation service not loaded.</exception>
        public static void ResetDelegate()
        {
            SetDelegationAction(() => DelegationServiceResetDelegate());
        }
        /// <summary>
        /// Does nothing without a current request. DelegationChanged is raised only after the
        /// action returns, so an exception from the delegation service skips the event.
        /// </summary>
        private static void SetDelegationAction(Action delegationAction)
        {
            if (HttpContext.Current == null)
            {
                return;
            }
            delegationAction();
            if (DelegationChanged != null)
            {
                DelegationChanged(null, EventArgs.Empty);
            }
        }
        private static void DelegationServiceResetDelegate()
        {
            WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IDelegationService>().ResetDelegate();
        }
        private static void DelegationServiceSetDelegate(IUserInfo userinfo)
        {
            WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IDelegationService>().SetDelegate(userinfo);
        }

        /// <summary>
        /// Redirects to AccessDenied page (configured) and ends the request.
        /// </summary>
        public static void RedirectToAccessDeniedPage()
        {
            RedirectToAccessDeniedPage(true);
        }

        /// <summary>
        /// Redirects to AccessDenied page (configured). Request is ended if specified. 
        /// </summary>
        /// <param name="endRequest">if set to true ends request</param>
        public static void RedirectToAccessDeniedPage(bool endRequest)
        {
            // The configuration is checked before the context, so having both forms and claims
            // enabled throws even outside a request.
            ValidateConfiguration(ConfigUtil.GetAuthentication());

            HttpContext context = HttpContext.Current;

            if (context == null)
            {
                throw Utility.ThrowUtil.HttpContextRequired();
            }

            RedirectToAccessDeniedPage(new AuthenticationContext(context), endRequest);
        }

        /// <summary>
        /// A request that carries the session cookie is first signed in with its kept session. A
        /// request that skips authentication on the logout page is still signed out after
        /// re-creating the user's context. Other skipped requests restore the context and may renew
        /// the token. All remaining requests go through Login.
        /// </summary>
        internal static void OnAuthenticateRequest(AuthenticationContext context)
        {
            HttpSecurityContextStore.EnsureInitialized();
            // Resuming the session first lets a valid session cookie put a user in Items.
            // ShouldSkipAuthentication then sees that user as already signed in, so Login isn't
            // called and the session isn't logged out.
            ResumeSession(context);

            if (ShouldSkipAuthentication(context))
            {
                AuthenticatedUser loggedInUser;
                if (context.IsLogoutPageRequest())
                {
                    // The user restored from the session, if any, gets a security context before
                    // Logout runs. Logout still runs when no user was restored.
                    loggedInUser = LoggedInUser;
                    if (loggedInUser != null)
                    {
                        Impersonate(context.HttpContext, loggedInUser);
                    }

                    Logout(context);
                }
                else
                {
                    loggedInUser = LoggedInUser;

                    if (loggedInUser != null)
                    {
                        Impersonate(context.HttpContext, loggedInUser);
                        // Token renewal happens only on skipped requests that already have a user;
                        // see RenewToken for the rule that decides when.
                        RenewToken(loggedInUser, context);
                    }
                }
            }
            else
            {
                Login(context);
            }
        }

        internal static void OnEndRequest(AuthenticationContext context)
        {
            // Impersonation is undone at the end of each request. The cookie is written only if
            // the request carries a session mark.
            UndoImpersonation();
            WriteSessionCookie(context);
        }

        /// <summary>
        /// The web section's session settings; their defaults when the section isn't declared.
        /// </summary>
        static SessionConfigurationElement SessionConfiguration
        {
            // A new default element is built on every read while the web section is missing.
            get { return WebConfigurationSection.Current != null ? WebConfigurationSection.Current.Session : new SessionConfigurationElement(); }
        }

        /// <summary>
        /// Signs the request in with the session its cookie names, through a
        /// <see cref="SessionAuthenticationToken"/>. A session the service refuses (ended, expired
        /// or unknown) marks the request to expire the cookie.
        /// </summary>
        static void ResumeSession(AuthenticationContext context)
        {
            SessionConfigurationElement config = SessionConfiguration;
            // With sessions disabled the cookie is ignored and nothing is resumed.
            HttpCookie cookie = config.Enabled ? context.HttpRequest.Cookies[config.SessionCookieName] : null;
            if (cookie == null || string.IsNullOrEmpty(cookie.Value))
            {
                return;
            }

            // The cookie value is passed as the session id. A non-null user is placed in the same
            // Items slot that GetLoggedInUser reads.
            AuthenticatedUser user = GetAuthenticationService().Authenticate(new SessionAuthenticationToken(new SessionAuthenticationTokenData { Id = cookie.Value }));
            if (user != null)
            {
                context.HttpContext.Items["AuthenticatedUser"] = user;
            }
            else
            {
                // No user means the service refused the session, so OnEndRequest will send the
                // cookie back expired.
                context.HttpContext.Items["SequenceSessionActionState"] = SequenceSessionActionState.Expire;
            }
        }

        /// <summary>
        /// Reads the request's session mark: Issue sends the signed-in user's session id in the
        /// cookie the web section names, Expire sends that cookie expired.
        /// </summary>
        static void WriteSessionCookie(AuthenticationContext context)
        {
            object state = context.HttpContext.Items["SequenceSessionActionState"];
            SessionConfigurationElement config = SessionConfiguration;
            // When there is no mark, or sessions are disabled, the response is left untouched.
            if (state == null || !config.Enabled)
            {
                return;
            }

            // Path, Secure and domain come from the web section. HttpOnly is always set, and the
            // domain only when one is configured.
            HttpCookie cookie = new HttpCookie(config.SessionCookieName, string.Empty) { Path = config.SessionCookiePath, Secure = config.SessionCookieSecure, HttpOnly = true };
            if (!string.IsNullOrEmpty(config.SessionCookieDomain))
            {
                cookie.Domain = config.SessionCookieDomain;
            }

            switch ((SequenceSessionActionState)state)
            {
                case SequenceSessionActionState.Issue:
                    // Only token info of type SessionAuthenticationTokenData carries an id; for
                    // any other token no cookie is written.
                    var session = LoggedInUser != null ? LoggedInUser.TokenInfo as SessionAuthenticationTokenData : null;
                    if (session == null)
                    {
                        return;
                    }
                    cookie.Value = session.Id;
                    break;
                case SequenceSessionActionState.Expire:
                    // A date a year in the past makes the browser drop the cookie.
                    cookie.Expires = DateTime.UtcNow.AddYears(-1);
                    break;
                default:
                    return;
            }

            // Set replaces a cookie of the same name that was already added to this response.
            context.HttpResponse.Cookies.Set(cookie);
        }

        /// <summary>
        /// Signs in from the request itself through the authentication service. An existing user is
        /// removed first, which logs out its session and marks the cookie to expire; a successful
        /// sign-in then overwrites that mark with Issue. Returns true only when a user was
        /// authenticated.
        /// </summary>
        static bool Login(AuthenticationContext context)
        {
            HttpContext httpContext = context.HttpContext;

            if (LoggedInUser != null)
            {
                RemoveLoggedInUser(context);
            }

            IAuthenticationService authenticationService = GetAuthenticationService();
            AuthenticatedUser loggedIn = authenticationService.Authenticate();

            // A post-authentication redirect stored in Items runs before the outcome is checked,
            // whether or not a user was authenticated.
            context.RedirectToPostAuthenticateUrlIfSet();

            // With no user, a configured login page takes priority over both the Basic challenge
            // and the access-denied page.
            if (loggedIn == null && context.RedirectToLoginPageIfConfigured(appendReturnUrl, ReturnUrlKey) == true)
            {
                return false;
            }

            if (loggedIn != null)
            {
                SetLoggedInUser(httpContext, loggedIn);

                // A user who has just signed in on the login page is sent on to the return URL.
                if (IsLoginPageRequest(context))
                {
                    RedirectFromLoginPage(context);
                }
                return true;
            }
            else
            {
                if (context.Config.Basic.Enabled)
                {
                    // Basic authentication answers with a 401 challenge, and control falls through
                    // to return false.
                    ResponseBasicCredentialsRequest(context);
                }
                else
                {
                    context.RedirectToAccessDeniedPageIfConfigured(ReturnUrlKey);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Signs in with a username token. A non-empty password is encoded by the engine's
        /// IObsService before it goes into the token; an empty or null password is passed as is.
        /// The redirect away from the login page happens only under forms authentication.
        /// </summary>
        static bool Login(string username, string password, bool isPersistent, AuthenticationContext context)
        {
            if (LoggedInUser != null)
            {
                RemoveLoggedInUser(context);
            }

            AuthenticationConfigurationSection config = context.Config;

            if (!string.IsNullOrEmpty(password))
            {
                password = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IObsService>().EncodePassword(password);
            }

            UsernameAuthenticationToken authenticationToken = new UsernameAuthenticationToken(username, password, isPersistent);

            AuthenticatedUser loggedIn = GetAuthenticationService().Authenticate(authenticationToken);

            if (loggedIn != null)
            {
                SetLoggedInUser(context.HttpContext, loggedIn);

                if (config.Forms.Enabled)
                {
                    if (IsLoginPageRequest(context))
                    {
                        RedirectFromLoginPage(context);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the user first, then follows a stored post-logout redirect if there is one.
        /// Under forms, the user is sent to the login page unless this request is the logout page
        /// itself. Otherwise, when Basic is enabled, a 401 challenge is sent.
        /// </summary>
        static void Logout(AuthenticationContext context)
        {
            RemoveLoggedInUser(context);

            context.RedirectToPostLogoutUrlIfSet();

            if (context.Config.Forms.Enabled && !context.IsLogoutPageRequest())
            {
                context.RedirectToLoginPageIfConfigured(appendReturnUrl, ReturnUrlKey);
            }
            else if (context.Config.Basic.Enabled)
            {
                ResponseBasicCredentialsRequest(context);
            }
        }

        /// <summary>
        /// Falls back to "~/AccessDenied.aspx" when no access-denied URL applies. The return URL is
        /// always appended, and endRequest is passed on to Response.Redirect.
        /// </summary>
        static void RedirectToAccessDeniedPage(AuthenticationContext context, bool endRequest)
        {
            string accessDeniedUrl = context.GetAccessDeniedUrlFromConfiguration();

            if (string.IsNullOrEmpty(accessDeniedUrl))
            {
                accessDeniedUrl = DefaultAccessDeniedUrl;
            }

            Redirect(context.HttpContext, ResolveUrl(accessDeniedUrl, true), endRequest);
        }

        /// <summary>
        /// Case-insensitive match of the request path against the login page path. Throws if forms
        /// and claims are both enabled.
        /// </summary>
        static bool IsLoginPageRequest(AuthenticationContext context)
        {
            ValidateConfiguration(context.Config);

            string loginUrl = context.GetLoginUrlFromConfiguration();

            if (!string.IsNullOrEmpty(loginUrl))
            {
                // The query part is cut off so only the path is compared. For example,
                // "~/Login.aspx?x=1" in an application at "/app" gives "/app/Login.aspx".
                loginUrl = HttpUtility.UrlPathEncode(ResolveUrl(loginUrl, false)).Split('?')[0];

                if (string.Equals(context.HttpRequest.Url.AbsolutePath, loginUrl, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        static void ValidateConfiguration(AuthenticationConfigurationSection config)
        {
            if ((config.Claims.Enabled) && (config.Forms.Enabled))
            {
                throw new InvalidOperationException("Both Forms and Claims-Based authentication is enabled. Only one can be used for login");
            }
        }

        /// <summary>
        /// Uses the same path comparison as the login page check, but against the access-denied
        /// URL. Unlike that check, it does not validate the configuration.
        /// </summary>
        static bool IsAccessDeniedPageRequest(AuthenticationContext context)
        {
            string accessDeniedUrl = context.GetAccessDeniedUrlFromConfiguration();

            if (!string.IsNullOrEmpty(accessDeniedUrl))
            {
                accessDeniedUrl = HttpUtility.UrlPathEncode(ResolveUrl(accessDeniedUrl, false)).Split('?')[0];

                if (string.Equals(context.HttpRequest.Url.AbsolutePath, accessDeniedUrl, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// True when OCA is enabled and the query has an "auth" parameter. Such requests go through
        /// Login even when the user's token is still valid.
        /// </summary>
        static bool IsOcaRequest(HttpContext context)
        {
            return ConfigUtil.GetAuthentication().Oca.Enabled
                && context.Request.QueryString["auth"] != null;
        }

        /// <summary>
        /// Follows the same rule as the extension's private copy, with claims falling back to
        /// DefaultLogoffUrl.
        /// </summary>
        static string GetLogoutUrlFromConfiguration(AuthenticationContext context)
        {
            if ((context.Config.Forms.Enabled) && (!context.Config.Claims.Enabled))
            {
                return context.Config.Forms.Web.LogoutUrl;
            }
            else if ((context.Config.Claims.Enabled) && (!context.Config.Forms.Enabled))
            {
                string url = string.Empty;

                if (string.IsNullOrEmpty(context.Config.Claims.LogoutUrl))
                {
                    url = DefaultLogoffUrl;
                }
                else
                {
                    url = context.Config.Claims.LogoutUrl;
                }

                return url;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the forms default URL even under claims authentication. An empty value falls back
        /// to "~/Default.aspx".
        /// </summary>
        static string GetDefaultUrlFromConfigurationOrDefault(AuthenticationContext context)
        {
            string url = context.Config.Forms.Web.DefaultUrl;

            if (string.IsNullOrEmpty(url))
            {
                url = DefaultDefaultUrl;
            }

            return url;
        }
        static void RedirectFromLoginPage(AuthenticationContext context)
        {
            string returnUrl = context.HttpRequest.QueryString[ReturnUrlKey];
            // A missing or root ("/") return URL goes to the default page. Any other value is
            // URL-decoded, and Redirect then checks that it is local.
            if (string.IsNullOrEmpty(returnUrl) || (returnUrl == "/"))
            {
                returnUrl = ResolveUrl(GetDefaultUrlFromConfigurationOrDefault(context), false);
            }
            else
            {
                returnUrl = HttpUtility.UrlDecode(returnUrl);
            }

            Redirect(context.HttpContext, returnUrl, true);
        }

        static void Redirect(HttpContext context, string url, bool endRequest)
        {
            if (UrlUtility.IsLocalUrl(url))
            {
                context.Response.Redirect(url, endRequest);
            }
            else
            {
                throw new SecurityException();
            }
        }
        /// <summary>
        /// Sends a Basic challenge with the configured realm, for example a realm of Intranet gives
        /// WWW-Authenticate: Basic Realm="Intranet". A failure from Clear is ignored so the status
        /// and header are still set. CompleteRequest skips ahead to the end of the pipeline.
        /// </summary>
        static void ResponseBasicCredentialsRequest(AuthenticationContext context)
        {
            var response = context.HttpResponse;
            try
            {
                response.Clear();
            }
            catch { }
            response.StatusCode = 401;
            response.StatusDescription = "Access Denied";
            response.AppendHeader("WWW-Authenticate", "Basic Realm=\"" + ConfigUtil.GetAuthentication().Basic.Realm + "\"");
            context.HttpApplication.CompleteRequest();
        }

        /// <summary>
        /// Works like the extension's ResolveUrl with the key fixed to "ReturnUrl".
        /// </summary>
        static string ResolveUrl(string relativeUrl, bool appendReturnUrl)
        {
            string url = VirtualPathUtility.IsAppRelative(relativeUrl) ? VirtualPathUtility.ToAbsolute(relativeUrl) : relativeUrl;
            
            if (HttpContext.Current == null || appendReturnUrl == false)
            {
                return url;
            }

            if (url.IndexOf('?') == -1)
            {
                url += "?";
            }
            else
            {
                url += "&";
            }

            string originalUrl = HttpContext.Current.Request.QueryString[ReturnUrlKey];
            if (string.IsNullOrEmpty(originalUrl))
            {
                url += "ReturnUrl=" + HttpUtility.UrlEncode(HttpContext.Current.Request.RawUrl);
            }
            else
            {
                url += "ReturnUrl=" + originalUrl;
            }

            return url;
        }

        /// <summary>
        /// Renews once more of the token's lifetime has passed than remains. Example: ValidFrom
        /// 10:00 and ValidTo 11:00, checked at 10:31, gives 31 minutes passed against 29 remaining,
        /// so Renew is called; at 10:20 nothing happens. Renewal needs an authentication service
        /// that also implements ISessionAuthenticationService.
        /// </summary>
        static void RenewToken(AuthenticatedUser user, AuthenticationContext context)
        {
            DateTime now = DateTime.UtcNow;
            TimeSpan passedSpan = now - user.TokenInfo.ValidFrom;
            TimeSpan remainingSpan = user.TokenInfo.ValidTo - now;

            if (passedSpan > remainingSpan)
            {
                ISessionAuthenticationService sessionAuthenticationService = GetAuthenticationService() as ISessionAuthenticationService;

                if (sessionAuthenticationService != null)
                {
                    sessionAuthenticationService.Renew();
                }
            }
        }

        /// <summary>
        /// The user lives only in the current request's Items. Returns null without a request or
        /// when nobody is signed in.
        /// </summary>
        static AuthenticatedUser GetLoggedInUser()
        {
            HttpContext context = HttpContext.Current;

            if (context == null)
            {
                return null;
            }

            return context.Items["AuthenticatedUser"] as AuthenticatedUser;
        }

        /// <summary>
        /// Marks the request with Issue so OnEndRequest writes the session cookie. Then sets up the
        /// user's security context and raises LoggedIn with a null sender.
        /// </summary>
        static void SetLoggedInUser(HttpContext context, AuthenticatedUser user)
        {
            context.Items["AuthenticatedUser"] = user;
            context.Items["SequenceSessionActionState"] = SequenceSessionActionState.Issue;

            Impersonate(context, user);

            if (LoggedIn != null)
            {
                LoggedIn(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The session is logged out before the per-request user is removed, and the request is
        /// marked to expire the session cookie. LoggedOut fires even if no user was signed in.
        /// </summary>
        static void RemoveLoggedInUser(AuthenticationContext context)
        {
            ISessionAuthenticationService sessionAuthenticationService = GetAuthenticationService() as ISessionAuthenticationService;

            if (sessionAuthenticationService != null)
            {
                sessionAuthenticationService.Logout();
            }

            context.HttpContext.Items.Remove("AuthenticatedUser");
            context.HttpContext.Items["SequenceSessionActionState"] = SequenceSessionActionState.Expire;
            
            // Impersonation is undone here as well as in OnEndRequest.
            UndoImpersonation();

            if (LoggedOut != null)
            {
                LoggedOut(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The configuration's Impersonate flag chooses between impersonating the user and only
        /// creating a security context for them.
        /// </summary>
        static void Impersonate(HttpContext context, AuthenticatedUser user)
        {
            if (ConfigUtil.GetAuthentication().Impersonate)
            {
                HttpSecurityContextStore.ImpersonateInternal(context, user);
            }
            else
            {
                HttpSecurityContextStore.CreateContextInternal(context, user);
            }
        }

        static void UndoImpersonation()
        {
            HttpSecurityContextStore.UndoImpersonationInternal();
        }

        /// <summary>
        /// Skips Login for requests flagged SkipAuthorization, the script and web resource
        /// handlers, REST client proxy scripts, and any .js file. It also skips a signed-in user
        /// whose token is still valid, unless the request is an OCA one. When authentication is
        /// disabled everything is skipped; when it is enabled, so are the login, logout and
        /// access-denied pages. The checks short-circuit in order, and IsLoginPageRequest throws
        /// when forms and claims are both enabled.
        /// </summary>
        static bool ShouldSkipAuthentication(AuthenticationContext context)
        {
            HttpContext httpContext = context.HttpContext;

            bool result =
                httpContext.SkipAuthorization ||
                IsScriptResourceRequest(httpContext) ||
                IsWebResourceRequest(httpContext) ||
                IsRestClientProxyRequest(httpContext) ||
                IsJavaScriptRequest(httpContext) ||
                (LoggedInUser != null
                && LoggedInUser.TokenInfo.ValidTo > DateTime.UtcNow
                && !IsOcaRequest(httpContext)) ||
                !(
                context.Config.Enabled &&
                !IsLoginPageRequest(context) && !context.IsLogoutPageRequest() &&
                !IsAccessDeniedPageRequest(context));
            return result;
        }

        static bool IsJavaScriptRequest(HttpContext context)
        {
            // FilePath excludes PathInfo and the query, so "/app/a.js" requested with "?v=2" still
            // matches.
            string path = context.Request.FilePath;
            return !string.IsNullOrEmpty(path) && path.EndsWith(".js", StringComparison.OrdinalIgnoreCase);
        }

        static bool IsScriptResourceRequest(HttpContext context)
        {
            string path = context.Request.FilePath;
            return !string.IsNullOrEmpty(path) && string.Equals(path, ScriptResourceAbsolutePath, StringComparison.OrdinalIgnoreCase);
        }

        static bool IsWebResourceRequest(HttpContext context)
        {
            string path = context.Request.FilePath;
            return !string.IsNullOrEmpty(path) && string.Equals(path, WebResourceAbsolutePath, StringComparison.OrdinalIgnoreCase);
        }

        static bool IsRestClientProxyRequest(HttpContext context)
        {
            // Matches a handler whose type is nested in ScriptHandlerFactory when PathInfo is
            // "/js" or "/jsdebug", as in "/app/Service.asmx/js".
            IHttpHandler handler = context.Handler;
            if (handler != null)
            {
                Type handlerType = handler.GetType();
                if ((handlerType.IsNested) && (handlerType.DeclaringType == scriptHandlerFactoryType))
                {
                    return IsRestClientProxyRequest(context.Request.PathInfo);
                }
            }
            return false;
        }

        static bool IsRestClientProxyRequest(string pathInfo)
        {
            return string.Equals(pathInfo, "/js", StringComparison.OrdinalIgnoreCase)
                || IsRestClientProxyDebugRequest(pathInfo);
        }

        static bool IsRestClientProxyDebugRequest(string pathInfo)
        {
            return string.Equals(pathInfo, "/jsdebug", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each call fetches the service from the engine held by WorkflowEngineHttpModule.
        /// </summary>
        static IAuthenticationService GetAuthenticationService()
        {
            return WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IAuthenticationService>();
        }
    }
}

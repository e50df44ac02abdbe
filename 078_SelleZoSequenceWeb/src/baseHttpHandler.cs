/*
 * Base class for the application's HTTP handlers. ProcessRequest stores the request and response
 * in fields and authenticates the caller before a subclass does its own work, so subclasses call
 * base.ProcessRequest first. The authenticated user is cached in HttpContext.Items, so later
 * handlers in the same request skip the authentication service.
 */
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

using System.Security.Principal;
using System.Threading;
using System.Web;

namespace SelleZo.Sequence.Web
{
    public abstract class BaseHttpHandler : IHttpHandler
    {
        /// <summary>
        /// Request for the current HttpHandler
        /// </summary>
        protected HttpRequest Request;
        /// <summary>
        /// Response for the current HttpHandler
        /// </summary>
        protected HttpResponse Response;

        /// <summary>
        /// If overrode and set to true and for "ASHX" files a single instance of the class is used for every request. This means that
        /// <ul>
        /// <li>No seesion state is available</li>
        /// <li>The implementation must be threadsafe</li>
        /// </ul>
        /// </summary>
        public virtual bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// Must be overridden is subclasses with the desired HTTP-handling functionality
        /// </summary>
        public virtual void ProcessRequest(HttpContext context)
        {
            Request = context.Request;
            Response = context.Response;

            AuthenticateUser(context);
        }

        /// <summary>
        /// A user already stored in Items under AuthenticatedUser is reused and only placed on the
        /// thread. Otherwise the engine's authentication service is asked, and if it returns no
        /// user the client is sent to the login page.
        /// </summary>
        private void AuthenticateUser(HttpContext context)
        {
            AuthenticatedUser authUser = null;

            if (context.Items["AuthenticatedUser"] != null)
            {
                // If the stored item is not an AuthenticatedUser, the cast yields null and the
                // thread principal becomes null.
                authUser = context.Items["AuthenticatedUser"] as AuthenticatedUser;
                Thread.CurrentPrincipal = authUser;
                return;
            }

            IAuthenticationService authenticationService = WorkflowEngineHttpModule.Engine.GetService<IAuthenticationService>();
            authUser = authenticationService.Authenticate();

            if (authUser == null)
            {
                // Redirect with endResponse true ends the response, so the subclass's own handling
                // is not reached for an unauthenticated caller.
                Response.Redirect("~/_layouts/FormLogin.aspx", true);
                return;
            }

            context.Items["AuthenticatedUser"] = authUser;
            context.User = authUser;
            Thread.CurrentPrincipal = authUser;
        }
    }
}

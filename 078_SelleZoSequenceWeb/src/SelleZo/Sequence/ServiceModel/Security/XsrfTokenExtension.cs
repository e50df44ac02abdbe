/*
 * Adds cross-site request forgery token checks to WCF services and hands out the tokens. The
 * service-level attribute puts an inspector on every endpoint, so each incoming message is
 * checked. The operation-level attribute puts the same inspector in front of a single operation's
 * calls. Checks run only when the web section enables XSRF protection on services, and they run
 * inside a security context built from the signed-in user. XsrfTokenService issues tokens and may
 * swap the thread principal for the duration of its lifetime.
 */
using System;
using System.ServiceModel.Configuration;
using System.ServiceModel.Activation;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Web;
using SelleZo.Sequence.Web.Configuration;
using System.Security.Principal;
using System.Threading;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.ServiceModel.Security
{
    public sealed class XsrfTokenDispatchMessageInspector : IDispatchMessageInspector, IParameterInspector
    {
        /// <summary>
        /// Read once per type initialization, so configuration changes made after first use are not
        /// seen. A missing web section disables the checks.
        /// </summary>
        static readonly bool xsrfEnabled = InitializeXsrf();
        void Validate(HttpContext httpContext)
        {
            XsrfProtectionTokenValidator.Validate(httpContext);
        }
        
        public XsrfTokenDispatchMessageInspector()
		{
		}

        static bool InitializeXsrf()
        {
            WebConfigurationSection webConfig = WebConfigurationSection.Current;
            return webConfig != null && webConfig.Security.XsrfProtection.EnabledOnServices;
        }

        #region IDispatchMessageInspector Members

        /// <summary>
        /// Returns null as correlation state, since BeforeSendReply has nothing to do with it.
        /// </summary>
        object IDispatchMessageInspector.AfterReceiveRequest(ref System.ServiceModel.Channels.Message request, System.ServiceModel.IClientChannel channel, System.ServiceModel.InstanceContext instanceContext)
        {
            if (xsrfEnabled)
            {
                // The context built from AuthenticationManager's per-request user is disposed as
                // soon as Validate returns or throws.
                using (SelleZo.Sequence.Security.SecurityManager.CreateContext(AuthenticationManager.LoggedInUser))
                {
                    HttpContext httpContext = HttpContext.Current;
                    Validate(httpContext);
                }
            }

            return null;
        }

        void IDispatchMessageInspector.BeforeSendReply(ref System.ServiceModel.Channels.Message reply, object correlationState)
        {
        }

        #endregion

        #region IParameterInspector Members

        void IParameterInspector.AfterCall(String operationName, object[] outputs, object returnValue, object correlationState)
        {
        }

        /// <summary>
        /// Same check as the message hook, applied before a single operation's parameters are
        /// dispatched.
        /// </summary>
        object IParameterInspector.BeforeCall(String operationName, object[] inputs)
        {
            if (xsrfEnabled)
            {
                using (SelleZo.Sequence.Security.SecurityManager.CreateContext(AuthenticationManager.LoggedInUser))
                {
                    HttpContext httpContext = HttpContext.Current;
                    Validate(httpContext);
                }
            }

            return null;
        }

        #endregion
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class XsrfTokenBehaviorAttribute : Attribute, IServiceBehavior
    {
        void IServiceBehavior.AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// Adds a separate inspector to each endpoint of each channel dispatcher on the host.
        /// </summary>
        void IServiceBehavior.ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher cd in serviceHostBase.ChannelDispatchers)
            {
                foreach (EndpointDispatcher ed in cd.Endpoints)
                {
                    ed.DispatchRuntime.MessageInspectors.Add(new XsrfTokenDispatchMessageInspector());
                }
            }
        }

        void IServiceBehavior.Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class XsrfTokenOperationBehaviorAttribute : Attribute, IOperationBehavior
    {
        void IOperationBehavior.AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        void IOperationBehavior.ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        void IOperationBehavior.ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            dispatchOperation.ParameterInspectors.Add(new XsrfTokenDispatchMessageInspector());
        }

        void IOperationBehavior.Validate(OperationDescription operationDescription)
        {
        }
    }

    /// <summary>
    /// Required compatibility mode means the service runs only with ASP.NET compatibility enabled,
    /// which GetXsrfToken and the constructor rely on for HttpContext.Current.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class XsrfTokenService : IXsrfTokenService, IDisposable
    {
        IPrincipal originalPrincipal;
        SecurityContext securityContext;

        /// <summary>
        /// When SecurityManager already has an authenticated user nothing is changed, and Dispose
        /// has nothing to undo because securityContext stays null. Otherwise the thread principal
        /// is saved and replaced, and a context is built from the request's user.
        /// </summary>
        public XsrfTokenService()
        {
            if (SecurityManager.CurrentAuthenticatedUser != null)
            {
                return;
            }

            originalPrincipal = Thread.CurrentPrincipal;
            Thread.CurrentPrincipal = SecurityManager.CurrentUser;
            securityContext = SecurityManager.CreateContext(HttpContext.Current.User);
        }

        public String GetXsrfToken()
        {
            XsrfProtectionTokenGenerator xsrfClient = new XsrfProtectionTokenGenerator();
            // Generates a token for the current request with a new generator each call.
            return xsrfClient.GetXsrfToken(true, System.Web.HttpContext.Current, null);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Restores the saved principal only when the constructor created a context, and clears the
        /// field so a second Dispose does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && securityContext != null)
            {
                securityContext.Dispose();
                securityContext = null;

                Thread.CurrentPrincipal = originalPrincipal;
            }
        }
        #endregion
    }
}

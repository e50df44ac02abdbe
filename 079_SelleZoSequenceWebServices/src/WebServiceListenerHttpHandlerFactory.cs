using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Services.Protocols;
using SelleZo.Sequence.Web.Services.Utility;

namespace SelleZo.Sequence.Web.Services
{
    /// <summary>
    /// Defines a Web service listener ASMX handler.
    /// </summary>
    public sealed class WebServiceListenerHttpHandlerFactory : IHttpHandlerFactory
    {
        private WebServiceHandlerFactory factory;

        /// <summary>
        /// Initializes static members of the <see cref="WebServiceListenerHttpHandlerFactory" /> class.
        /// </summary>
        static WebServiceListenerHttpHandlerFactory()
        {
            // Runs once per AppDomain, before the first handler is created, so that the virtual
            // paths of listeners resolve.
            HostingEnvironment.RegisterVirtualPathProvider(new WebServiceListenerVirtualPathProvider());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServiceListenerHttpHandlerFactory" /> class.
        /// </summary>
        public WebServiceListenerHttpHandlerFactory()
        {
            this.factory = new WebServiceHandlerFactory();
        }

        /// <summary>
        /// Enables an HTTP Web Service listener ASMX handler factory to return an instance of the <see cref="IHttpHandler" /> interface to process a request.
        /// </summary>
        /// <param name="context">An instance of the <see cref="HttpContext" /> object that provides references to the intrinsic server objects (for example, Request, Response, Session, and Server) that are used to service HTTP requests.</param>
        /// <param name="requestType">The HTTP data transfer method (GET or POST) that the Web Service client uses.</param>
        /// <param name="url">The <see cref="P:HttpRequest.RawUrl" /> of the requested resource.</param>
        /// <param name="pathTranslated">The <see cref="P:HttpRequest.PhysicalApplicationPath" /> to the requested resource.</param>
        /// <returns>An instance of a class that implements the <see cref="IHttpHandler" /> interface.</returns>
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            // Every request loads the full listener list and compares the URLs case-insensitively.
            WebServiceListenerDefinition definition = WebServiceListenerDefinition.GetWebServiceListeners(WorkflowEngineHttpModule.Engine)
                .FirstOrDefault(d => string.Compare(PathUtil.ToAbsolute(d.Url), url, true) == 0);

            if (definition != null)
            {
                // && binds tighter than ||, so RemoteServer alone allows any caller, local or
                // remote. LocalServer only adds local callers.
                if (context.Request.IsLocal && (definition.AccessFlags & WebServiceListenerAccessFlags.LocalServer) != 0
                    || (definition.AccessFlags & WebServiceListenerAccessFlags.RemoteServer) != 0)
                {
                    // The scope has to be set before the handler is built so that the listener
                    // call can find its definition.
                    WebReferenceDefinitionScope.Create(definition);

                    return factory.GetHandler(context, requestType, PathUtil.AsmxToSqasmx(url), pathTranslated);
                }
            }

            // Unknown URLs and callers without access get null, not a handler.
            return null;
        }

        /// <summary>
        /// Enables the factory to reuse an existing handler instance.
        /// </summary>
        /// <param name="handler">The handler to release.</param>
        public void ReleaseHandler(IHttpHandler handler)
        {
            this.factory.ReleaseHandler(handler);
        }
    }
}

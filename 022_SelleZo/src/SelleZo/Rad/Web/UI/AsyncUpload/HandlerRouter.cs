using System;
using System.Collections.Generic;
using System.Web;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Hands a request of the web resource handler to the handler registered under the request's
    /// "type" query value (the async upload's router key).
    /// </summary>
    public class HandlerRouter
    {
        private Dictionary<string, Func<IHttpHandler>> handlers;

        protected Dictionary<string, Func<IHttpHandler>> Handlers
        {
            get
            {
                if (handlers == null)
                {
                    handlers = new Dictionary<string, Func<IHttpHandler>>();
                    PopulateHandlers();
                }
                return handlers;
            }
        }

        protected virtual void PopulateHandlers()
        {
            handlers.Add(RadAsyncUpload.HandlerRouterKey, () => new AsyncUploadHandler());
        }

        /// <summary>True when a registered handler took the request.</summary>
        public bool ProcessHandler(HttpContext context)
        {
            string key = context.Request.QueryString["type"];
            Func<IHttpHandler> create;
            if (key == null || !Handlers.TryGetValue(key, out create))
            {
                return false;
            }
            create().ProcessRequest(context);
            return true;
        }
    }

    /// <summary>
    /// The library's web resource handler (registered as an .axd path), with session state.
    /// </summary>
    public class WebResourceSession : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public bool IsReusable
        {
            get { return false; }
        }

        public virtual void ProcessRequest(HttpContext context)
        {
            if (!new HandlerRouter().ProcessHandler(context))
            {
                CombinedScriptWriter.WriteCombinedScriptFile(this, context);
            }
        }
    }
}

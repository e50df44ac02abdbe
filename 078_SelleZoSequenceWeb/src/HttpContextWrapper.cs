/*
 * Adapts a System.Web HttpContext to IHttpContext. The request and response wrappers are created
 * once in the constructor, so every caller shares the same wrapper instances, while Items is
 * passed through live.
 */
using System;
using System.Collections;

namespace SelleZo.Sequence.Web
{
    public sealed class HttpContextWrapper : IHttpContext
    {
        private System.Web.HttpContext context;
        private IHttpRequest request;
        private IHttpResponse response;

        public HttpContextWrapper(System.Web.HttpContext context)
        {
            // Rejecting null here means the wrappers are never built around a missing request or
            // response.
            if (context == null)
            {
                throw Utility.ThrowUtil.ArgumentNullException("context");
            }

            this.context = context;

            this.request = new HttpRequestWrapper(context.Request);
            this.response = new HttpResponseWrapper(context.Response);
        }

        public IHttpRequest Request
        {
            get { return request; }
        }

        public IHttpResponse Response
        {
            get { return response; }
        }

        public IDictionary Items
        {
            get { return context.Items; }
        }
    }
}

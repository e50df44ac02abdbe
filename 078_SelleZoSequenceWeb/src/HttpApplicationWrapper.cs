/*
 * Adapts an ASP.NET HttpApplication to IHttpApplication by wrapping its context once at
 * construction; Request and Response are read through that stored wrapper, so they always reflect
 * the context captured then.
 */
namespace SelleZo.Sequence.Web
{
    public sealed class HttpApplicationWrapper : IHttpApplication
    {
        private IHttpContext context;

        public HttpApplicationWrapper(System.Web.HttpApplication httpApplication)
        {
            this.context = new HttpContextWrapper(httpApplication.Context);
        }

        public IHttpContext Context
        {
            get { return context; }
        }

        public IHttpRequest Request
        {
            get { return context.Request; }
        }

        public IHttpResponse Response
        {
            get { return context.Response; }
        }
    }
}

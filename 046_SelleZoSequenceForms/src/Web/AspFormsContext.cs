/*
 * Gives each HTTP request one lazily created AspFormsContext, stored in HttpContext.Items with the
 * type itself as the key, and a private Items hashtable for per-request data. Current returns null
 * whenever HttpContext.Current is null, as on threads outside a request.
 */
namespace SelleZo.Sequence.Forms.Web {
    using System.Collections;
    using System.Web;
    
    
    internal sealed class AspFormsContext {
        
        private HttpContext httpContext;
        
        private IDictionary items;
        
        internal AspFormsContext(HttpContext httpContext) {
            this.httpContext = httpContext;
        }
        
        internal static AspFormsContext Current {
            get {
                AspFormsContext aspFormsContext = null;
                HttpContext httpContext = HttpContext.Current;
                if (httpContext != null) {
                    aspFormsContext = ((AspFormsContext)(httpContext.Items[typeof(AspFormsContext)]));
                    if (aspFormsContext == null) {
                        aspFormsContext = new AspFormsContext(httpContext);
                        httpContext.Items[typeof(AspFormsContext)] = aspFormsContext;
                    }
                }
                return aspFormsContext;
            }
        }
        
        internal IDictionary Items {
            get {
                // The hashtable is created on first read and belongs to this context object, so it
                // lasts as long as the request's Items entry.
                if (this.items == null) {
                    this.items = new Hashtable();
                }
                return this.items;
            }
        }
    }
}

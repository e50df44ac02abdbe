/*
 * Describes an outgoing HTTP response. Buffering, caching, charset and encodings, content type,
 * expiry, redirect target and status can all be set. The headers, the text writer and byte stream
 * of the body, and the client and redirect state are read-only. Status is exposed both as text and
 * as numeric codes.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace SelleZo.Sequence.Web
{
    /// <summary>
    /// The HTTP response as the engine and expressions see it (implemented over System.Web in SelleZo.Sequence.Web).
    /// </summary>
    public interface IHttpResponse
    {
        bool Buffer { get; set; }

        bool BufferOutput { get; set; }

        string CacheControl { get; set; }

        string Charset { get; set; }

        Encoding ContentEncoding { get; set; }

        string ContentType { get; set; }

        int Expires { get; set; }

        DateTime ExpiresAbsolute { get; set; }

        Encoding HeaderEncoding { get; set; }

        NameValueCollection Headers { get; }

        bool IsClientConnected { get; }

        bool IsRequestBeingRedirected { get; }

        TextWriter Output { get; }

        Stream OutputStream { get; }

        string RedirectLocation { get; set; }

        string Status { get; set; }

        int StatusCode { get; set; }

        string StatusDescription { get; set; }

        int SubStatusCode { get; set; }

        bool SuppressContent { get; set; }
    }
}

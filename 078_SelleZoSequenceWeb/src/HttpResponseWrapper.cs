/*
 * Adapts ASP.NET's HttpResponse to IHttpResponse. Every property forwards to the wrapped response
 * on each access and the class keeps no state of its own. A value set through the wrapper is
 * therefore immediately seen by any other code holding the same HttpResponse, and HttpResponse's
 * own rules, such as which headers may still change once output has been sent, apply unchanged.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
 
namespace SelleZo.Sequence.Web
{
    internal sealed class HttpResponseWrapper : IHttpResponse
    {
        /// <summary>
        /// The wrapped response, assigned once; HttpContextWrapper rejects a null context before
        /// constructing this class.
        /// </summary>
        private System.Web.HttpResponse response;

        internal HttpResponseWrapper(System.Web.HttpResponse response)
        {
            this.response = response;
        }

        public bool Buffer
        {
            get { return response.Buffer; }
            set { response.Buffer = value; }
        }

        public bool BufferOutput
        {
            get { return response.BufferOutput; }
            set { response.BufferOutput = value; }
        }

        public string CacheControl
        {
            get { return response.CacheControl; }
            set { response.CacheControl = value; }
        }

        public string Charset
        {
            get { return response.Charset; }
            set { response.Charset = value; }
        }

        public Encoding ContentEncoding
        {
            get { return response.ContentEncoding; }
            set { response.ContentEncoding = value; }
        }

        public string ContentType
        {
            get { return response.ContentType; }
            set { response.ContentType = value; }
        }

        /// <summary>
        /// Expires counts minutes from now, while ExpiresAbsolute sets a fixed point in time
        /// instead.
        /// </summary>
        public int Expires
        {
            get { return response.Expires; }
            set { response.Expires = value; }
        }

        public DateTime ExpiresAbsolute
        {
            get { return response.ExpiresAbsolute; }
            set { response.ExpiresAbsolute = value; }
        }

        /// <summary>
        /// Encoding used when writing header values, kept separate from ContentEncoding, which
        /// governs the body.
        /// </summary>
        public Encoding HeaderEncoding
        {
            get { return response.HeaderEncoding; }
            set { response.HeaderEncoding = value; }
        }

        public NameValueCollection Headers
        {
            get { return response.Headers; }
        }

        public bool IsClientConnected
        {
            get { return response.IsClientConnected; }
        }

        public bool IsRequestBeingRedirected
        {
            get { return response.IsRequestBeingRedirected; }
        }

        /// <summary>
        /// Output is the text writer and OutputStream the raw byte stream, and both feed the same
        /// response body.
        /// </summary>
        public TextWriter Output
        {
            get { return response.Output; }
        }

        public Stream OutputStream
        {
            get { return response.OutputStream; }
        }

        public string RedirectLocation
        {
            get { return response.RedirectLocation; }
            set { response.RedirectLocation = value; }
        }

        /// <summary>
        /// Status holds the whole status line, such as 200 OK, while StatusCode and
        /// StatusDescription set its two parts separately.
        /// </summary>
        public string Status
        {
            get { return response.Status; }
            set { response.Status = value; }
        }

        public int StatusCode
        {
            get { return response.StatusCode; }
            set { response.StatusCode = value; }
        }

        public string StatusDescription
        {
            get { return response.StatusDescription; }
            set { response.StatusDescription = value; }
        }

        public int SubStatusCode
        {
            get { return response.SubStatusCode; }
            set { response.SubStatusCode = value; }
        }

        /// <summary>
        /// When true, headers are still sent but the body is dropped.
        /// </summary>
        public bool SuppressContent
        {
            get { return response.SuppressContent; }
            set { response.SuppressContent = value; }
        }
    }
}

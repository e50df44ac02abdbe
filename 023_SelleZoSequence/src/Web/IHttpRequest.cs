/*
 * Describes an incoming HTTP request as properties: the body stream and its length, form fields,
 * files, query string, headers and server variables, several URL forms, and client details such as
 * address, agent and languages. Only ContentEncoding, ContentType and RequestType can be set;
 * every other member is read-only.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace SelleZo.Sequence.Web
{
    /// <summary>
    /// The HTTP request as the engine and expressions see it (implemented over System.Web in SelleZo.Sequence.Web).
    /// </summary>
    public interface IHttpRequest
    {
        string[] AcceptTypes { get; }

        Encoding ContentEncoding { get; set; }

        int ContentLength { get; }

        string ContentType { get; set; }

        HttpPostedFileCollection Files { get; }

        NameValueCollection Form { get; }

        NameValueCollection Headers { get; }

        string HttpMethod { get; }

        Stream InputStream { get; }

        bool IsAuthenticated { get; }

        bool IsLocal { get; }

        bool IsSecureConnection { get; }

        /// <summary>
        /// The indexer returns one string per key; which collections it searches is left to the
        /// implementation.
        /// </summary>
        string this[string key] { get; }

        NameValueCollection Params { get; }

        string Path { get; }

        string PathInfo { get; }

        NameValueCollection QueryString { get; }

        string RawUrl { get; }

        string RequestType { get; set; }

        NameValueCollection ServerVariables { get; }

        Uri Url { get; }

        Uri UrlReferrer { get; }

        string UserAgent { get; }

        string UserHostAddress { get; }

        string UserHostName { get; }

        string[] UserLanguages { get; }
    }
}

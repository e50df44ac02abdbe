/*
 * Adapts ASP.NET's HttpRequest and HttpPostedFile to the IHttpRequest and IHttpPostedFile
 * interfaces, so other code can work against the interfaces. Almost every member forwards straight
 * to the wrapped object, so values are read live on each access and setters change the underlying
 * request. Files is the exception: it builds a collection of file wrappers on first use and keeps
 * it for the life of the request wrapper.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace SelleZo.Sequence.Web
{
    /// <summary>
    /// Pairs an uploaded file with the form field key it was posted under, since HttpPostedFile
    /// itself carries no key.
    /// </summary>
    internal sealed class HttpPostedFileWrapper : IHttpPostedFile
    {
        private string key;
        private HttpPostedFile file;

        internal HttpPostedFileWrapper(string key, HttpPostedFile file)
        {
            this.key = key;
            this.file = file;
        }

        public string Key
        {
            get { return key; }
        }

        public int ContentLength
        {
            get { return file.ContentLength; }
        }

        public string ContentType
        {
            get { return file.ContentType; }
        }

        public string FileName
        {
            get { return file.FileName; }
        }

        public Stream InputStream
        {
            get { return file.InputStream; }
        }

        /// <summary>
        /// Forwards to HttpPostedFile.SaveAs, which writes the uploaded content to the given path.
        /// </summary>
        public void SaveAs(string filename)
        {
            file.SaveAs(filename);
        }
    }

    internal sealed class HttpRequestWrapper : IHttpRequest
    {
        private HttpRequest request;
        /// <summary>
        /// Cached collection of wrapped uploads; it stays null until Files is first read.
        /// </summary>
        private HttpPostedFileCollection files;

        internal HttpRequestWrapper(HttpRequest request)
        {
            this.request = request;
        }

        public string[] AcceptTypes
        {
            get { return request.AcceptTypes; }
        }

        public Encoding ContentEncoding
        {
            get { return request.ContentEncoding; }
            // Setting this changes the encoding the underlying request uses for its own data.
            set { request.ContentEncoding = value; }
        }

        public int ContentLength
        {
            get { return request.ContentLength; }
        }

        public string ContentType
        {
            get { return request.ContentType; }
            set { request.ContentType = value; }
        }

        public HttpPostedFileCollection Files
        {
            get
            {
                // Built only once per wrapper; every later read returns the same collection
                // instance.
                if (files == null)
                {
                    IList<IHttpPostedFile> list;

                    if (request.Files.Count > 0)
                    {
                        list = new List<IHttpPostedFile>();
                        // Keys are taken by position with GetKey, so two uploads under the same
                        // field name each keep that name; for example, two files posted as
                        // attachment produce two wrappers both keyed attachment.
                        for (int i = 0; i < request.Files.Count; i++)
                        {
                            list.Add(new HttpPostedFileWrapper(request.Files.GetKey(i), request.Files[i]));
                        }
                    }
                    else
                    {
                        // With no uploads the collection wraps an empty list rather than null, so
                        // callers can enumerate it without a null check.
                        list = new IHttpPostedFile[0].ToList();
                    }

                    files = new HttpPostedFileCollection(list);
                }
                
                return files;
            }
        }

        public NameValueCollection Form
        {
            get { return request.Form; }
        }

        public NameValueCollection Headers
        {
            get { return request.Headers; }
        }

        public string HttpMethod
        {
            get { return request.HttpMethod; }
        }

        public Stream InputStream
        {
            get { return request.InputStream; }
        }

        public bool IsAuthenticated
        {
            get { return request.IsAuthenticated; }
        }

        public bool IsLocal
        {
            get { return request.IsLocal; }
        }

        public bool IsSecureConnection
        {
            get { return request.IsSecureConnection; }
        }

        /// <summary>
        /// Forwards to HttpRequest's indexer, which looks the key up across the query string, form,
        /// cookies and server variables and returns null when none has it.
        /// </summary>
        public string this[string key]
        {
            get { return request[key]; }
        }

        public NameValueCollection Params
        {
            get { return request.Params; }
        }

        public string Path
        {
            get { return request.Path; }
        }

        public string PathInfo
        {
            get { return request.PathInfo; }
        }

        public NameValueCollection QueryString
        {
            get { return request.QueryString; }
        }

        public string RawUrl
        {
            get { return request.RawUrl; }
        }

        public string RequestType
        {
            get { return request.RequestType; }
            // The setter changes the request type on the underlying request itself.
            set { request.RequestType = value; }
        }

        public NameValueCollection ServerVariables
        {
            get { return request.ServerVariables; }
        }

        public Uri Url
        {
            get { return request.Url; }
        }

        public Uri UrlReferrer
        {
            get { return request.UrlReferrer; }
        }

        public string UserAgent
        {
            get { return request.UserAgent; }
        }

        public string UserHostAddress
        {
            get { return request.UserHostAddress; }
        }

        public string UserHostName
        {
            get { return request.UserHostName; }
        }

        public string[] UserLanguages
        {
            get { return request.UserLanguages; }
        }
    }
}

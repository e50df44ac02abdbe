using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Script.Serialization;

namespace SelleZo.Rad.Web.UI.AsyncUpload
{
    /// <summary>Whether the file input lets the user pick several files at once.</summary>
    public enum MultipleFileSelection
    {
        Disabled,
        Automatic
    }

    /// <summary>What an upload request carries: the file and the other form values.</summary>
    public interface IRequestData
    {
        UploadedFile UploadedFile { get; set; }

        NameValueCollection FormValues { get; }
    }

    /// <summary>Writes the answer to an upload request.</summary>
    public interface IResponseWriter
    {
        void WriteToResponse(string response);
    }

    /// <summary>Adds one part of a file sent in parts to the file stored so far.</summary>
    public interface ITempFileAppender
    {
        /// <summary>Appends this part to the file at the path (created when missing).</summary>
        void AppendTo(string fullPath);

        /// <summary>The length of the file after the append.</summary>
        long AppendedContentLength { get; }
    }

    /// <summary>The request data of the current HTTP request: its first posted file and its form.</summary>
    public class RequestData : IRequestData
    {
        public RequestData(HttpContext context)
        {
            HttpFileCollection files = context.Request.Files;
            if (files.Count > 0 && files[0] != null)
            {
                UploadedFile = UploadedFile.FromHttpPostedFile(files[0]);
            }
            FormValues = context.Request.Form;
        }

        public UploadedFile UploadedFile { get; set; }

        public NameValueCollection FormValues { get; private set; }
    }

    /// <summary>Writes the answer as plain text to the current HTTP response.</summary>
    public class ResponseWriter : IResponseWriter
    {
        private readonly HttpContext context;

        public ResponseWriter(HttpContext context)
        {
            this.context = context;
        }

        public void WriteToResponse(string response)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Write(response);
        }
    }

    /// <summary>Appends the content of one request's stream to a file.</summary>
    public class TempFileAppender : ITempFileAppender
    {
        private readonly Stream content;
        private long appendedContentLength;

        public TempFileAppender(Stream content)
        {
            this.content = content;
        }

        public long AppendedContentLength
        {
            get { return appendedContentLength; }
        }

        public void AppendTo(string fullPath)
        {
            using (Stream output = new FileStream(fullPath, FileMode.Append, FileAccess.Write))
            {
                StreamExtensions.CopyTo(content, output);
                appendedContentLength = output.Length;
            }
        }
    }

    /// <summary>Reads and writes the JSON the upload client and handler exchange.</summary>
    public static class SerializationService
    {
        public static string Serialize(object value)
        {
            return new JavaScriptSerializer().Serialize(value);
        }

        public static object Deserialize(string input, Type targetType)
        {
            return new JavaScriptSerializer().Deserialize(input, targetType);
        }
    }
}

using System;
using System.Collections.Specialized;
using System.IO;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>What the upload handler sends back about a file it took.</summary>
    public interface IAsyncUploadResult
    {
        string FileName { get; set; }

        string ContentType { get; set; }

        long ContentLength { get; set; }
    }

    public class AsyncUploadResult : IAsyncUploadResult
    {
        public string FileName { get; set; }

        public string ContentType { get; set; }

        public long ContentLength { get; set; }
    }

    /// <summary>An uploaded file as the client reports it: the result plus the temporary file holding it.</summary>
    public class UploadedFileInfo : AsyncUploadResult
    {
        public string TempFileName { get; set; }
    }

    /// <summary>What the upload client sends with each part of a file sent in parts.</summary>
    public class ChunkMetaData
    {
        /// <summary>The name the parts of one file are stored under.</summary>
        public virtual string UploadID { get; set; }

        public int ChunkIndex { get; set; }

        public int TotalChunks { get; set; }

        public long TotalFileSize { get; set; }

        public bool IsSingleChunkUpload { get; set; }
    }

    /// <summary>
    /// A file an async upload took earlier; its content is the temporary file the handler stored.
    /// </summary>
    public class AsyncUploadedFile : UploadedFile
    {
        private readonly RadAsyncUpload upload;
        private readonly UploadedFileInfo info;

        public AsyncUploadedFile(RadAsyncUpload asyncUpload, UploadedFileInfo fileInfo)
        {
            upload = asyncUpload;
            info = fileInfo;
        }

        public override string FileName
        {
            get { return info.FileName; }
        }

        public override string ContentType
        {
            get { return info.ContentType; }
        }

        public override long ContentLength
        {
            get { return info.ContentLength; }
        }

        public override Stream InputStream
        {
            get { return GetStream(); }
        }

        /// <summary>Opens the temporary file; only its file name is taken from the client.</summary>
        protected Stream GetStream()
        {
            string folder = upload.ResolveTemporaryFolder();
            return File.OpenRead(Path.Combine(folder, Path.GetFileName(info.TempFileName)));
        }
    }

    /// <summary>
    /// The file an upload request carries, or, for a file sent in parts, the file its parts were
    /// appended to.
    /// </summary>
    public class AsyncPostedFile : UploadedFile
    {
        private readonly UploadedFile postedFile;
        private readonly string fullPath;
        private readonly long contentLength;
        private string fileName;
        private string contentType;

        public AsyncPostedFile(UploadedFile postedFile, string fullPath, long contentLength)
            : this(postedFile, fullPath, contentLength, false)
        {
        }

        public AsyncPostedFile(UploadedFile postedFile, string fullPath, long contentLength, bool chunkRequest)
        {
            this.postedFile = postedFile;
            this.fullPath = fullPath;
            this.contentLength = contentLength;
            ChunkRequest = chunkRequest;
        }

        /// <summary>Whether the content is the appended file rather than this request's file.</summary>
        public bool ChunkRequest { get; private set; }

        public override string FileName
        {
            get { return fileName ?? postedFile.FileName; }
        }

        public override string ContentType
        {
            get { return contentType ?? postedFile.ContentType; }
        }

        public override long ContentLength
        {
            get { return contentLength; }
        }

        public override Stream InputStream
        {
            get { return ChunkRequest ? File.OpenRead(Path.Combine(Path.GetTempPath(), fullPath)) : postedFile.InputStream; }
        }

        /// <summary>
        /// A part of a file carries a placeholder name; the client sends the file's own name and
        /// type as the form values "fileName" and "contentType".
        /// </summary>
        public void NormalizeWith(NameValueCollection formValues)
        {
            if (formValues == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(formValues["fileName"]))
            {
                fileName = formValues["fileName"];
            }
            if (!string.IsNullOrEmpty(formValues["contentType"]))
            {
                contentType = formValues["contentType"];
            }
        }
    }
}

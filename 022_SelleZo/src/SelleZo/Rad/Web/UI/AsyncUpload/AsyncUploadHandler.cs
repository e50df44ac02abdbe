using System;
using System.IO;
using System.Web;
using System.Web.Caching;
using SelleZo.Rad.Web.UI.AsyncUpload;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Takes the files an async upload sends. A whole file is kept as a temporary file; a file
    /// sent in parts (the form value "metadata" describes each part) is appended to part by part.
    /// The answer is the JSON of the upload result, "next" after a part that is not the last.
    /// Temporary files are removed when their cache entry expires.
    /// </summary>
    public class AsyncUploadHandler : IHttpHandler
    {
        public AsyncUploadHandler()
        {
        }

        public AsyncUploadHandler(IRequestData requestData, IResponseWriter responseWriter, ITempFileAppender fileAppender)
        {
            RequestData = requestData;
            ResponseWriter = responseWriter;
            FileAppender = fileAppender;
        }

        public bool IsReusable
        {
            get { return false; }
        }

        protected HttpContext Context { get; private set; }

        protected IRequestData RequestData { get; set; }

        protected IResponseWriter ResponseWriter { get; set; }

        protected ITempFileAppender FileAppender { get; set; }

        protected IAsyncUploadConfiguration Configuration { get; set; }

        /// <summary>Name of the temporary file in the temporary folder.</summary>
        protected string TemporaryFileName { get; set; }

        protected string FullPath
        {
            get
            {
                string folder = Configuration.TempTargetFolder;
                if (folder.StartsWith("~", StringComparison.Ordinal) && Context != null)
                {
                    folder = Context.Server.MapPath(folder);
                }
                return Path.Combine(folder, TemporaryFileName);
            }
        }

        /// <summary>Whether the request carries one part of a file sent in parts.</summary>
        protected bool ChunkUploadRequest
        {
            get { return Context != null && Context.Request.Form["metadata"] != null; }
        }

        public void ProcessRequest(HttpContext context)
        {
            Context = context;
            EnsureSetup();
            if (RequestData.UploadedFile == null)
            {
                throw new HttpException(400, "The request carries no file.");
            }
            if (ChunkUploadRequest)
            {
                HandleChunkUploadRequest(context.Request.Form["metadata"]);
            }
            else
            {
                ProcessUploadedFile();
            }
        }

        protected internal virtual void EnsureSetup()
        {
            if (RequestData == null)
            {
                RequestData = new RequestData(Context);
            }
            if (ResponseWriter == null)
            {
                ResponseWriter = new ResponseWriter(Context);
            }
            if (FileAppender == null && ChunkUploadRequest && RequestData.UploadedFile != null)
            {
                FileAppender = new TempFileAppender(RequestData.UploadedFile.InputStream);
            }
            if (Configuration == null)
            {
                Configuration = GetConfiguration(Context.Request["rauPostData"]);
            }
        }

        /// <summary>Appends the part; after the last part the whole file is processed.</summary>
        protected internal virtual void HandleChunkUploadRequest(string serializedMetaData)
        {
            ChunkMetaData metaData = (ChunkMetaData)SerializationService.Deserialize(serializedMetaData, typeof(ChunkMetaData));
            TemporaryFileName = Path.GetFileName(metaData.UploadID);
            FileAppender.AppendTo(FullPath);
            if (metaData.ChunkIndex == 0)
            {
                AddCacheDependency(Context, TemporaryFileName, Configuration.TimeToLive, FullPath);
            }
            if (metaData.IsSingleChunkUpload || metaData.ChunkIndex == metaData.TotalChunks - 1)
            {
                RequestData.UploadedFile = new AsyncPostedFile(RequestData.UploadedFile, FullPath, FileAppender.AppendedContentLength, true);
                ((AsyncPostedFile)RequestData.UploadedFile).NormalizeWith(RequestData.FormValues);
                ProcessUploadedFile();
            }
            else
            {
                ResponseWriter.WriteToResponse("next");
            }
        }

        /// <summary>Processes the whole file and answers with the result.</summary>
        protected virtual void ProcessUploadedFile()
        {
            if (TemporaryFileName == null)
            {
                TemporaryFileName = Guid.NewGuid().ToString("N");
            }
            IAsyncUploadResult result = Process(RequestData.UploadedFile, Context, Configuration, TemporaryFileName);
            ResponseWriter.WriteToResponse(SerializationService.Serialize(result));
        }

        /// <summary>Keeps the file as the temporary file and describes it.</summary>
        protected internal virtual IAsyncUploadResult Process(UploadedFile file, HttpContext context, IAsyncUploadConfiguration configuration, string tempFileName)
        {
            AsyncPostedFile posted = file as AsyncPostedFile;
            if (posted == null || !posted.ChunkRequest)
            {
                file.SaveAs(FullPath);
                AddCacheDependency(context, tempFileName, configuration.TimeToLive, FullPath);
            }
            return new UploadedFileInfo
            {
                FileName = Path.GetFileName(file.FileName),
                ContentType = file.ContentType,
                ContentLength = file.ContentLength,
                TempFileName = tempFileName
            };
        }

        protected bool IsFileSizeValid(long fileSize, long maxFileSize)
        {
            return maxFileSize <= 0 || fileSize <= maxFileSize;
        }

        /// <summary>The configuration the control encrypted, or the default one when none was sent.</summary>
        protected IAsyncUploadConfiguration GetConfiguration(string postData)
        {
            if (string.IsNullOrEmpty(postData))
            {
                return new AsyncUploadConfiguration();
            }
            return AsyncUploadConfiguration.FromJson(Common.XorCrypter.Decrypt(postData));
        }

        /// <summary>Removes the temporary file once the time to live is over.</summary>
        protected void AddCacheDependency(HttpContext context, string tempFileName, TimeSpan timeToLive, string fullPath)
        {
            if (context.Cache.Get(tempFileName) == null)
            {
                context.Cache.Insert(tempFileName, fullPath, null, DateTime.Now.Add(timeToLive), Cache.NoSlidingExpiration,
                    CacheItemPriority.NotRemovable, RemovedCallback);
            }
        }

        /// <summary>Deletes the file an expired entry names; other entries are left alone.</summary>
        protected void RemovedCallback(string key, object value, CacheItemRemovedReason reason)
        {
            string path = value as string;
            if (path != null && File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}

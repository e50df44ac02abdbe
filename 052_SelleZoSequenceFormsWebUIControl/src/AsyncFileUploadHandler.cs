using System;
using System.Globalization;
using System.IO;
using System.Web;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.AsyncUpload;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.Web.UI.Controls.AsyncUpload;
using SelleZo.Sequence.Forms.Web.Utility;
using SelleZo.Sequence.Net;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// Sequence file upload handler. This file manages the files load, saving and run clean ups
    /// </summary>
    public class AsyncFileUploadHandler : AsyncUploadHandler
    {
        /// <summary>
        /// Doubled braces are literal braces under string.Format, so these yield JSON objects; {0}
        /// takes the HTML-encoded message text.
        /// </summary>
        private const string MaxFileSizeExceeded = "{{ \"invalidFileSize\" : true, \"message\" : \"{0}\" }}";
        private const string InvalidFileExtension = "{{ \"invalidFileExtension\" : true, \"message\" : \"{0}\" }}";

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncFileUploadHandler"/> class.
        /// </summary>
        public AsyncFileUploadHandler() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncFileUploadHandler"/> class.
        /// </summary>
        /// <param name="requestData">The request data.</param>
        /// <param name="responseWriter">The response writer.</param>
        /// <param name="fileAppender">The file appender.</param>
        public AsyncFileUploadHandler(IRequestData requestData, IResponseWriter responseWriter, ITempFileAppender fileAppender) :
            base(requestData, responseWriter, fileAppender) { }

        #endregion constructors

        #region Overrides

        /// <summary>
        /// Handles the chunk upload request.
        /// </summary>
        /// <param name="serializedMetaData">The serialized meta data.</param>
        protected internal override void HandleChunkUploadRequest(string serializedMetaData)
        {
            ChunkMetaData metaData = (ChunkMetaData)SerializationService.Deserialize(serializedMetaData, typeof(ChunkMetaData));
            // The upload id is used only as a bare file name; any directory part, ".", ".." or an
            // empty id ends the request with HTTP 400.
            string uploadId = GetUploadFileName(metaData.UploadID);

            if (metaData.IsSingleChunkUpload)
            {
                RequestData.UploadedFile = new AsyncPostedFile(RequestData.UploadedFile, uploadId, RequestData.UploadedFile.ContentLength, false);
                ((AsyncPostedFile)RequestData.UploadedFile).NormalizeWith(RequestData.FormValues);
                this.ProcessUploadedFile();
            }
            else
            {
                // If all chunks accounted for -> process the file
                bool isMultiChunkUploadFinished = metaData.ChunkIndex == --metaData.TotalChunks;
                // The check above compares against TotalChunks minus one because indices start at
                // zero: with 3 chunks, index 2 is the last. The pre-decrement also lowers
                // metaData.TotalChunks itself.
                bool isFirstChunk = metaData.ChunkIndex == 0;

                TemporaryFileName = uploadId;
                // Every chunk, the last included, is appended before the finished check, so
                // AppendedContentLength below covers all chunks.
                FileAppender.AppendTo(uploadId);

                if (isMultiChunkUploadFinished)
                {
                    RequestData.UploadedFile = new AsyncPostedFile(RequestData.UploadedFile, uploadId, FileAppender.AppendedContentLength, true);
                    ((AsyncPostedFile)RequestData.UploadedFile).NormalizeWith(RequestData.FormValues);
                    ProcessUploadedFile();
                }
                else
                {
                    if (isFirstChunk)
                    {
                        // The cache entry is added on the first chunk only, so its expiry counts
                        // from the start of the upload.
                        AddCacheDependency(Context, uploadId, Configuration.TimeToLive, this.FullPath);
                    }

                    // Non-final chunks answer with "next"; only the final chunk reaches validation
                    // and a result.
                    ResponseWriter.WriteToResponse("next");
                }
            }
        }

        /// <summary>
        /// Ensures the setup.
        /// </summary>
        protected internal override void EnsureSetup()
        {
            // Each member is created only when unset, so instances passed to the three-argument
            // constructor are kept.
            if (RequestData == null)
            {
                RequestData = new RequestData(Context);
            }

            if (ResponseWriter == null)
            {
                ResponseWriter = new ResponseWriter(Context);
            }

            // An appender is built only for chunk requests, from this request's stream and the
            // bare file name.
            if (FileAppender == null && ChunkUploadRequest)
            {
                FileAppender = new ContentAppender(this.RequestData.UploadedFile.InputStream, Path.GetFileName(RequestData.UploadedFile.FileName));
            }

            if (Configuration == null)
            {
                // The upload configuration is read from the "rauPostData" form field.
                Configuration = GetConfiguration(Context.Request["rauPostData"]);
            }
        }

        /// <summary>
        /// Handles the file upload when the file is fully loaded
        /// </summary>
        protected override void ProcessUploadedFile()
        {
            // Validation runs before the base processing; on failure the JSON error is already
            // written and nothing is saved.
            if (!this.IsValidateUpload())
            {
                return;
            }

            base.ProcessUploadedFile();
        }

        private bool IsValidateUpload()
        {
            // Size is checked before type, and only the first failure is reported. For chunked
            // uploads ContentLength is the appended total.
            if (!base.IsFileSizeValid(this.RequestData.UploadedFile.ContentLength, this.Configuration.MaxFileSize))
            {
                // The message comes from the global resource manager, so it follows the user's
                // language; the file name is formatted in before HTML encoding, so it is encoded
                // too.
                ResponseWriter.WriteToResponse(string.Format(CultureInfo.InvariantCulture, MaxFileSizeExceeded,
                                                                 HttpContext.Current.Server.HtmlEncode(string.Format(
                                                                 WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager().GetString("MsgFileUploadFieldFileSizeValidationMessage"),
                                                                 Path.GetFileName(this.RequestData.UploadedFile.FileName)))));
                return false;
            }

            if (!ValidateFileMimeType(this.RequestData.UploadedFile.FileName))
            {
                ResponseWriter.WriteToResponse(string.Format(CultureInfo.InvariantCulture, InvalidFileExtension,
                                                                 HttpContext.Current.Server.HtmlEncode(string.Format(
                                                                 WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager().GetString("MsgFileUploadFieldMimeTypeValidationExtensionMessage"),
                                                                 Path.GetExtension(RequestData.UploadedFile.FileName),
                                                                 Path.GetFileName(RequestData.UploadedFile.FileName)))));
                return false;
            }

            return true;
        }

        public const string SystemIntenalNamespacePrefix = "sys.internal";

        /// <summary>
        /// Actual processing of the uploaded file.  Saving to Temporary Field table occurs here.
        /// </summary>
        /// <param name="file">The uploaded file.</param>
        /// <param name="context">The HTTP context.</param>
        /// <param name="configuration">The upload configuration.</param>
        /// <param name="tempFileName">Name of the temp file.</param>
        protected internal override IAsyncUploadResult Process(UploadedFile file, HttpContext context, IAsyncUploadConfiguration configuration, string tempFileName)
        {
            var chunkedFile = file as AsyncPostedFile;
            // A file id carried by an AsyncPostedFile is reused; any other file gets a new id.
            Guid fileId = chunkedFile == null ? Guid.NewGuid() : chunkedFile.FileId;
            // Only uploads not flagged as chunk requests are written to the table here.
            if (chunkedFile == null || !chunkedFile.ChunkRequest)
            {
                SaveToTempTable(file, configuration, context, tempFileName, fileId);
            }

            return CreateDefaultUploadResult<UploadedFileInfo>(file, fileId);
        }

        #endregion Overrides

        #region Helper Methods

        /// <summary>
        /// Saves to temporary data table
        /// </summary>
        /// <param name="file">The uploaded file.</param>
        /// <param name="config">The upload configuration.</param>
        /// <param name="context">The HTTP context.</param>
        /// <param name="tempFileName">Name of the temp file.</param>
        /// <param name="fileId">The file id.</param>
        protected void SaveToTempTable(UploadedFile file, IAsyncUploadConfiguration config, HttpContext context, string tempFileName, Guid fileId)
        {
            // The cache entry maps the temp file name to the row id, so its removal callback can
            // find the row.
            AddCacheDependency(context, tempFileName, config.TimeToLive, fileId);

            var engine = WorkflowRuntime.Engine;
            using (var dataContext = DataContextManager.CreateDataContext(engine.GetServiceWithCheck<IEntityDataModelService>().GetDataModel(SystemIntenalNamespacePrefix + ":Attachments"), engine))
            {
                IDataTable table = dataContext.GetDataTable("TemporaryAttachments");

                // fill the datarow with information about the file
                var row = table.CreateRow();

                // The whole content is held in memory; its length is cast to int both for the read
                // and for the stored column.
                byte[] contentBytes = new byte[file.ContentLength];
                using (BinaryReader reader = new BinaryReader(file.InputStream))
                {
                    // The stream position is restored afterwards so later readers see the stream
                    // where it was.
                    var originalPosition = file.InputStream.Position;
                    if (file.InputStream.CanSeek == false)
                    {
                        ThrowUtil.AttachmentInfoContentStreamNotSeekable();
                    }

                    try
                    {
                        file.InputStream.Seek(0, SeekOrigin.Begin);
                        contentBytes = reader.ReadBytes((int)(file.ContentLength));
                    }
                    finally
                    {
                        file.InputStream.Seek(originalPosition, SeekOrigin.Begin);
                    }
                }

                row.SetField("Id", fileId);
                row.SetField("FileName", Path.GetFileName(file.FileName));
                row.SetField("ContentType", MimeTypes.GetContentType(file.FileName));
                row.SetField("ContentLength", (int)(file.ContentLength));
                row.SetField("Content", contentBytes);
                // The creation date is stored in UTC.
                row.SetField("CreationDate", DateTime.UtcNow);

                table.InsertOnSubmit(row);

                dataContext.SubmitChanges();
            }
        }

        /// <summary>
        /// Creates the default upload result.
        /// </summary>
        /// <typeparam name="T">The type of the upload result.</typeparam>
        /// <param name="file">The file.</param>
        /// <param name="fileId">The file id.</param>
        /// <returns>The upload result.</returns>
        protected T CreateDefaultUploadResult<T>(UploadedFile file, Guid fileId) where T : IAsyncFileUploadResult, new()
        {
            var result = new T();
            UploadedFileInfo.CopyFileInfo(result, file, fileId);

            return result;
        }

        /// <summary>
        /// Adds the cache dependency.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="tempFileName">Name of the temp file.</param>
        /// <param name="timeToLive">The time to live.</param>
        /// <param name="fileId">The file id.</param>
        internal void AddCacheDependency(HttpContext context, string tempFileName, TimeSpan timeToLive, Guid fileId)
        {
            // An entry is inserted only when none exists, so later calls keep the first expiry and
            // file id.
            if (context.Cache.Get(tempFileName) == null)
            {
                // Absolute expiry with no sliding; NotRemovable keeps the entry from eviction
                // under memory pressure, so it ends on expiry and then runs RemovedCallback.
                context.Cache.Insert(tempFileName,
                                    fileId,
                                    null,
                                    DateTime.Now.Add(timeToLive),
                                    TimeSpan.Zero,
                                    System.Web.Caching.CacheItemPriority.NotRemovable,
                                    RemovedCallback);
            }
        }

        /// <summary>
        /// Validates the type of the file MIME.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        ///   <c>true</c> if the specified file name is valid; otherwise, <c>false</c>.
        /// </returns>
        private bool ValidateFileMimeType(string fileName)
        {
            // A null or empty file name passes the type check.
            return String.IsNullOrEmpty(fileName) || MimeTypes.IsAllowed(fileName);
        }

        /// <summary>
        /// Returns the upload id as a plain file name without any directory part.
        /// </summary>
        /// <param name="uploadId">The upload id.</param>
        /// <returns>The upload id.</returns>
        private static string GetUploadFileName(string uploadId)
        {
            string fileName = Path.GetFileName(uploadId);
            // A result differing from the input means the id held a directory part.
            if (string.IsNullOrEmpty(fileName) || fileName != uploadId || fileName == "." || fileName == "..")
            {
                throw new HttpException(400, "Invalid upload identifier.");
            }

            return fileName;
        }

        #endregion Helper Methods
    }
}

/*
 * Posted upload file whose storage path doubles as its Guid FileId. For chunked requests, SaveAs
 * copies the input stream to disk itself; non-chunked saves go to the base class.
 */
using System;
using System.Collections.Generic;
using System.Web;
using SelleZo.Rad.Web.UI;
using System.IO;
using SelleZo.Rad.Web.UI.AsyncUpload;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    public class AsyncPostedFile : global::SelleZo.Rad.Web.UI.AsyncPostedFile
    {
        private Stream stream;
        private Guid fileId;

        public AsyncPostedFile(UploadedFile postedFile, string fullPath, long contentLength, bool chunkRequest)
            : base(postedFile, fullPath, contentLength, chunkRequest)
        {
            // new Guid throws FormatException unless fullPath is bare Guid text, so any directory
            // or extension in the path makes construction fail.
            this.fileId = new Guid(fullPath);
        }

        public AsyncPostedFile(UploadedFile postedFile, string fullPath, long contentLength)
            : base(postedFile, fullPath, contentLength)
        {
            this.fileId = new Guid(fullPath);
        }

        public Guid FileId
        {
            get { return fileId; }
        }

        public override void SaveAs(string fullName, bool overwrite)
        {

            // With overwrite false, an existing file is kept and nothing is written. Otherwise it
            // is deleted first, so the OpenOrCreate write cannot leave trailing bytes from a
            // longer old file.
            if (File.Exists(fullName))
            {
                if (!overwrite)
                    return;
                else
                    File.Delete(fullName);
            }

            if (this.ChunkRequest)
            {
                // Both streams are disposed after the copy, including the upload's input stream.
                using (var readStream = this.InputStream)
                {
                    using (Stream writeStream = new FileStream(fullName, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        // Copies the uploaded portion to the file
                        StreamExtensions.CopyTo(readStream, writeStream);
                    }
                }
            }
            else
                base.SaveAs(fullName);
        }
    }
}

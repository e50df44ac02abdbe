/*
 * Upload file info with an added FileId. The static CopyFileInfo fills length, type, name and id
 * from an UploadedFile; the constructor uses it on itself, and it can fill any
 * IAsyncFileUploadResult.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Xml.Serialization;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.ComponentModel;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    public class UploadedFileInfo : SelleZo.Rad.Web.UI.UploadedFileInfo, IAsyncFileUploadResult
    {
        public UploadedFileInfo() { }

        public UploadedFileInfo(UploadedFile file, Guid fileId)
        {
            CopyFileInfo(this, file, fileId);
        }

        public static void CopyFileInfo(IAsyncFileUploadResult result, UploadedFile file, Guid fileId)
        {
            result.ContentLength = file.ContentLength;
            result.ContentType = file.ContentType;
            // GetFileName drops any directory part sent by the client; for example,
            // "C:\docs\a.pdf" becomes "a.pdf" on Windows.
            result.FileName = Path.GetFileName(file.FileName);
            result.FileId = fileId;
        }

        public Guid FileId
        {
            get;
            set;
        }
    }
}

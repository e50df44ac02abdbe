/*
 * Extends the base client-side upload state with an UploadedFiles array holding information about
 * uploaded files.
 */
using SelleZo.Rad.Web.UI.Upload;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Forms.Web.UI.Controls.AsyncUpload;

namespace SelleZo.Sequence.Forms.Web.UI.Controls.AsyncUpload
{
    internal class AsyncFileUploadClientState : RadUploadClientSide
    {
        public UploadedFileInfo[] UploadedFiles { get; set; }
    }
}

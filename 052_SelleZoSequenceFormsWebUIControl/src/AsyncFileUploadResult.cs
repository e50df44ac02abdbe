/*
 * Upload result that also carries a Guid FileId, exposed through IAsyncFileUploadResult alongside
 * the inherited result members.
 */
using System;
using System.Web.UI;
using System.Xml.Serialization;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.ComponentModel;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    public class AsyncFileUploadResult : AsyncUploadResult, IAsyncFileUploadResult
    {
        public Guid FileId
        {
            get;
            set;
        }
    }
}

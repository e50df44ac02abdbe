using System;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// Upload result that also carries the id under which the file was stored.
    /// </summary>
    public interface IAsyncFileUploadResult : IAsyncUploadResult
    {
        Guid FileId { get; set; }
    }
}

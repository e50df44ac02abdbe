using System;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// A file upload control that an attachment property binds to: the file stored before (id,
    /// name, link) and the file posted now.
    /// </summary>
    public interface IFileUploadControl
    {
        Guid PersistedFileId { get; set; }

        string PersistedFileName { get; set; }

        string PersistedFileUrl { get; set; }

        UploadedFileCollection UploadedFiles { get; }

        string UploadedFileName { get; }

        byte[] UploadedFileContent { get; }

        System.Web.UI.AttributeCollection Attributes { get; }

        System.Web.UI.Page Page { get; }

        string ClientID { get; }
    }
}

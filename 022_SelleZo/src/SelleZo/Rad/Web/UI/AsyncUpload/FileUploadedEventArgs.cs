using System;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>One file the async upload took in on the postback (FileUploaded).</summary>
    public class FileUploadedEventArgs : EventArgs
    {
        public FileUploadedEventArgs(UploadedFile file)
        {
            File = file;
        }

        public UploadedFile File { get; private set; }
    }

    public delegate void FileUploadedEventHandler(object sender, FileUploadedEventArgs e);
}

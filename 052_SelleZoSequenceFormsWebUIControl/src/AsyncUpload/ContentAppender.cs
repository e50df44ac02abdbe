using SelleZo.Rad.Web.UI.AsyncUpload;
using System.IO;

namespace SelleZo.Sequence.Forms.Web.UI.Controls.AsyncUpload
{
    /// <summary>
    /// Temp-file appender holding an upload stream and its file name. The parameterless constructor
    /// leaves both null.
    /// </summary>
    internal class ContentAppender : ITempFileAppender
    {
        private Stream fileContent;
        private string fileName;
        private long appendedContentLength;

        public ContentAppender()
        {
        }

        public ContentAppender(Stream content, string fileName)
        {
            this.fileContent = content;
            this.fileName = fileName;
        }

        /// <summary>
        /// Appends this request's part to the file at the path; a relative path (the upload id) is
        /// taken in the temporary folder, where AsyncPostedFile reads the whole file from.
        /// </summary>
        public void AppendTo(string fullPath)
        {
            using (Stream output = new FileStream(Path.Combine(Path.GetTempPath(), fullPath), FileMode.Append, FileAccess.Write))
            {
                this.fileContent.CopyTo(output);
                this.appendedContentLength = output.Length;
            }
        }

        public long AppendedContentLength
        {
            get
            {
                return this.appendedContentLength;
            }
        }
    }
}

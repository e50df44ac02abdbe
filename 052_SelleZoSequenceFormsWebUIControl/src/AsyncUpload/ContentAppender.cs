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

        public long AppendedContentLength
        {
            get
            {
                return this.appendedContentLength;
            }
        }
    }
}

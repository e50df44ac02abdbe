#region Using directives.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.ComponentModel.Design;
using SelleZo.Sequence.Forms.Design.Asp;
using SelleZo.Sequence.Forms.Design.Services;
using System.Web.UI.Design;
using SelleZo.Sequence.Forms.Design.Utility;
#endregion

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Provides methods and properties for designer-based loading of form documents.
    /// </summary>
    public abstract class FormDocumentLoader
    {
        /// <summary>
        /// Hex form of an MD5 hash of the document content, set by RegenerateDocumentETag after
        /// load, flush and content replacement.
        /// </summary>
        private string documentETag;
        /// <summary>
        /// Covers only changes made through this loader; IsModified also asks the designer loader.
        /// </summary>
        private bool isModified;

        private IFormDocument document;
        private IDesignerHost designerHost;

        #region Constructors and Destructor.

        /// <summary>
        /// Initializes a new instance of the <see cref="FormDocumentLoader"/> class.
        /// </summary>
        protected FormDocumentLoader()
        {
            // no code needed
        }

        #endregion

        #region Public instance properties.

        /// <summary>
        /// Gets the document protocol and location of the loaded document.
        /// </summary>
        /// <value>The document virtual path.</value>
        public virtual string VirtualPath
        {
            get
            {
                if (document != null)
                    return document.DocumentUrl;
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets or sets the content of the if document.
        /// </summary>
        /// <value>The content of the if document.</value>
        /// <exception cref="InvalidOperationException">if no root document is loaded.</exception>
        public string DocumentContent
        {
            get
            {
                // With no document loaded, the getter returns null and does not touch the designer
                // host.
                if (document != null)
                {
                    // Prior returning always flush
                    var loader = designerHost.GetService<FormDesignerLoader>();
                    // Writes any pending designer edits into the document first, so the text
                    // returned includes them. This assumes Load has run, because designerHost is
                    // set only there.
                    if (loader.IsModified)
                        loader.Flush();

                    return document.ToString();
                }

                return null;
            }
            set
            {
                // Normalizing before the comparison means text that differs from the current
                // content only in line endings counts as equal and triggers no reload.
                string normalized = NormalizeDocumentContentString(value);
                // Empty or null input becomes a bare control directive plus a newline, so the
                // document is never set to an empty string.
                if (String.IsNullOrEmpty(normalized)) normalized = "<%@ Control %>" + Environment.NewLine;

                // When no document is loaded, or the content is unchanged, the set does nothing:
                // no reload, no modified flag and no new ETag.
                if (document != null && document.ToString() != normalized)
                {
                    document.Content = normalized;

                    // no need to flush.. reloading 
                    FormDesignerLoader loader = designerHost.GetService<FormDesignerLoader>();

                    // The designer is reloaded from the new content rather than flushed, since
                    // flushing would write the old designer state back over the text just set.
                    if (loader.IsLoaded)
                    {
                        loader.Reload();
                    }

                    SetModified();
                    // Runs after the content is assigned, so the ETag reflects the new text.
                    RegenerateDocumentETag();
                }
            }
        }

        /// <summary>
        /// Gets the document ETag that identifies the current document revision.
        /// </summary>
        /// <value>The document ETag.</value>
        public string DocumentETag
        {
            get { return documentETag; }
        }

        /// <summary>
        /// Gets a value indicating whether this is document loaded.
        /// </summary>
        /// <value><c>true</c> if document is loaded; otherwise, <c>false</c>.</value>
        public bool IsLoaded
        {
            get { return document != null; }
        }

        internal bool IsModified
        {
            get
            {
                // Pending designer edits count as modified even when the local flag is false.
                FormDesignerLoader loader = designerHost.GetService<FormDesignerLoader>();

                if (loader.IsLoaded && loader.IsModified)
                    return true;

                return isModified;
            }
        }

        internal IFormDocument Document
        {
            get { return document; }
        }

        protected IDesignerHost DesignerHost
        {
            get { return designerHost; }
        }

        #endregion

        #region Public instance methods.

        #endregion

        #region Protected instance methods.

        /// <summary>
        /// Returns the <see cref="TextReader"/> to be used for loading.
        /// </summary>
        /// <returns>A <see cref="TextReader"/> for reading.</returns>
        protected abstract TextReader GetReader();

        /// <summary>
        /// Returns the <see cref="TextWriter"/> to be used for writing.
        /// </summary>
        /// <returns>A <see cref="TextWriter"/> for writing.</returns>
        protected abstract TextWriter GetWriter();

        #endregion

        #region Internal instance methods.

        internal void Load(IDesignerHost designerHost)
        {
            this.designerHost = designerHost;
            // The reader is disposed when this block ends, after the whole content has been read
            // into a string.
            using (TextReader reader = GetReader())
            {
                // VirtualPath reads document.DocumentUrl, so when no document was loaded before,
                // the path passed here is null.
                this.document = new AspDocument(VirtualPath, NormalizeDocumentContentString(reader.ReadToEnd()), designerHost);
                this.document.Load();

                // The ETag is computed from the freshly loaded content before the web services are
                // bound to the document.
                RegenerateDocumentETag();

                // The services are cast to their concrete types, so this requires the services
                // registered by FormDesignSurfaceManager; the casts throw if other implementations
                // are registered.
                var referenceManager = (ReferenceManager)this.designerHost.GetService<WebFormsReferenceManager>();
                referenceManager.SetDocument(this.document);

                var webApp = (WebApplication)this.designerHost.GetService<IWebApplication>();
                webApp.DocumentUrl = this.document.DocumentUrl;
            }
        }

        internal void Flush()
        {
            if (IsLoaded)
            {
                using (TextWriter writer = GetWriter())
                {
                    // DocumentContent flushes pending designer edits before this write, so the
                    // text written is current.
                    writer.Write(this.DocumentContent);
                }

                // The flag is cleared only after the writer has been disposed; if the write
                // throws, the document stays marked as modified.
                isModified = false;
                RegenerateDocumentETag();
            }
        }

        internal void SetModified()
        {
            isModified = true;
        }
        #endregion

        /// <summary>
        /// Changes every line ending to Environment.NewLine. Under "\r\n", "a\nb" becomes "a\r\nb"
        /// and "a\r\nb" stays as it is. Under "\n", "a\r\nb" becomes "a\nb", and a lone "\r" is
        /// kept.
        /// </summary>
        internal static string NormalizeDocumentContentString(string content)
        {
            if (!String.IsNullOrEmpty(content))
            {
                StringBuilder sb = new StringBuilder();

                if (Environment.NewLine == "\r\n")
                {
                    for (int i = 0; i < content.Length; i++)
                    {
                        char c = content[i];
                        if (c == '\n')
                        {
                            // A '\n' that already follows '\r' is left alone, so existing CRLF
                            // pairs do not become "\r\r\n".
                            if ((i == 0) || (content[i - 1] != '\r'))
                            {
                                sb.Append('\r');
                            }
                        }
                        sb.Append(c);
                    }
                }
                else
                {
                    int length = content.Length;
                    for (int i = 0; i < length; i++)
                    {
                        char c = content[i];
                        // Drops only a '\r' that is directly followed by '\n'; a '\r' at the very
                        // end of the text is kept.
                        if ((c != '\r') || (i >= (length - 1)) || (content[i + 1] != '\n'))
                        {
                            sb.Append(c);
                        }
                    }
                }

                return sb.ToString();
            }
            // Null and empty input are returned unchanged.
            return content;
        }

        #region Private instance methods.

        private void RegenerateDocumentETag()
        {
            // A null content is hashed as an empty string, so it gets the same ETag as empty
            // content.
            string documentContent = document.Content ?? String.Empty;
            byte[] bytes = Encoding.UTF8.GetBytes(documentContent);
            byte[] hash = new MD5CryptoServiceProvider().ComputeHash(bytes);
            // The 16-byte MD5 hash fills a Guid exactly, and format "N" gives 32 hex digits with
            // no dashes. The Guid constructor reorders some bytes, so this string is not the plain
            // hex of the hash.
            documentETag = new Guid(hash).ToString("N");
        }

        #endregion

    }
}

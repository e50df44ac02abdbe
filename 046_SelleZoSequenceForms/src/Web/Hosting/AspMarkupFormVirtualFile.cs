/*
 * Serves a form template's markup as a virtual file: Open turns the markup into a read-only
 * in-memory stream of UTF-8 bytes that begins with the byte order mark, and FileHash passes on the
 * template's hash string.
 */
using System.IO;
using System.Text;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.Forms.Web.Hosting
{
    internal sealed class AspMarkupFormVirtualFile : FormVirtualFile
    {
        internal AspMarkupFormVirtualFile(AspMarkupFormViewTemplate template, string virtualPath)
            : base(template, virtualPath)
        {
        }

        internal override string FileHash
        {
            get { return ((AspMarkupFormViewTemplate)Template).HashString; }
        }

        public override Stream Open()
        {
            var template = (AspMarkupFormViewTemplate)Template;
            // The cast gives null only when Template is null, and then no stream is returned.
            if (template != null)
            {
                // Null markup yields a stream holding only the preamble bytes.
                var markup = template.Markup ?? string.Empty;
                return new AspMarkupFormStream(markup);
            }

            return null;
        }

        private class AspMarkupFormStream : MemoryStream
        {
            public AspMarkupFormStream(string markup)
                : base(MarkupToByteArray(markup), false)
            {
            }

            private static readonly Encoding encoding = new UTF8Encoding(true);

            private static readonly byte[] preamble = encoding.GetPreamble();
                        
            private static byte[] MarkupToByteArray(string markup)
            {
                var byteCount = encoding.GetByteCount(markup);

                // The buffer holds the preamble followed by the encoded markup, so markup "ab"
                // gives 3 + 2 = 5 bytes.
                var bytes = new byte[preamble.Length + byteCount];

                for (var i = 0; i < preamble.Length; i++)
                {
                    bytes[i] = preamble[i];
                }

                // GetBytes adds no preamble itself, so it writes the markup starting just past the
                // bytes copied above.
                encoding.GetBytes(markup, 0, markup.Length, bytes, preamble.Length);

                return bytes;
            }
        }
    }
}

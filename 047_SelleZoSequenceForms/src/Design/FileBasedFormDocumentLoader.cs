/*
 * A document loader backed by one file. It reads from the given path and writes to a sibling file
 * whose name has "edited_" prepended, so saving leaves the source file as it was.
 */
using System;
using System.IO;

namespace SelleZo.Sequence.Forms.Design {

    internal sealed class FileBasedFormDocumentLoader : FormDocumentLoader {

        private string readerFilePath;
        private string writerFilePath;

        internal FileBasedFormDocumentLoader(string filePath) {
            this.readerFilePath = filePath;
            // For "forms/order.aspx" the writer path is "forms/edited_order.aspx".
            this.writerFilePath = filePath.Replace(Path.GetFileName(filePath), "edited_" + Path.GetFileName(filePath));
        }

        protected override TextReader GetReader() {
            return new StreamReader(readerFilePath);
        }

        protected override TextWriter GetWriter() {
            return new StreamWriter(writerFilePath);
        }

    }

}

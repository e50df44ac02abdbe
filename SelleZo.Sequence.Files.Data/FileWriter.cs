using System;
using System.IO;

namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// Base of the writers that put a format's already converted values onto a stream.
    /// </summary>
    public abstract class FileWriter<TFileDefinition, TFileFieldValue> : IDisposable
        where TFileDefinition : FileDefinition
    {
        private bool disposed;

        protected FileWriter(Stream stream, TFileDefinition fileDefinition)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            Stream = stream;
            FileDefinition = fileDefinition;
        }

        public TFileDefinition FileDefinition { get; }

        protected Stream Stream { get; }

        public abstract void BeginPage();

        public abstract void BeginRow();

        /// <summary>
        /// Writes one converted value of the current row.
        /// </summary>
        public void Write(string name, object value)
        {
            Write(name, (TFileFieldValue)value);
        }

        /// <summary>
        /// Puts one converted value of the current row in its place in the file.
        /// </summary>
        protected abstract void Write(string name, TFileFieldValue value);

        public abstract void EndRow();

        public abstract void EndPage();

        public void Flush()
        {
            Stream.Flush();
        }

        /// <summary>
        /// Flushes what was written; the stream stays open, as it belongs to the caller.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                Stream.Flush();
            }
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Web;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A file the browser uploaded: its name, type, length and content.</summary>
    public abstract class UploadedFile
    {
        public abstract string FileName { get; }

        public abstract string ContentType { get; }

        public abstract long ContentLength { get; }

        public abstract Stream InputStream { get; }

        /// <summary>The extension of the file name, with its dot (".pdf"), or empty.</summary>
        public string GetExtension()
        {
            return Path.GetExtension(FileName) ?? string.Empty;
        }

        /// <summary>The file name without the client's folders.</summary>
        public string GetName()
        {
            return Path.GetFileName(FileName);
        }

        /// <summary>Writes the content to the file, replacing a file already there.</summary>
        public virtual void SaveAs(string fileName)
        {
            Stream input = InputStream;
            if (input.CanSeek)
            {
                input.Seek(0, SeekOrigin.Begin);
            }
            using (Stream output = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                StreamExtensions.CopyTo(input, output);
            }
        }

        /// <summary>Writes the content to the file; an existing file is an error unless it may be overwritten.</summary>
        public virtual void SaveAs(string fileName, bool overwrite)
        {
            if (!overwrite && File.Exists(fileName))
            {
                throw new IOException("The file '" + fileName + "' already exists.");
            }
            SaveAs(fileName);
        }

        public static UploadedFile FromHttpPostedFile(HttpPostedFile file)
        {
            return new PostedFile(file);
        }

        private sealed class PostedFile : UploadedFile
        {
            private readonly HttpPostedFile file;

            public PostedFile(HttpPostedFile file)
            {
                this.file = file;
            }

            public override string FileName
            {
                get { return file.FileName; }
            }

            public override string ContentType
            {
                get { return file.ContentType; }
            }

            public override long ContentLength
            {
                get { return file.ContentLength; }
            }

            public override Stream InputStream
            {
                get { return file.InputStream; }
            }
        }
    }

    public class UploadedFileCollection : Collection<UploadedFile>
    {
    }

    internal static class StreamExtensions
    {
        /// <summary>Copies what is left of the source to the destination.</summary>
        internal static void CopyTo(Stream source, Stream destination)
        {
            byte[] buffer = new byte[81920];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                destination.Write(buffer, 0, read);
            }
        }
    }
}

using System;
using System.Globalization;
using System.IO;
using System.Text;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// The definition of a file format: the text encoding and culture its values are read and written in.
    /// Each format gives the reader and writer that work against its definition.
    /// </summary>
    [Serializable]
    public abstract class FileDefinition : WorkflowElement
    {
        /// <summary>
        /// The encoding of the file's text; UTF-8 until set.
        /// </summary>
        public Encoding Encoding
        {
            get { return Get<Encoding>(nameof(Encoding), Encoding.UTF8); }
            set { Set(nameof(Encoding), value); }
        }

        /// <summary>
        /// The culture values are converted in; the invariant culture until set. It is kept by name, so a
        /// definition read back from the workflow store gives the shared culture of that name.
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                var name = Get<string>(nameof(Culture), null);
                return name == null ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(name);
            }
            set { Set(nameof(Culture), value == null ? null : value.Name); }
        }

        internal abstract FileDataReader GetDataReader(Stream stream);

        internal abstract IDataWriter GetDataWriter(Stream stream);

        internal abstract void ValidateInstance(ValidationContext context);
    }
}

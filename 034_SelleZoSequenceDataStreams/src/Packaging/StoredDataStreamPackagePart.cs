using System;
using System.IO;
using System.Text;

namespace SelleZo.Sequence.DataStreams.Packaging
{
    /// <summary>
    /// One part of a <see cref="StoredDataStreamPackage"/>: an element's definition as text.
    /// </summary>
    internal sealed class StoredDataStreamPackagePart : DataStreamPackagePart
    {
        private readonly DataStreamPackage package;

        internal StoredDataStreamPackagePart(DataStreamPackage package)
        {
            this.package = package;
        }

        public override DataStreamPackage Package { get { return package; } }

        public override Guid Id { get; set; }

        public override string Name { get; set; }

        public override string ContentType { get; set; }

        public override DataStreamPackagePartKind Kind { get; set; }

        internal override string Data { get; set; }

        /// <summary>
        /// A read-only stream over the part's data as UTF-8.
        /// </summary>
        public override Stream Open()
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(Data), false);
        }
    }
}

/*
 * Abstract base for one part of a package, carrying its identity, name, content type and kind,
 * plus a stream from Open. Its string payload is internal on the class, but the explicit
 * IDataStreamPackagePart.Data member reads and writes it.
 */
using SelleZo.Sequence.DataStreams.Contracts;
using System;
using System.IO;

namespace SelleZo.Sequence.DataStreams.Packaging
{
    public abstract class DataStreamPackagePart : IDataStreamPackagePart
    {
        public abstract DataStreamPackage Package { get; }
        public abstract Guid Id { get; set; }
        public abstract String Name { get; set; }
        public abstract String ContentType { get; set; }
        public abstract DataStreamPackagePartKind Kind { get; set; }
        internal abstract String Data { get; set; }

        public abstract Stream Open();

        string IDataStreamPackagePart.Data
        {
            get
            {
                return Data;
            }
            set
            {
                Data = value;
            }
        }
    }
}

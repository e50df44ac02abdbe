using SelleZo.Sequence.DataStreams.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.DataStreams.Packaging
{
    /// <summary>
    /// The package of one data stream as the package store keeps it: the data stream's own part
    /// (set by the store that reads or saves it) and the parts of its elements, read from the
    /// store the first time they are asked for. A package made for a data stream that is not yet
    /// saved has no parts; the parts it creates are handed to the store beside it.
    /// </summary>
    internal sealed class StoredDataStreamPackage : DataStreamPackage
    {
        private readonly Guid id;
        private readonly string name;
        private readonly IDataStreamPackageDataProvider store;
        private List<DataStreamPackagePart> parts;

        internal StoredDataStreamPackage(Guid id, string name, IDataStreamPackageDataProvider store)
        {
            this.id = id;
            this.name = name;
            this.store = store;
        }

        public override Guid Id { get { return id; } }

        public override string Name { get { return name; } }

        /// <summary>
        /// The part that holds the data stream's definition.
        /// </summary>
        internal DataStreamPackagePart DataStreamPart { get; set; }

        public override DataStreamPackagePart DataStream { get { return DataStreamPart; } }

        public override ICollection<DataStreamPackagePart> Dashboards { get { return PartsOf(DataStreamPackagePartKind.Dashboard); } }

        public override ICollection<DataStreamPackagePart> Visuals { get { return PartsOf(DataStreamPackagePartKind.Visual); } }

        /// <summary>
        /// Data sources are stored as DataModel parts.
        /// </summary>
        public override ICollection<DataStreamPackagePart> DataSources { get { return PartsOf(DataStreamPackagePartKind.DataModel); } }

        /// <summary>
        /// No part of the program reads a package's serializer: parts are written and read with the
        /// data stream XML serializer by the edit context and the runtime.
        /// </summary>
        public override IDataStreamPackagePartSerializer Serializer { get { return null; } }

        /// <summary>
        /// The parts of the package's elements (not the data stream's own part).
        /// </summary>
        internal IList<DataStreamPackagePart> Parts
        {
            get
            {
                if (parts == null)
                {
                    parts = store == null
                        ? new List<DataStreamPackagePart>()
                        : store.GetDataStreamPackageParts(this).Where(p => p.Kind != DataStreamPackagePartKind.DataStream).ToList();
                }
                return parts;
            }
        }

        /// <summary>
        /// The data stream's own part followed by the parts of its elements.
        /// </summary>
        internal IEnumerable<DataStreamPackagePart> AllParts
        {
            get
            {
                return DataStreamPart == null ? Parts : new[] { DataStreamPart }.Concat(Parts);
            }
        }

        internal override IDataStreamPackagePart CreatePackagePart<T>()
        {
            return new StoredDataStreamPackagePart(this);
        }

        private ICollection<DataStreamPackagePart> PartsOf(DataStreamPackagePartKind kind)
        {
            return Parts.Where(p => p.Kind == kind).ToList();
        }
    }
}

/*
 * One part of a package, holding its content as a string in Data along with a kind and a content
 * type. Open returns a Stream.
 */
namespace SelleZo.Sequence.DataStreams.Packaging
{
    using System;
    using System.IO;

    internal interface IDataStreamPackagePart
    {
        Guid Id { get; set; }

        string Name { get; set; }

        DataStreamPackagePartKind Kind { get; set; }

        string ContentType { get; set; }

        string Data { get; set; }

        Stream Open();
    }
}

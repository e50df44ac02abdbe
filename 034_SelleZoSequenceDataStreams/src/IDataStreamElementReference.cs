/*
 * Points to another data stream element by Guid through the settable ToId.
 */
namespace SelleZo.Sequence.DataStreams
{
    using System;

    internal interface IDataStreamElementReference
    {
        Guid ToId { get; set; }
    }
}

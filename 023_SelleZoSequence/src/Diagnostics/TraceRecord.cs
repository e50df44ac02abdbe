/*
 * Abstract record written into ExtendedData; ActivityId fills Correlation and Id names the log
 * file.
 */
namespace SelleZo.Sequence.Diagnostics
{
    using System;
    using System.Xml;

    [Serializable]
    internal abstract class TraceRecord
    {
        protected TraceRecord()
        {
        }

        internal abstract void WriteTo(XmlWriter writer);

        internal abstract Guid ActivityId { get; }

        internal abstract string Id { get; }
    }
}
